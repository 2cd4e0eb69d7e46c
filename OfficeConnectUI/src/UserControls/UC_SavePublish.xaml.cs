/*
 * Shows a dialog for choosing a site, folder and file name to save the current Office document to,
 * and it can also open a selected file when the main button reads Open. Choosing a site signs in,
 * then loads the folder listing on a thread-pool thread and returns to the UI thread to bind it to
 * the side panel, reset the breadcrumb and sort the rows. Saving checks the name, adds the
 * application's extension, works out a target folder and writes the result into the
 * SavePublishFile object before closing the host window. The bound DataTable and sort state are
 * shared with the side panel and with OpenFileHelper, which is created in Loaded and must exist
 * before any site change or folder load. A background refresh event, added on load and removed on
 * unload, replaces the listing while keeping the selected row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WelleRen;
using OfficeConnectUI.MSOffice;
using Utility;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_SavePublish.xaml
    /// </summary>
    public partial class UC_SavePublish : UserControl
    {
        #region Members
        
        /// <summary>
        /// Imports the WinINet call that reports whether a connection to the given URL can be made;
        /// the last argument is reserved and passed as zero by callers of this API.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);

        private DispatcherTimer mobjProgressBarTimer;
        private ProgressBar mobjProgressBar;
        /// <summary>
        /// The document being saved. It must be set before the control loads, because Loaded, the
        /// site change handler and the save path all read its mobjProperties and
        /// mblnIsServerDocument.
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }


        private UC_SidePanel mSidePanelControl;

        private OfficeApplication mOfficeApplication;

        /// <summary>
        /// The breadcrumb path as one string of "name&lt;_~_&gt;id" entries, each ending in
        /// "&lt;_/_&gt;", for example
        /// "Docs&lt;_~_&gt;12&lt;_/_&gt;Reports&lt;_~_&gt;34&lt;_/_&gt;". It is built by
        /// CreateBreadCrumb and cleared whenever a new site is loaded.
        /// </summary>
        public string mstrBreadCrumbFolder = string.Empty;

        public static ArrayList mArrBreadCrumbFolderName = new ArrayList();

        /// <summary>
        /// Carries the dialog's outcome back to the caller: target folder id, file name, site, and
        /// mblnIsClosed, which is true after a confirmed save and false after cancel. It must be
        /// set before Loaded, which passes it into OpenFileHelper.
        /// </summary>
        private SavePublishFile mobjSavePublishFile;

        /// <summary>
        /// Created in UserControl_Loaded and used by every listing load, so any call that reaches
        /// it before Loaded has run would find it null.
        /// </summary>
        public OpenFileHelper mobjOpenFileHelper;

        /// <summary>
        /// Lets the site change handler run FetchSavePublishDialogData asynchronously through
        /// BeginInvoke, off the UI thread.
        /// </summary>
        private delegate void FetchSavePublishDialogDataDelegate(string pstrSiteName);

        /// <summary>
        /// Used to marshal SavePublishDialogUI back onto the dispatcher thread after the background
        /// fetch.
        /// </summary>
        private delegate void SavePublishDialogUIDelegate();

        /// <summary>
        /// The table currently shown in the side panel's list. Each load or refresh replaces it and
        /// assigns it both to mdtFenroDorDocLib and to the list's DataContext.
        /// </summary>
        public DataTable mdtListViewItems;

        private Connector mobjConnector;

        public Site mobjSite;

        /// <summary>
        /// Id of the folder currently shown; an empty string stands for the site's top level.
        /// Refreshes compare against it to decide whether incoming data applies to the visible
        /// list.
        /// </summary>
        public string mstrLastFolderID = string.Empty;

        private OfficeDocument mobjOfficeDoc;

        public List<Site> mstrSites = new List<Site>();

        /// <summary>
        /// Set when the search box is closed; UserControl_SizeChanged reads it once to resize the
        /// name column and then clears it.
        /// </summary>
        public bool mblnIsSearchCloseClicked;
        #endregion

        /// <summary>
        /// Gives the embedded side panel a reference back to this control so it can call into the
        /// dialog.
        /// </summary>
        public UC_SavePublish()
        {
            InitializeComponent();
            mSidePanelControl = lstMangoSiteDocLib;
            this.lstMangoSiteDocLib.objUCSavePublish = this;
        }

        #region Properties
        public UC_SidePanel SidePanelControl
        {
            get { return mSidePanelControl; }
            set { mSidePanelControl = value; }
        }
        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        public SavePublishFile objSavePublishFile
        {
            get { return mobjSavePublishFile; }
            set { mobjSavePublishFile = value; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Serves two modes. When the button text is "Open" it opens the selected side panel row;
        /// otherwise it saves. Every exception is only logged, so a failed save leaves the dialog
        /// open with nothing written to objSavePublishFile.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string strFileName = string.Empty;
            try
            {
                if (btnSave.Content.ToString().Trim().ToUpper() == "OPEN")
                {
                    // The selected index is used directly as a row index into the side panel's
                    // table, so the list order has to match the table's row order.
                    int intSelectedRow = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                    DataTable dt = SidePanelControl.mdtFenroDorDocLib;
                    strFileName = dt.Rows[intSelectedRow]["filename"].ToString();

                    mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                    mobjOpenFileHelper.OpenFile(SidePanelControl, Dispatcher);

                    // The dialog closes only when the row's is_virtual_folder column is empty; for
                    // any other value the window stays open after OpenFile.
                    if (dt.Rows[intSelectedRow]["is_virtual_folder"].ToString() == "")
                    {
                        CloseParentWindow();
                    }
                }
                else
                {
                    DataRow[] _DataRow;
                    int intSelectedRow;
                    DataTable dt = null;
                    if (txtFileName.Text.Trim() != string.Empty)
                    {
                        if (ValidateString(txtFileName.Text.Trim()))
                        {
                            // A name with no dot gets the application's extension, for example
                            // "Budget" in Excel becomes "Budget.xlsx".
                            if (!txtFileName.Text.Trim().Contains("."))
                            {
                                txtFileName.Text = txtFileName.Text.Trim() + GetExtension().Trim();
                            }
                            else
                            {
                                // With a count of 2 the name splits at its first dot only, and
                                // spaces around that dot are removed: "report . final.docx"
                                // becomes "report.final.docx". The dot check above guarantees a
                                // second element.
                                string[] strarr = txtFileName.Text.Split(new char[] { '.' }, 2);
                                if (strarr.Length > 0)
                                {
                                    txtFileName.Text = strarr[0].Trim() + "." + strarr[1].Trim();
                                }
                            }

                            intSelectedRow = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                            dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;

                            // For a document that already lives on the server, an existing name in
                            // the current list needs an overwrite prompt. For a local document a
                            // match is silently saved into the current folder.
                            if (OfficeDoc.mblnIsServerDocument)
                            {
                                // Each single quote is doubled so the name can sit inside a quoted
                                // DataTable.Select filter: O'Brien.docx gives
                                // filename='O''Brien.docx'.
                                _DataRow = dt.Select("filename='" + txtFileName.Text.Trim().Replace("'", "''") + "'");
                                if (_DataRow.Length > 0)
                                {
                                    ConnectorHelper.ShowMessage(txtFileName.Text.Trim() + " already exists. Do you want to overwrite?", "MangoOfficeConnect", "YesNo", "Question", GetParentWindow());
                                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                    {
                                        // On an overwrite the folder id is cleared rather than set
                                        // to a folder, and only the file name and site are passed
                                        // on.
                                        mobjSavePublishFile.mstrFolderID = string.Empty;
                                        mobjSavePublishFile.mstrFileName = txtFileName.Text.Trim();
                                        mobjSavePublishFile.mobjSite = mobjSite;
                                    }
                                    else if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    // Picks the target folder in this order: a selected folder row
                                    // gives that row's id, a selected file row gives the folder
                                    // being shown, and no selection gives the static
                                    // OpenFileHelper.mstrFolderID.
                                    if (intSelectedRow != -1)
                                    {
                                        if (dt.Rows[intSelectedRow]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            mobjSavePublishFile.mstrFolderID = dt.Rows[intSelectedRow]["id"].ToString().Trim();
                                        }
                                        else
                                        {
                                            mobjSavePublishFile.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                    {
                                        mobjSavePublishFile.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    }
                                    mobjSavePublishFile.mstrFileName = txtFileName.Text.Trim();
                                    mobjSavePublishFile.mobjSite = mobjSite;
                                }
                            }

                            else
                            {
                                strFileName = txtFileName.Text.Trim();
                                if (strFileName.Trim().Contains("'"))
                                {
                                    strFileName = strFileName.Replace("'", "''");
                                }
                                // The same quote doubling is done here by hand, but only when a
                                // quote is present.
                                _DataRow = dt.Select("filename='" + strFileName.Trim() + "'");
                                if (_DataRow.Length > 0)
                                {
                                    objSavePublishFile.mstrFolderID = mstrLastFolderID;
                                    objSavePublishFile.mstrFileName = txtFileName.Text.Trim();
                                    objSavePublishFile.mobjSite = mobjSite;
                                }
                                else
                                {
                                    if (intSelectedRow != -1)
                                    {
                                        if (dt.Rows[intSelectedRow]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            mobjSavePublishFile.mstrFolderID = dt.Rows[intSelectedRow]["id"].ToString().Trim();
                                        }
                                        else
                                        {
                                            mobjSavePublishFile.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                    {
                                        mobjSavePublishFile.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    }
                                    mobjSavePublishFile.mstrFileName = txtFileName.Text.Trim();
                                    mobjSavePublishFile.mobjSite = mobjSite;
                                }
                            }

                            // Closes the host window and then marks the result as a confirmed save
                            // for the code that reads objSavePublishFile.
                            CloseParentWindow();
                            mobjSavePublishFile.mblnIsClosed = true;
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter file name", "Save & Publish File", "OK", "Exclamation", GetParentWindow());
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.btnSave_Click" + ex.Message, LoggingLevel.Error);
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling sets the closed flag to false so the caller can tell it apart from a
                // confirmed save.
                objSavePublishFile.mblnIsClosed = false;

                CloseParentWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.btnCancel_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Begins at the logical parent of Parent and climbs the logical tree until it reaches a
        /// Window, then closes it. It returns true even when no Window is found, and false only
        /// when an exception is thrown.
        /// </summary>
        public Boolean CloseParentWindow()
        {
            Boolean blnWindowClosed = false;
            try
            {
                DependencyObject parent = Parent;
                parent = LogicalTreeHelper.GetParent(parent);

                while ((parent != null) && !(parent is Window))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }

                Window parentWindow = parent as Window;
                if (parentWindow != null)
                {
                    parentWindow.Close();
                }

                blnWindowClosed = true;
                return blnWindowClosed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.CloseParentWindow()" + ex.Message, LoggingLevel.Error);
                return blnWindowClosed;
            }
        }

        /// <summary>
        /// Sets the wait cursor, which SavePublishDialogUI resets in its finally block. It resolves
        /// the chosen site from the label inside the combo item, signs in, and then starts the
        /// listing load asynchronously so the UI stays responsive.
        /// </summary>
        private void cmbSiteName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string strSiteName = string.Empty;
            string strCookie = string.Empty;
            try
            {
                Cursor = Cursors.Wait;
                if (mobjSite == null)
                {
                    mobjSite = new Site();
                }

                FenroDorSites objFenroDorSites = new FenroDorSites();
                AddNewContentItem objAddContentItem = new AddNewContentItem();
                // Each combo entry is a ComboBoxItem whose Content is an AddNewContentItem, and
                // the site name is read from that item's label text.
                ComboBoxItem cbitem = (ComboBoxItem)cmbSiteName.SelectedValue;
                mdtListViewItems = new DataTable();

                imgBreadCrumbArrow.objOpenFileHelper = mobjOpenFileHelper;

                objAddContentItem = (AddNewContentItem)cbitem.Content;

                strSiteName = Convert.ToString(objAddContentItem.lblContentSiteName.Text);
                
                mobjSite = objFenroDorSites.GetSiteURLdetails(strSiteName);    

                // Sign-in only happens for entries after index 0. The first entry's site is looked
                // up but no login request is sent for it.
                if (cmbSiteName.SelectedIndex > 0)
                {
                   
                    Connector objConnector = new Connector(mobjSite.URL.Trim());
                    // Posts the site's credentials to the site URL plus "/api/login.json". A
                    // non-empty cookie returned through the out parameter is stored against the
                    // site for later requests.
                    objConnector.Authenticate(mobjSite.URL.Trim() + "/api/login.json", mobjSite.UserID, mobjSite.Password,out strCookie);
                    if (strCookie != string.Empty)
                    {
                        objFenroDorSites.AddCookies(mobjSite, strCookie);
                    }
                    
                }

                FetchSavePublishDialogDataDelegate objFetchSavePublishDialogDataDelegate = new FetchSavePublishDialogDataDelegate(FetchSavePublishDialogData);
                objFetchSavePublishDialogDataDelegate.BeginInvoke(strSiteName, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.cmbSiteName_SelectionChanged()" + ex.Message, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// Runs on a thread-pool thread. It passes the chosen site to the side panel and helper,
        /// and then picks the starting folder. If the document was last saved to this same site
        /// (names compared trimmed and case-insensitively) it opens the saved LastFolderID and
        /// remembers it. Otherwise it opens the top level. The UI step is queued whether or not the
        /// fetch succeeds.
        /// </summary>
        private void FetchSavePublishDialogData(string pstrSiteName)
        {
            string strEvent = "COMBOBOX_SELECTIONCHANGED";
            try
            {
                SidePanelControl.objSite = mobjSite;
                mobjOpenFileHelper.objSite = mobjSite;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                mobjOpenFileHelper.mobjUCSavePublish = this;
                if (OfficeDoc.mobjProperties == null)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, strEvent, false);
                }
                else
                {
                    if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                    {
                        mstrLastFolderID = OfficeDoc.mobjProperties.LastFolderID;
                        mdtListViewItems = mobjOpenFileHelper.GetListViewData(OfficeDoc.mobjProperties.LastFolderID, strEvent, false);

                    }
                    else
                    {
                        mstrLastFolderID = string.Empty;
                        mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, strEvent, false);
                    }
                }

                // The list and breadcrumb belong to the dispatcher thread, so binding must be
                // posted there instead of done on this worker thread.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SavePublishDialogUIDelegate(SavePublishDialogUI));
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("UC_SavePublish.FetchSavePublishDialogData" + ex.Message, LoggingLevel.Error);
                // The list, breadcrumb and cursor are still reset for the selected site.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SavePublishDialogUIDelegate(SavePublishDialogUI));
            }

        }

        /// <summary>
        /// Runs on the UI thread after the fetch. It sets the list header for the chosen folder and
        /// applies the remembered or default sort, but only when reopening the document's own site.
        /// It then binds the table, clears the breadcrumb back to its first child and hides the
        /// overflow arrow. The cursor is restored in finally, even after an error.
        /// </summary>
        private void SavePublishDialogUI()
        {
            try
            {
                if (OfficeDoc.mobjProperties != null)
                {
                    if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, OfficeDoc.mobjProperties.LastFolderID);
                        mdtListViewItems = SetDefaultSorting(mdtListViewItems);
                    }
                    else
                    {
                        mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, string.Empty);
                    }
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.SetListViewHeaderProperty(mdtListViewItems, string.Empty);
                }
                // Both the side panel's table field and the list's DataContext are set so later
                // code reading either one sees the same rows.
                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;

                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;

                mstrBreadCrumbFolder = string.Empty;
                // Keeps child 0 of the breadcrumb panel and clears the entries after it, so the
                // path restarts for the newly loaded site.
                Panel_Breadcrumb.Children.RemoveRange(1, 100);
                SidePanelControl.SetColumnWidth();
                if (imgBreadCrumbArrow.Visibility == Visibility.Visible)
                    imgBreadCrumbArrow.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.SavePublishDialogUI" + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Reapplies the side panel's last sort column and direction to a freshly loaded table. The
        /// column is recognized by its header text. The "MODIFIED" branch must exclude "MODIFIED
        /// BY", because that header also contains "MODIFIED". A header that matches none of the
        /// four branches leaves the result null.
        /// </summary>
        public DataTable SetDefaultSorting(DataTable pdtListViewItem)
        {
            DataTable dtListViewItems = null;
            System.Windows.Data.Binding binding = null;
            if (SidePanelControl.mgvlastColumnSorted != null)
            {

                if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("NAME"))
                {
                    // Name and Modified By sort on the binding path of their column, while
                    // Modified and File Size use the fixed columns updated_at and size.
                    binding = SidePanelControl.gvcName.DisplayMemberBinding as System.Windows.Data.Binding;
                    dtListViewItems = SidePanelControl.GetSortedList(binding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED")
                         && !SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    dtListViewItems = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, SidePanelControl.mSortDescAbbrev);

                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    binding = SidePanelControl.gvcModifiedBy.DisplayMemberBinding as System.Windows.Data.Binding;
                    dtListViewItems = SidePanelControl.GetSortedList(binding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);

                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    dtListViewItems = SidePanelControl.GetSortedList("size", pdtListViewItem, SidePanelControl.mSortDescAbbrev);

                }
            }
            else
            {
                // When nothing has been sorted yet, the default is Modified, descending. That
                // state is written back to the side panel, so later calls follow the first branch
                // and keep the same order.
                SidePanelControl.gvcModified.HeaderTemplate = (DataTemplate)SidePanelControl.lstFenroDorSiteDocLib.FindResource("HeaderTemplateDescending");
                dtListViewItems = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, "desc");
                SidePanelControl.mSortDescAbbrev = "desc";
                SidePanelControl.mSortdirection = "Descending";
                SidePanelControl.mgvlastColumnSorted = SidePanelControl.gvcModified;
                SidePanelControl.mstrlastColumnSorted = SidePanelControl.gvcModified.Header.ToString();
            }
            return dtListViewItems;
        }

        /// <summary>
        /// Updates mstrBreadCrumbFolder for the given event and then sizes the breadcrumb to the
        /// window. "BREADCRUMB" replaces the path with pstrFolderName, "FOLDERUP" drops the last
        /// entry, "WINDOWRESIZED" keeps it, and any other event appends
        /// "name&lt;_~_&gt;id&lt;_/_&gt;". BreadCrumb.CreateBreadCrumb then builds the visible
        /// links from the result.
        /// </summary>
        public void CreateBreadCrumb(string pstrFolderName, string pstrFolderID, string pstrEventName)
        {
            try
            {
                BreadCrumb objBreadCrumb = new BreadCrumb(SidePanelControl);
                string[] arrSplitParent;
                string strFolderPath;
                int i;
                string strFolderInfo;

                if (pstrEventName == "BREADCRUMB")
                {
                    mstrBreadCrumbFolder = "";
                    mstrBreadCrumbFolder = pstrFolderName;
                }
                else if (pstrEventName == "FOLDERUP")
                {
                    // The path always ends with the separator, so splitting gives one empty
                    // trailing element. Keeping indexes below Length - 2 drops the last real
                    // entry: "A<_~_>1<_/_>B<_~_>2<_/_>" splits into three parts and leaves
                    // "A<_~_>1<_/_>".
                    arrSplitParent = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                    strFolderPath = string.Empty;
                    for (i = 0; i < arrSplitParent.Length - 2; i++)
                    {
                        strFolderPath = strFolderPath + arrSplitParent[i].ToString() + "<_/_>";
                    }
                    mstrBreadCrumbFolder = strFolderPath;
                }
                else if (pstrEventName == "WINDOWRESIZED")
                {
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder;
                }
                else
                {
                    strFolderInfo = pstrFolderName + "<_~_>" + pstrFolderID;
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder + strFolderInfo + "<_/_>";
                }
                arrSplitParent = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                int intTotalBreadcrumb = 0;
                double dblParentWidth = GetParentWindowWidth();
                UC_BreadcrumbActiveLink objBreadcrumbActiveLink = null;
                double dblwidth = 0;
                int intActiveBreadcrumb = 0;
                // Walks from the deepest entry back to the root, estimating each name at 7 units
                // per character. Entries that push the running total past the window width minus
                // 75 count as overflow. With a 400-wide window the limit is 325: names of 20, 20
                // and 10 characters add up to 140, 280 and 350, which gives two active entries and
                // one overflow.
                for (i = arrSplitParent.Length - 2; i >= 0; i--)
                {
                    objBreadcrumbActiveLink = new UC_BreadcrumbActiveLink();
                    string strFolderLink = arrSplitParent[i].ToString();
                    string[] arrSplitName = System.Text.RegularExpressions.Regex.Split(strFolderLink, "<_~_>");
                    objBreadcrumbActiveLink.txtBreadcrumbactiveLink.Text = arrSplitName[0].ToString();
                    double dblTextWidth = (Convert.ToDouble(arrSplitName[0].Length) * 7);
                    dblwidth += dblTextWidth;
                    if (dblwidth > dblParentWidth - 75)
                    {
                        intTotalBreadcrumb++;
                    }
                    else
                    {
                        intActiveBreadcrumb++;
                    }
                }
                // Any overflow shows the arrow image, which presumably offers the hidden levels;
                // with no overflow the arrow is hidden.
                if (intTotalBreadcrumb > 0)
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    imgBreadCrumbArrow.Visibility = Visibility.Hidden;
                }

                objBreadCrumb.CreateBreadCrumb(this, Panel_Breadcrumb, pstrFolderID, mstrBreadCrumbFolder, intTotalBreadcrumb,intActiveBreadcrumb);
                dblwidth = 0;
                intActiveBreadcrumb = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.CreateBreadCrumb()" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Expects the Window to be exactly the logical parent of Parent. It does not climb further
        /// as CloseParentWindow does, so a deeper nesting leaves parentWindow null before Width is
        /// read.
        /// </summary>
        public double GetParentWindowWidth()
        {
            DependencyObject parent = Parent;
            parent = LogicalTreeHelper.GetParent(parent);
            Window parentWindow = parent as Window;
            return parentWindow.Width;
        }
        /// <summary>
        /// Uses the same two-level lookup and returns null when that element is not a Window. The
        /// result is passed as the owner of message boxes.
        /// </summary>
        public Window GetParentWindow()
        {
            DependencyObject parent = Parent;
            parent = LogicalTreeHelper.GetParent(parent);
            return parent as Window;
        }

        /// <summary>
        /// Builds a fixed subfolder path under the roaming application data folder and creates it
        /// if it is missing. On an error the error is logged and whatever path was built so far is
        /// returned, which is empty if Combine itself failed.
        /// </summary>
        public static string GetBelveTecApplicationDataPath()
        {
            string strBelveTecApplicationDataPath = string.Empty;
            try
            {
                strBelveTecApplicationDataPath = System.IO.Path.Combine(GetUsersApplicationDataPath(), @"BelveTec\FenroDor Office Connect");

                if (!System.IO.Directory.Exists(strBelveTecApplicationDataPath))
                {
                    System.IO.Directory.CreateDirectory(strBelveTecApplicationDataPath);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SavePublish.GetBelveTecApplicationDataPath()" + ex.Message, LoggingLevel.Error);
            }
            return strBelveTecApplicationDataPath;
        }

        public static string GetUsersApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }


        /// <summary>
        /// Creates the OpenFileHelper and wires the child controls to this dialog before selecting
        /// a site. The selection raises cmbSiteName_SelectionChanged, which needs the helper to
        /// exist. The shared counter Helper.mintIsOpenDialogCalled limits filling the combo to the
        /// first load; the finally block resets it once it reaches 2, and Unloaded resets it to 0.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.mintIsOpenDialogCalled = Helper.mintIsOpenDialogCalled + 1;
            mobjOpenFileHelper = new OpenFileHelper(null, objSavePublishFile,null,null, null, this);
            mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
            lstMangoSiteDocLib.objOfficeApplication = objOfficeApplication;
            txtSearch.objOfficeApplication = objOfficeApplication;
            imgBreadCrumbArrow.objUCSavePublish = this;
            txtSearch.objUCSavePublish = this;
            imgBreadCrumbArrow.objSidePanel = lstMangoSiteDocLib;
            FillSiteComboBox objFillSiteComboBox = new FillSiteComboBox();
            try
            {
                if (Helper.mintIsOpenDialogCalled == 1)
                {
                    objFillSiteComboBox.FillCombo(cmbSiteName);
                    if (OfficeDoc.mobjProperties != null)
                    {
                        mobjSite = OfficeDoc.mobjProperties.objSite;
                        // Site Rank is treated as a 1-based position in the combo, so a saved site
                        // with Rank 3 selects index 2.
                        cmbSiteName.SelectedIndex = OfficeDoc.mobjProperties.objSite.Rank - 1;
                    }
                    else
                    {
                        cmbSiteName.SelectedIndex = 0;
                    }


                }

                // The suggested file name comes from the open document. It is passed through
                // Helper.RemoveApostrophe and gets the application's extension when it has no dot.
                txtFileName.Text = objOfficeApplication.Application.CurrentDocument.CurrentDocumentName.Trim();


                txtFileName.Text = Helper.RemoveApostrophe(txtFileName.Text);
                if (!txtFileName.Text.Trim().Contains("."))
                {
                    txtFileName.Text = txtFileName.Text + GetExtension();
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFile.cs -  UserControl_Loaded " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                }
            }
            // Added after the try block so it runs even when filling the combo fails.
            // UserControl_Unloaded removes it again; removing with a new delegate works because
            // delegates with the same target and method compare equal.
            Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
        }

        /// <summary>
        /// The event can arrive from the background manager's thread, so all work is posted to the
        /// dispatcher. The data is applied only when pstrFolderID matches the folder on screen. The
        /// selected row's id is captured first so the same row can be selected again after the
        /// table is swapped.
        /// </summary>
        void mobjBackgroundManager_RefreshEvent(object sender, string pstrFolderID, DataTable pdtList)
        {
            Dispatcher.BeginInvoke(new UpdaterDelegate(() =>
            {
                string strSelectedRowID = string.Empty;
                int intSelectedRow = 0;
                DataTable dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                intSelectedRow = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (intSelectedRow != -1)
                {
                    strSelectedRowID = dt.Rows[intSelectedRow]["id"].ToString();
                }
                if (mstrLastFolderID != null && mstrLastFolderID.Trim() == pstrFolderID.Trim())
                {
                    // At the top level, only rows whose id is CLOUD, PROJECT or GROUP
                    // (case-insensitive) are copied, into a table cloned from the incoming schema;
                    // all other rows are left out.
                    if (pstrFolderID.Trim() == string.Empty)
                    {
                        mdtListViewItems = new DataTable();
                        mdtListViewItems = pdtList.Clone();
                        for (int i = 0; i < pdtList.Rows.Count; i++)
                        {
                            if (pdtList.Rows[i]["id"].ToString().Trim().ToUpper() == "CLOUD" || pdtList.Rows[i]["id"].ToString().Trim().ToUpper() == "PROJECT"
                                 || pdtList.Rows[i]["id"].ToString().Trim().ToUpper() == "GROUP")
                            {
                                DataRow dCurrentRow = pdtList.Rows[i];
                                DataRow dNewRow = mdtListViewItems.NewRow();
                                dNewRow.ItemArray = dCurrentRow.ItemArray;
                                mdtListViewItems.Rows.Add(dNewRow);
                            }

                        }
                    }
                    else
                    {
                        mdtListViewItems = pdtList;
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                    }




                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;

                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;

                    dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                    // Restores the selection by matching ids case-insensitively and stops at the
                    // first match. When nothing was selected, the captured id is empty and only a
                    // row with an empty id would match.
                    for (int i = 0; i < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; i++)
                    {
                        if (strSelectedRowID.ToUpper() == dt.Rows[i]["id"].ToString().ToUpper())
                        {
                            SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = i;
                            SidePanelControl.SetColumnWidth();
                            break;
                        }
                    }


                }
                return;
            }));
        }

        /// <summary>
        /// Maps the host application to its default Open XML extension. Any other application type
        /// gives an empty string, so the name is left without an extension.
        /// </summary>
        public string GetExtension()
        {
            string strExtension = string.Empty;
            if (objOfficeApplication.mobjApplicationType == MSOffice.ApplicationType.PowerPoint)
            {
                strExtension = ".pptx";
            }

            else if (objOfficeApplication.mobjApplicationType == MSOffice.ApplicationType.Excel)
            {
                strExtension = ".xlsx";
            }

            else if (objOfficeApplication.mobjApplicationType == MSOffice.ApplicationType.Word)
            {
                strExtension = ".docx";
            }

            return strExtension;
        }
        /// <summary>
        /// Reloads the folder being shown and keeps the selected row, in the same way as the
        /// refresh event. Sorting is reapplied only below the top level.
        /// </summary>
        public void SetListViewData()
        {
            try
            {
                string strSelectedRowID = string.Empty;
                int intSelectedRow = 0;
                DataTable dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                intSelectedRow = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (intSelectedRow != -1)
                {
                    strSelectedRowID = dt.Rows[intSelectedRow]["id"].ToString();
                }

                if (mstrLastFolderID != string.Empty)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(mstrLastFolderID.Trim(), string.Empty, true);
                    mdtListViewItems = SetDefaultSorting(mdtListViewItems);
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                }

                SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;

                SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;

                dt = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                for (int i = 0; i < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; i++)
                {
                    if (strSelectedRowID.ToUpper() == dt.Rows[i]["id"].ToString().ToUpper())
                    {
                        SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = i;
                        SidePanelControl.SetColumnWidth();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Open.cs -  SetListViewData " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Reloads the current folder or the top level on demand, using the WinForms cursor for the
        /// wait indicator. Unlike SetListViewData it does not restore the selection. Column widths
        /// and the cursor are reset in finally.
        /// </summary>
        private void imgRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                if (mstrLastFolderID != string.Empty)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(mstrLastFolderID.Trim(), string.Empty, true);
                    mdtListViewItems = SetDefaultSorting(mdtListViewItems);
                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                }
                else
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFile.cs -  imgRefresh_MouseLeftButtonUp() " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Returns false, after showing a message, when the trimmed name holds any of \ / : * ?
        /// &lt; &gt; | # " { } % ~ &amp; or when the part before the first dot is a Windows
        /// reserved device name. Thus "con.docx" is rejected because "con" is checked. An empty or
        /// blank string returns true, so the caller checks for empty names separately.
        /// </summary>
        public bool ValidateString(string pstrStringValue)
        {
            string strStringValue = pstrStringValue;
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(@"[\\/:*?<>|#""{}%~&]");
            if (pstrStringValue.Trim() != string.Empty)
            {
                if (pstrStringValue.Trim().Contains("."))
                {
                    strStringValue = pstrStringValue.Trim().Split('.')[0];
                }

                if (rgx.IsMatch(pstrStringValue.Trim()))
                {

                    ConnectorHelper.ShowMessage("The file name is invalid or empty. A file name cannot contain any of the following characters: \\ / : * ? < > | # \" { } % ~ &", "Save Online", "OK", "Exclamation", GetParentWindow());
                    return false;
                }
                else if (strStringValue.Trim().ToUpper() == "CON" || strStringValue.Trim().ToUpper() == "PRN" || strStringValue.Trim().ToUpper() == "AUX"
                        || strStringValue.Trim().ToUpper() == "NUL" || strStringValue.Trim().ToUpper() == "COM1" || strStringValue.Trim().ToUpper() == "COM2"
                        || strStringValue.Trim().ToUpper() == "COM3" || strStringValue.Trim().ToUpper() == "COM4" || strStringValue.Trim().ToUpper() == "COM5"
                        || strStringValue.Trim().ToUpper() == "COM6" || strStringValue.Trim().ToUpper() == "COM7" || strStringValue.Trim().ToUpper() == "COM8"
                        || strStringValue.Trim().ToUpper() == "COM9" || strStringValue.Trim().ToUpper() == "LPT1" || strStringValue.Trim().ToUpper() == "LPT2"
                        || strStringValue.Trim().ToUpper() == "LPT3" || strStringValue.Trim().ToUpper() == "LPT4" || strStringValue.Trim().ToUpper() == "LPT5"
                        || strStringValue.Trim().ToUpper() == "LPT6" || strStringValue.Trim().ToUpper() == "LPT7" || strStringValue.Trim().ToUpper() == "LPT8"
                        || strStringValue.Trim().ToUpper() == "LPT9")
                {
                    ConnectorHelper.ShowMessage("Cannot use reserved device names for the name of a file", "Save Online", "OK", "Exclamation", GetParentWindow());
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// Each item in the overflow popup carries "name&lt;_~~_&gt;id" as its DataContext; note
        /// the double tilde, unlike the single one in the breadcrumb path. The item's folder is
        /// loaded and sorted, the breadcrumb is rebuilt with the "BREADCRUMB" event and the popup
        /// closes.
        /// </summary>
        private void lbBreadcrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                ListBox listBox = (ListBox)sender;
                if (listBox.SelectedItem != null)
                {
                    ListBoxItem lvi = (ListBoxItem)listBox.SelectedItem;
                    
                    string strFolder = (string)lvi.DataContext;
                    string[] arrSplitBreadcrumbText = System.Text.RegularExpressions.Regex.Split(strFolder, "<_~~_>");
                    
                    DataTable dtb = new DataTable();
                    dtb = mobjOpenFileHelper.GetListViewData(arrSplitBreadcrumbText[1].ToString(),"",false);
                    mobjOpenFileHelper.SidePanelControl = lstMangoSiteDocLib;
                    dtb = mobjOpenFileHelper.SetDefaultSorting(dtb);
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = dtb;
                    SidePanelControl.mdtFenroDorDocLib = dtb;

                    CreateBreadCrumb(arrSplitBreadcrumbText[0].ToString(), arrSplitBreadcrumbText[1].ToString(), "BREADCRUMB");
                    breadcrumbPopup.IsOpen = false;

                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFile.cs -  lbBreadcrumbList_SelectionChanged() " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Shares the list columns out by the control's width. Column 0 takes 5% of ActualWidth,
        /// and the others take a share of ActualWidth minus 10: 40%, 10%, 18% and 13%. At a width
        /// of 810 that is 40.5, 320, 80, 144 and 104. Columns 2 to 4 keep a width of 0 so hidden
        /// columns stay hidden.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
          
            lstMangoSiteDocLib.lstFileview.Columns[0].Width = this.ActualWidth * 5 / 100;
            if (objSavePublishFile != null)
            {
            // The name column is resized only while the dialog is wider than its minimum, or once
            // after the search box is closed.
            if (objSavePublishFile.Width > objSavePublishFile.MinWidth)
            {
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
            }
            }
            if (mblnIsSearchCloseClicked)
            {
                mblnIsSearchCloseClicked = false;
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
            }
            
            if (lstMangoSiteDocLib.lstFileview.Columns[2].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[2].Width = (this.ActualWidth - 10) * 10 / 100;
            }

            if (lstMangoSiteDocLib.lstFileview.Columns[3].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[3].Width = (this.ActualWidth - 10) * 18 / 100;
            }

            if (lstMangoSiteDocLib.lstFileview.Columns[4].Width != 0)
            {
                lstMangoSiteDocLib.lstFileview.Columns[4].Width = (this.ActualWidth - 10) * 13 / 100;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription in UserControl_Loaded so the background manager stops
            // calling into a closed dialog. It also resets the shared load counter.
            Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
            Helper.mintIsOpenDialogCalled = 0;
        }

        /// <summary>
        /// Hands the help page address to the shell, which opens it in the user's default browser.
        /// </summary>
        private void lblHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
          
            Process.Start(" http://www.officeconnect-help.example/support/office-connect/#oc0008");
        }
        /// <summary>
        /// Darkens the site combo's background while it has focus; losing focus or the mouse
        /// leaving sets it back to transparent.
        /// </summary>
        private void cmbSiteName_GotFocus(object sender, RoutedEventArgs e)
        {
           
            BrushConverter bc = new BrushConverter();
            cmbSiteName.Background = (Brush)bc.ConvertFrom("#FF9A9EA3");
        }

        private void cmbSiteName_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            cmbSiteName.Background = Brushes.Transparent;
        }
        private void cmbSiteName_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BrushConverter bc = new BrushConverter();
            cmbSiteName.Background = Brushes.Transparent;
        }

        #endregion

        /// <summary>
        /// A parameterless delegate type used to wrap the lambda passed to Dispatcher.BeginInvoke,
        /// since that overload takes a Delegate and not a lambda.
        /// </summary>
        public delegate void UpdaterDelegate();
    }
}
