/*
 * The dashboard tab of the side pane (TaskPaneWindow). Its document-information expander shows
 * the server document's properties in UC_DocumentInformation and the other files of its folder
 * (Connector.GetRelatedFiles) as UC_OtherFilesInFolder rows. Its co-author expander holds the
 * co-author search box, whose suggestions (lbSuggestion in UserListPopup) add the chosen user
 * with Connector.AddCoAuthors, and the list of UC_CoAuthors rows read from Connector.CoAuthorList.
 * A section is filled when it is expanded, and again when the pane is handed another document.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WelleRen;
using Utility;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_Expander.xaml
    /// </summary>
    public partial class UC_Expander : UserControl
    {
        #region Variables
        /// <summary>
        /// Both sections are filled only for a server document that has properties, and both read
        /// the shared mobjOfficeDoc, so the OfficeDoc setter and the Expanded handlers are the two
        /// ways a section gets its data. Each refresh clears its list first and builds new rows
        /// from the tables the Connector returns, so calling it again never adds duplicate rows.
        /// Adding a co-author sends one user to the server and then runs SetCoAuthorDetails again,
        /// so the list shows what the server now holds rather than a row added locally. The resize
        /// timer is separate from the data: it only re-runs layout once, half a second after
        /// StartResizeTimerJob.
        /// </summary>
        private OfficeDocument mobjOfficeDoc;
        private string mstrRibbonClick = string.Empty;
        /// <summary>
        /// Holds the timer made by the latest StartResizeTimerJob call; the Tick handler stops
        /// whatever timer this field refers to.
        /// </summary>
        private DispatcherTimer mobjResizeTimer;
        #endregion

        #region Constructor
        public UC_Expander()
        {
            InitializeComponent();
            // Set right after InitializeComponent, because txtCoAuthor only exists once the XAML
            // has been loaded; it gives the search box a way back to this control.
            txtCoAuthor.UC_ExpanderControl = this;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The document the dashboard shows; the sections already open are filled for it at once.
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }
            set
            {
                // Stored before any refresh because both refresh methods read OfficeDoc; a section
                // that is collapsed is left as it is and gets filled when its Expanded event
                // fires.
                mobjOfficeDoc = value;
                if (DocumentInformationExpander.IsExpanded)
                {
                    RefreshDocumentInformation();
                }
                if (CoauthorExpander.IsExpanded)
                {
                    SetCoAuthorDetails();
                }
            }
        }

        /// <summary>
        /// "COAUTHOR" or "SOCIAL": the ribbon button that opened the pane.
        /// </summary>
        public string RibbonClick
        {
            get { return mstrRibbonClick; }
            set { mstrRibbonClick = value; }
        }

        public Expander ExpDocumentInformation
        {
            get { return DocumentInformationExpander; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the properties of the server document and the other files in its folder.
        /// </summary>
        public void RefreshDocumentInformation()
        {
            Connector lobjConnector = null;
            DataSet lobjRelatedFiles = null;
            DataTable ldtFiles = null;
            UC_OtherFilesInFolder lobjFileRow = null;
            try
            {
                // Cleared on every path, so a non-server document, or an exception thrown later,
                // never leaves another document's files in the list.
                lstOtherFilesInFolder.Items.Clear();
                if (OfficeDoc != null && OfficeDoc.mblnIsServerDocument && OfficeDoc.mobjProperties != null)
                {
                    DocumentProperties lobjProperties = OfficeDoc.mobjProperties;
                    // The title is the file name without its extension, for example "Report.docx"
                    // gives "Report".
                    ucDocumentInformation.txtTitle.Text = Path.GetFileNameWithoutExtension(lobjProperties.FileName);
                    ucDocumentInformation.txtFileName.Text = lobjProperties.FileName;
                    ucDocumentInformation.lblEditedBy.Content = lobjProperties.LastModifiedBy;
                    ucDocumentInformation.lblLastEditedon.Content = lobjProperties.LastModifiedOn;
                    ucDocumentInformation.lblVersion.Content = lobjProperties.VersionNo;
                    ucDocumentInformation.txtPath.Text = lobjProperties.LastFolderPath;
                    ucDocumentInformation.txtLink.Text = lobjProperties.ShortURL;
                    ucDocumentInformation.txtLink.ToolTip = lobjProperties.ShortURL;
                    ucDocumentInformation.txtDescription.Text = lobjProperties.Description;

                    // The related files are looked up on the document's own site, by the document
                    // ID, with the site cookies and the name of the Office program type.
                    lobjConnector = new Connector(lobjProperties.objSite.URL);
                    lobjRelatedFiles = lobjConnector.GetRelatedFiles(lobjProperties.ID, lobjProperties.objSite.Cookies, OfficeDoc.mobjApplication.mobjApplicationType.ToString());
                    // A missing DataSet or a missing "files" table leaves the list empty without
                    // raising an error.
                    if (lobjRelatedFiles != null)
                    {
                        ldtFiles = lobjRelatedFiles.Tables["files"];
                    }
                    if (ldtFiles != null)
                    {
                        for (int lintRowCount = 0; lintRowCount < ldtFiles.Rows.Count; lintRowCount++)
                        {
                            lobjFileRow = new UC_OtherFilesInFolder();
                            lobjFileRow.OfficeDoc = OfficeDoc;
                            lobjFileRow.lblFileName.Text = Convert.ToString(ldtFiles.Rows[lintRowCount]["filename"]);
                            // The file ID is kept as a string in the label's DataContext, next to
                            // the name that is shown.
                            lobjFileRow.lblFileName.DataContext = Convert.ToString(ldtFiles.Rows[lintRowCount]["id"]);
                            lstOtherFilesInFolder.Items.Add(lobjFileRow);
                        }
                    }
                }
                else
                {
                    ucDocumentInformation.txtTitle.Text = string.Empty;
                    ucDocumentInformation.txtFileName.Text = string.Empty;
                    ucDocumentInformation.lblEditedBy.Content = string.Empty;
                    ucDocumentInformation.lblLastEditedon.Content = string.Empty;
                    ucDocumentInformation.lblVersion.Content = string.Empty;
                    ucDocumentInformation.txtPath.Text = string.Empty;
                    ucDocumentInformation.txtLink.Text = string.Empty;
                    // The tooltip is set to null rather than an empty string, so an empty tooltip
                    // does not appear.
                    ucDocumentInformation.txtLink.ToolTip = null;
                    ucDocumentInformation.txtDescription.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Fields that were already filled before the exception keep their values; the
                // failure is only logged.
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  RefreshDocumentInformation " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads the co-authors of the server document and lists them as UC_CoAuthors rows.
        /// </summary>
        public void SetCoAuthorDetails()
        {
            Connector objConnector = null;
            System.Data.DataSet objDataSet = null;
            System.Data.DataTable objDataTable = null;

            try
            {
                // Cleared before the server check, so a document that is not on the server shows
                // an empty co-author list.
                lstCoauthor.Items.Clear();
                if (this.OfficeDoc != null && OfficeDoc.mblnIsServerDocument && OfficeDoc.mobjProperties != null)
                {
                    // The wait cursor is only set on the server path, but the finally block sets
                    // the arrow cursor on every path.
                    this.Cursor = Cursors.Wait;
                    objConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    objDataSet = objConnector.CoAuthorList(OfficeDoc.mobjProperties.objSite.URL, OfficeDoc.mobjProperties.ID, OfficeDoc.mobjProperties.objSite.Cookies);
                    if (objDataSet != null)
                    {
                        objDataTable = objDataSet.Tables["users"];
                    }
                    if (objDataTable != null)
                    {
                        long lcbDataSize = 0;
                        for (int intRowCount = 0; intRowCount < objDataTable.Rows.Count; intRowCount++)
                        {
                            UC_CoAuthors lobjCoAuthor = new UC_CoAuthors();
                            lobjCoAuthor.OfficeDoc = OfficeDoc;
                            lobjCoAuthor.UC_ExpanderControl = this;
                            string lstrPhotoUrl = objDataTable.Rows[intRowCount]["photo"].ToString();
                            // A photo is fetched only when the row has a photo URL. Failures are
                            // caught for each row on its own, so that co-author is still listed,
                            // just without an image.
                            if (lstrPhotoUrl != string.Empty)
                            {
                                try
                                {
                                    BitmapImage lImage = new BitmapImage();
                                    // StreamSource has to be set between BeginInit and EndInit for
                                    // the BitmapImage to use it.
                                    lImage.BeginInit();
                                    MangoRequest lobjMangoRequest = new MangoRequest(OfficeDoc.mobjProperties.objSite.URL, lstrPhotoUrl);
                                    int lintResponseCode;
                                    string lstrmsg = string.Empty;
                                    // The photo is requested with a GET to the photo URL on the
                                    // document's site, using the site cookies.
                                    lImage.StreamSource = lobjMangoRequest.GetResponseStream("GET", "", OfficeDoc.mobjProperties.objSite.Cookies, out lintResponseCode, ref lstrmsg, out lcbDataSize);
                                    lImage.EndInit();
                                    lobjCoAuthor.imageAuthor.Source = lImage;
                                }
                                catch (Exception lobjPhotoError)
                                {
                                    Helper.WriteToLogFile("UC_Expander.xaml.cs -  SetCoAuthorDetails photo " + lobjPhotoError.Message, LoggingLevel.Error);
                                }
                            }
                            // The photo URL is stored even when fetching the image failed.
                            lobjCoAuthor.lblPhotoPath.Content = lstrPhotoUrl;
                            lobjCoAuthor.lblName.Content = objDataTable.Rows[intRowCount]["name"].ToString();
                            lobjCoAuthor.lblName.ToolTip = objDataTable.Rows[intRowCount]["name"].ToString();
                            lobjCoAuthor.lblType.Content = objDataTable.Rows[intRowCount]["role"].ToString();
                            lobjCoAuthor.lblUserId.Content = objDataTable.Rows[intRowCount]["id"].ToString();
                            // Every row read from the server is marked as removable.
                            lobjCoAuthor.lblCanRemove.Content = "true";
                            lstCoauthor.Items.Add(lobjCoAuthor);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  SetCoAuthorDetails " + error.Message, Utility.LoggingLevel.Error);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lays the pane out again shortly after it is shown anew (Excel re-opens a merged workbook).
        /// </summary>
        public void StartResizeTimerJob()
        {
            try
            {
                mobjResizeTimer = new DispatcherTimer();
                mobjResizeTimer.Tick += new EventHandler(mobjResizeTimer_Tick);
                // Although the interval repeats, the timer fires only once in effect, because the
                // Tick handler stops it.
                mobjResizeTimer.Interval = TimeSpan.FromMilliseconds(500);
                mobjResizeTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  StartResizeTimerJob " + ex.Message, LoggingLevel.Error);
            }
        }

        private void mobjResizeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer is stopped first, so the layout pass below runs once rather than every
                // 500 ms.
                mobjResizeTimer.Stop();
                // InvalidateMeasure marks the control as needing a new measure pass, and
                // UpdateLayout then runs that pass at once instead of waiting for the dispatcher.
                this.InvalidateMeasure();
                this.UpdateLayout();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  mobjResizeTimer_Tick " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Adds the user chosen in the suggestion list as a co-author and reads the list again.
        /// </summary>
        private void AddSelectedCoAuthor(ListBoxItem pobjItem)
        {
            Connector lobjConnector = null;
            try
            {
                // Returns without doing anything when no item was hit or the document has no
                // properties.
                if (pobjItem != null && OfficeDoc != null && OfficeDoc.mobjProperties != null)
                {
                    txtCoAuthor.SetPopUpAndListBox();
                    lobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    // The suggestion item's DataContext holds the user ID. A value that is not
                    // numeric makes Convert.ToInt32 throw, which is logged. Exactly one user is
                    // added for each call, always with the "Editor" role.
                    CoAuthor[] laobjCoAuthors = new CoAuthor[] { new CoAuthor(Convert.ToInt32(pobjItem.DataContext), "Editor") };
                    lobjConnector.AddCoAuthors(OfficeDoc.mobjProperties.ID, laobjCoAuthors, OfficeDoc.mobjProperties.objSite.Cookies);
                    // The list is read from the server again so that the new co-author shows up
                    // with its server data.
                    SetCoAuthorDetails();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Expander.xaml.cs -  AddSelectedCoAuthor " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Events
        private void DocumentInformationExpander_Expanded(object sender, RoutedEventArgs e)
        {
            RefreshDocumentInformation();
        }

        private void CoauthorExpander_Expanded(object sender, RoutedEventArgs e)
        {
            SetCoAuthorDetails();
        }

        private void lbSuggestion_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ContainerFromElement walks up from the clicked element to the ListBoxItem that holds
            // it. A click outside any item gives null, and AddSelectedCoAuthor ignores null.
            AddSelectedCoAuthor(ItemsControl.ContainerFromElement(lbSuggestion, e.OriginalSource as DependencyObject) as ListBoxItem);
        }

        private void lbSuggestion_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The selected item is used only if it is itself a ListBoxItem; otherwise the cast
                // gives null and nothing is added.
                AddSelectedCoAuthor(lbSuggestion.SelectedItem as ListBoxItem);
            }
        }
        #endregion
    }
}
