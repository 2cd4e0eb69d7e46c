/*
 * Browses a remote document library in an Office add-in: it fetches folder listings through
 * Connector, shapes and sorts them for the side-panel list view, sets its columns and Save button
 * per level, and downloads a chosen file to open in the host application. OpenFile either enters a
 * folder row or starts a BackgroundWorker whose path runs DoWork, DownloadFileToBeOpened,
 * DownloadFile, ShareWorkbook for Excel, then RunWorkerCompleted and CloseProgressBarWindow. The
 * selected index, file name, DocumentProperties and error state are fields shared between the UI
 * thread and that worker. objSite and objOfficeApplication must be set before listing or
 * downloading.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Threading;
using WelleRen;
using Microsoft.Office.Core;
using MSForms = System.Windows.Forms;
using Utility;
using Word = Microsoft.Office.Interop.Word;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using OfficeConnectUI.MSOffice;
using ExcelInterop  =Microsoft.Office.Interop.Excel;
using OfficeConnectUI.UserControls;
using System.ComponentModel;

namespace OfficeConnectUI
{
    public class OpenFileHelper
    {
        #region Variables
        /// <summary>
        /// Static, so every instance shares it; it is passed into each DocumentProperties built for
        /// a download.
        /// </summary>
        public static string mstrBreadCrumbLastFolderPath = string.Empty;
        /// <summary>
        /// Static id of the folder last entered through OpenFile, shared by all instances.
        /// GetLocalFilePath and CloseProgressBarWindow both use it to build the local directory, so
        /// the two paths agree only while it is unchanged between download and open.
        /// </summary>
        public static string mstrFolderID = string.Empty;
        private Connector mobjConnector;
        /// <summary>
        /// Built on the worker thread in DownloadFileToBeOpened. DownloadFile and ShareWorkbook
        /// update its VersionNo, and CloseProgressBarWindow then hands it to the host application's
        /// Open.
        /// </summary>
        private DocumentProperties mobjProperties;
        private OpenFile mobjOpenFile;
        private SavePublishFile mobjSavePublishFile;
        private SaveAs mobjSaveAs;
        private delegate void DownloadFileDelegate(string pstrFileURL, string pstrLocalPath, string pstrCookie, Dispatcher pobjUIDispatcher, ref ProgressBarWindow pobjProgressBarWindow);
        private delegate void DoworkDelegate();
        /// <summary>
        /// Of the three dialog controls, the first non-null one in each method's checking order
        /// decides which breadcrumb, Save button and list view get updated.
        /// </summary>
        public UC_OpenFile mobjUCOpenFile;       
        public UC_SavePublish mobjUCSavePublish;
        public UC_SaveAs mobjUCSaveAs;
        private UC_Expander mobjUC_Expander;
        private Word.Application mobjWordApplication;
        private ExcelInterop.Application mobjExcelApplication;
        private PowerPoint.Application mobjPowerPointApplication;
        /// <summary>
        /// Set to false by a successful DownloadFile and to true by a server error or by an
        /// exception in DownloadFileToBeOpened. CloseProgressBarWindow opens the file only while it
        /// is false.
        /// </summary>
        public bool mblnIsDownloadCancelled = false;
        /// <summary>
        /// Holds the id of the folder last entered by OpenFile and is exposed through
        /// strCurrentFolderURL.
        /// </summary>
        private string mstrCurrentFolderID;
        private Site mobjSite;
        private OfficeApplication mOfficeApplication;
        private ProgressBarWindow mobjProgressBarWindow;
        private string mstrFileName = string.Empty;
        public UC_SidePanel SidePanelControl;
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Captured on the UI thread in OpenFile before the worker starts, so the worker reads the
        /// same row the user selected.
        /// </summary>
        private int mintSelectedIndex;
        private string strSelectedFileSize;
        /// <summary>
        /// Null after a successful download. Otherwise it holds the server's error JSON parsed into
        /// a "DownloadError" table, which CloseProgressBarWindow shows instead of opening the file.
        /// </summary>
        private DataSet mdsDownloadError;
        public string strCurrentFolderURL
        {
            get
            {
                return mstrCurrentFolderID;
            }
            set
            {
                mstrCurrentFolderID = value;
            }
        }
        public Site objSite
        {
            get
            {
                return mobjSite;
            }
            set
            {
                mobjSite = value;
            }
        }
        public OfficeApplication objOfficeApplication
        {
            get
            {
                return mOfficeApplication;
            }
            set
            {
                mOfficeApplication = value;
            }
        }
        #endregion Variables

        #region Constructors
        public OpenFileHelper()
        {
        }

        public OpenFileHelper(OpenFile pobjOpenFile, SavePublishFile pobjSavePublishFile, SaveAs pobjSaveAs, UC_OpenFile pobjUCOpenFile, UC_SaveAs pobjUCSaveAs, UC_SavePublish pobjUCSavePublish )
        {
            mobjOpenFile = pobjOpenFile;
            mobjSavePublishFile = pobjSavePublishFile;
            mobjSaveAs = pobjSaveAs;
            mobjUCOpenFile = pobjUCOpenFile;           
            mobjUCSavePublish = pobjUCSavePublish;
            mobjUCSaveAs = pobjUCSaveAs;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates a new Connector for each call and asks it for the folder's items, filtered by
        /// the host application's document type. Unless the folder name is the marker
        /// "COMBOBOX_SELECTIONCHANGED" (case-insensitive), the result then goes through
        /// SetListViewHeaderProperty. If GetList throws, the exception is logged and null is
        /// returned. A null folder name throws inside the try, so the fetched but unadjusted table
        /// comes back.
        /// </summary>
        public DataTable GetListViewData(string pstrFolderURL, string pstrFolderName, bool pblnIsRefresh)
        {
            string lstrDocType = string.Empty; 
            
            DataTable ldtDocLib = null;
            // This runs outside the try, so a null objSite raises to the caller instead of being
            // logged.
            mobjConnector = new Connector(objSite.URL);
            try
            {
                lstrDocType = GetDocumentType();
                ldtDocLib = mobjConnector.GetList(pstrFolderURL, objSite.Cookies, lstrDocType, objSite.Name, pblnIsRefresh);
                
                // OpenFile passes an empty name, so folder navigation always gets the header
                // adjustment.
                if (pstrFolderName.ToUpper() != "COMBOBOX_SELECTIONCHANGED")
                {
                    ldtDocLib = SetListViewHeaderProperty(ldtDocLib, pstrFolderURL);
                }
                return ldtDocLib;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.GetListViewData()" + ex.Message, LoggingLevel.EndUser);
                return ldtDocLib;
            }

        }

        /// <summary>
        /// Maps the host application type to the type string that Connector.GetList filters on. Any
        /// other application type yields an empty string.
        /// </summary>
        public string GetDocumentType()
        {
            string lstrDocType = string.Empty;
            if (objOfficeApplication.mobjApplicationType == ApplicationType.PowerPoint)
            {
                lstrDocType = "PowerPoint";
            }
            else if (objOfficeApplication.mobjApplicationType == ApplicationType.Excel)
            {
                lstrDocType = "Excel";
            }
            else if (objOfficeApplication.mobjApplicationType == ApplicationType.Word)
            {
                lstrDocType = "Word";
            }
            return lstrDocType;
        }

        /// <summary>
        /// Shapes the listing and the list view for the current level. It returns null when the
        /// table is null or has no rows, and also when an exception such as a null folder URL is
        /// logged. An empty or whitespace folder URL means the root level. There the save dialogs
        /// reduce the table to CLOUD/PROJECT/GROUP rows, disable Save and hide the detail columns.
        /// Inside a folder, the table passes through and the columns are shown.
        /// </summary>
        public DataTable SetListViewHeaderProperty(DataTable pdtDocLib, string pstrFolderURL)
        {
            DataTable ldtReturnDT = null;
            try
            {
                if (pdtDocLib != null && pdtDocLib.Rows.Count > 0)
                {
                    // The save dialogs are checked before the open dialog. When both save controls
                    // are set, SaveAs takes precedence over SavePublish.
                    if (mobjUCSaveAs != null || mobjUCSavePublish != null)
                    {
                        if (pstrFolderURL.Trim() == string.Empty)
                        {
                            // SetDtForSave returns the whole table when no row has one of the
                            // three root ids.
                            ldtReturnDT = SetDtForSave(pdtDocLib);
                            if (mobjUCSaveAs != null)
                            {
                                mobjUCSaveAs.btnSave.Content = "Save";
                                mobjUCSaveAs.btnSave.IsEnabled = false;
                                DisableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                            }
                            else if (mobjUCSavePublish != null)
                            {
                                mobjUCSavePublish.btnSave.Content = "Save";
                                mobjUCSavePublish.btnSave.IsEnabled = false;
                                DisableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                            }
                        }
                        else if (pstrFolderURL.Trim() != string.Empty)
                        {

                            ldtReturnDT = pdtDocLib;
                            // The comparison trims and upper-cases first, so " cloud " also
                            // matches. CLOUD and any ordinary folder enable Save.
                            if (pstrFolderURL.ToUpper().Trim() == "CLOUD")
                            {
                                if (mobjUCSaveAs != null)
                                {
                                    mobjUCSaveAs.btnSave.Content = "Save";
                                    mobjUCSaveAs.btnSave.IsEnabled = true;
                                    EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                                }
                                else if (mobjUCSavePublish != null)
                                {
                                    mobjUCSavePublish.btnSave.Content = "Save";
                                    mobjUCSavePublish.btnSave.IsEnabled = true;
                                    EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                                }
                            }
                            else if (pstrFolderURL.ToUpper().Trim() == "PROJECT")
                            {
                                if (mobjUCSaveAs != null)
                                {
                                    mobjUCSaveAs.btnSave.Content = "Save";
                                    mobjUCSaveAs.btnSave.IsEnabled = false;
                                    EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                                }
                                else if (mobjUCSavePublish != null)
                                {
                                    mobjUCSavePublish.btnSave.Content = "Save";
                                    mobjUCSavePublish.btnSave.IsEnabled = false;
                                    EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                                }
                            }
                            else if (pstrFolderURL.ToUpper().Trim() == "GROUP")
                            {
                                if (mobjUCSaveAs != null)
                                {
                                    mobjUCSaveAs.btnSave.Content = "Save";
                                    mobjUCSaveAs.btnSave.IsEnabled = false;
                                    EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                                }
                                else if (mobjUCSavePublish != null)
                                {
                                    mobjUCSavePublish.btnSave.Content = "Save";
                                    mobjUCSavePublish.btnSave.IsEnabled = false;
                                    EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                                }
                            }
                            else
                            {
                                if (mobjUCSaveAs != null)
                                {
                                    mobjUCSaveAs.btnSave.Content = "Save";
                                    mobjUCSaveAs.btnSave.IsEnabled = true;
                                    EnableHeader(mobjUCSaveAs.lstMangoSiteDocLib);
                                }
                                else if (mobjUCSavePublish != null)
                                {
                                    mobjUCSavePublish.btnSave.Content = "Save";
                                    mobjUCSavePublish.btnSave.IsEnabled = true;
                                    EnableHeader(mobjUCSavePublish.lstMangoSiteDocLib);
                                }
                            }
                        }
                    }
                    else if (mobjUCOpenFile != null)
                    {
                        ldtReturnDT = pdtDocLib;
                        if (pstrFolderURL.Trim() == string.Empty)
                        {
                            DisableHeader(mobjUCOpenFile.lstMangoSiteDocLib);
                        }
                        else
                        {
                            EnableHeader(mobjUCOpenFile.lstMangoSiteDocLib);
                        }
                    }
                }
                return ldtReturnDT;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.SetListViewHeaderProperty()" + ex.Message, LoggingLevel.EndUser);
                return ldtReturnDT;
            }
        }

        /// <summary>
        /// Restores the detail view: child-row icons, header captions, clickable headers and fixed
        /// widths of 70, 90 and 100 for size, modified date and modifier. FindResource throws if
        /// "ChildImageTemplate" is missing, and the calling try logs that.
        /// </summary>
        private void EnableHeader(UC_SidePanel pobjUcSidepanel)
        {
            pobjUcSidepanel.gcImageIcons.CellTemplate = (DataTemplate)(pobjUcSidepanel.FindResource("ChildImageTemplate"));
            pobjUcSidepanel.gvheadFileSize.Content = "File Size";
            pobjUcSidepanel.gvheadFileSize.IsEnabled = true;
            pobjUcSidepanel.gvcFileSize.Width = 70.0;
            pobjUcSidepanel.gvheadModified.Content = "Modified";
            pobjUcSidepanel.gvheadModified.IsEnabled = true;
            pobjUcSidepanel.gvcModified.Width = 90.0;
            pobjUcSidepanel.gvheadModifiedby.Content = "Modified By";
            pobjUcSidepanel.gvheadModifiedby.IsEnabled = true;
            pobjUcSidepanel.gvcModifiedBy.Width = 100.0;
        }

        /// <summary>
        /// Hides the three detail columns by setting their widths to 0 and their captions to empty
        /// text. It disables their headers so they cannot be clicked, and switches to root-level
        /// icons.
        /// </summary>
        private void DisableHeader(UC_SidePanel pobjUcSidepanel)
        {
            pobjUcSidepanel.gcImageIcons.CellTemplate = (DataTemplate)(pobjUcSidepanel.FindResource("RootImageTemplate"));
            pobjUcSidepanel.gvheadFileSize.Content = "";
            pobjUcSidepanel.gvheadFileSize.IsEnabled = false;
            pobjUcSidepanel.gvcFileSize.Width = 0;
            pobjUcSidepanel.gvheadModified.Content = "";
            pobjUcSidepanel.gvheadModified.IsEnabled = false;
            pobjUcSidepanel.gvcModified.Width = 0;
            pobjUcSidepanel.gvheadModifiedby.Content = "";
            pobjUcSidepanel.gvheadModifiedby.IsEnabled = false;
            pobjUcSidepanel.gvcModifiedBy.Width = 0;
        }

        /// <summary>
        /// Closes the host window of the first non-null control, checked in the order open,
        /// save-publish, save-as. It then invalidates the ribbon's "btnOpen" so Office re-queries
        /// that button's state. A null objOfficeApplication throws here.
        /// </summary>
        public void CloseParentWindowDialog()
        {
            if (mobjUCOpenFile != null)
            {
                mobjUCOpenFile.CloseParentWindow();
            }
            else if (mobjUCSavePublish != null)
            {
                mobjUCSavePublish.CloseParentWindow();
            }
            else if (mobjUCSaveAs != null)
            {
                mobjUCSaveAs.CloseParentWindow();
            }
            objOfficeApplication.CurrentRibbon.InvalidateControl("btnOpen");
        }

        /// <summary>
        /// Runs from RunWorkerCompleted after the download work ends. A stored download error
        /// produces a modal error window. Otherwise the downloaded file is opened with
        /// mobjProperties, unless the download was flagged as cancelled. The path is rebuilt from
        /// the site name, the static folder id and mstrFileName, the same form GetLocalFilePath
        /// returned.
        /// </summary>
        public void CloseProgressBarWindow()
        {
            mobjProgressBarWindow.Close();

            if (mdsDownloadError != null)
            {
                ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(lobjErrorMessageWindow);
                lobjErrorMessageWindow.Title = "Error";
                lobjErrorMessageWindow.ShowInTaskbar = false;
                // Each of these must hold before reading: a table exists, the table is named
                // "DownloadError", and it has a row. If any is missing, the generic message below
                // is used.
                if (mdsDownloadError.Tables.Count > 0 && mdsDownloadError.Tables["DownloadError"] != null && mdsDownloadError.Tables["DownloadError"].Rows.Count > 0)
                {
                    lobjErrorMessageWindow.ErrorMessage = mdsDownloadError.Tables["DownloadError"].Rows[0]["info"].ToString();
                }
                else
                {
                    lobjErrorMessageWindow.ErrorMessage = "Error in downloading file!";
                }
                lobjErrorMessageWindow.SetImageProperty("ERROR");
                lobjErrorMessageWindow.ShowDialog();
            }
            else
            {
                // This flag is set during DownloadFile or DownloadFileToBeOpened on the worker
                // thread, which has finished before this completion handler runs.
                if (mblnIsDownloadCancelled == false)
                {
                    SidePanelControl.objOfficeApplication.Application.Open(Helper.GetDirectoryPath(mobjSite.Name, mstrFolderID) + "\\" + mstrFileName, mobjProperties);
                }
            }
        }



        /// <summary>
        /// Entry point for a double-click or the Open button. It reads the selected row of the side
        /// panel's bound DataTable. A file row starts a background download behind a modal progress
        /// window. A folder row loads that folder's listing, sorts it, rebinds the list and extends
        /// the breadcrumb. With no selection, nothing happens except the cursor reset. Exceptions
        /// are logged, and the wait cursor is always restored.
        /// </summary>
        public void OpenFile(UC_SidePanel pobjSidePanelControl, Dispatcher pobjUIDispatcher)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            DateTime ldtStart = DateTime.Now;
            mstrFileName = string.Empty;

            try
            {
                SidePanelControl = pobjSidePanelControl;
                // Must be stored before RunWorkerAsync, because DownloadFileToBeOpened reads this
                // field from the worker thread.
                mintSelectedIndex = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                DataTable ldtFenroDorDocLib = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                if (mintSelectedIndex != -1)
                {
                    // An empty is_virtual_folder value marks a file; DBNull also converts to an
                    // empty string, so a null cell counts as a file. Any other value is handled as
                    // a folder.
                    if (ldtFenroDorDocLib.Rows[mintSelectedIndex]["is_virtual_folder"].ToString() == "")
                    {
                        mstrFileName = ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString();
                        strSelectedFileSize = ldtFenroDorDocLib.Rows[mintSelectedIndex]["filesize"].ToString();
                        mobjProgressBarWindow = new ProgressBarWindow();
                        // The cancel handler is wired before the window is shown, so the button
                        // works from the first frame.
                        mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
                        mobjProgressBarWindow.ProgressBar.Maximum = 100;
                        mobjBackgroundWorker = new BackgroundWorker();
                        mobjBackgroundWorker.WorkerReportsProgress = true;
                        mobjBackgroundWorker.WorkerSupportsCancellation = true;
                        mobjBackgroundWorker.DoWork +=new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
                        mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
                        mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
                        // The worker starts before ShowDialog because ShowDialog blocks this
                        // thread until the window closes. The worker was created on the UI thread,
                        // so its progress and completion events come back through this thread's
                        // dispatcher while the dialog runs.
                        mobjBackgroundWorker.RunWorkerAsync(ldtFenroDorDocLib);
                        Helper.CreateModalDialog(mobjProgressBarWindow);
                        mobjProgressBarWindow.Title = "Downloading";
                        mobjProgressBarWindow.ShowInTaskbar = false;
                        mobjProgressBarWindow.ProgressBarFileName.Text = "Downloading " + @"""" + mstrFileName + @"""";
                        mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                        // The browse dialog closes first, so only the progress window stays on
                        // screen during the download.
                        CloseParentWindowDialog();
                        // Returns after CloseProgressBarWindow or the Cancel button closes the
                        // window.
                        mobjProgressBarWindow.ShowDialog();
                    }
                    else
                    {
                        if (ldtFenroDorDocLib.Rows.Count > 0)
                        {
                            if (mobjUCSavePublish != null)
                            {
                                // Gives the save-publish control a reference back to this helper
                                // when it navigates into a folder.
                                mobjUCSavePublish.mobjOpenFileHelper = this;
                            }

                            if (mobjUCOpenFile != null)
                            {
                                // The folder id is recorded on only the first non-null control,
                                // checked in the order open, save-publish, save-as.
                                mobjUCOpenFile.mstrLastFolderID = ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString().Trim();
                            }
                            else if (mobjUCSavePublish != null)
                            {
                                mobjUCSavePublish.mstrLastFolderID = ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString().Trim();
                            }
                            else if (mobjUCSaveAs != null)
                            {
                                mobjUCSaveAs.mstrLastFolderID = ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString().Trim();
                            }

                            DataTable ldtFenroDorDocLibData = new DataTable();
                            DateTime ldtListViewStart = DateTime.Now;
                            // The folder row's id serves as the folder URL. The empty name makes
                            // GetListViewData apply the header and Save-button rules.
                            ldtFenroDorDocLibData = GetListViewData(ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString(), "", false);
                            DateTime ldtListViewEnd = DateTime.Now;
                            Helper.WriteToLogFile("OpenFileHelper_OpenFile_GetListViewItem On Double Click And Open Button Time-Difference : " + (ldtListViewEnd - ldtListViewStart), LoggingLevel.EndUser);
                            // The view, folder ids and breadcrumb change only when the new listing
                            // has rows.
                            if (ldtFenroDorDocLibData.Rows.Count > 0)
                            {
                                mstrFileName = ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString();
                                mstrCurrentFolderID = ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString();
                                // Updating the static id here changes where later downloads are
                                // stored and which folder their DocumentProperties record.
                                mstrFolderID = ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString();

                                // Inside a folder, the previous sort, or the default one, is
                                // reapplied. At the root, sort state and header arrows are
                                // cleared, so the root list keeps server order.
                                if (mstrFolderID.Trim() != string.Empty)
                                {
                                    ldtFenroDorDocLibData = SetDefaultSorting(ldtFenroDorDocLibData);
                                }
                                else
                                {
                                    SidePanelControl.mgvlastColumnSorted = null;
                                    SidePanelControl.gvcName.HeaderTemplate = null;
                                    SidePanelControl.gvcFileSize.HeaderTemplate = null;
                                    SidePanelControl.gvcModified.HeaderTemplate = null;
                                    SidePanelControl.gvcModifiedBy.HeaderTemplate = null;
                                }
                                // The cached table and the DataContext are both set, so later
                                // sorting in the side panel works on the same data that is shown.
                                SidePanelControl.mdtFenroDorDocLib = ldtFenroDorDocLibData;
                                SidePanelControl.lstFenroDorSiteDocLib.DataContext = SidePanelControl.mdtFenroDorDocLib;

                                string lstrFolderUpPath = string.Empty;

                                // A ".." row means moving up one level. CreateBreadCrumb receives
                                // the "FOLDERUP" marker instead of an empty string.
                                if (ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString() == "..")
                                {
                                    lstrFolderUpPath = "FOLDERUP";
                                }

                                if (mobjUCOpenFile!=null)
                                {
                                    mobjUCOpenFile.CreateBreadCrumb(ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString(), lstrFolderUpPath);
                                }
                                else if (mobjUCSavePublish != null)
                                {
                                    mobjUCSavePublish.CreateBreadCrumb(ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString(), lstrFolderUpPath);
                                }
                                
                                else if (mobjUCSaveAs != null)
                                {
                                    mobjUCSaveAs.CreateBreadCrumb(ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString(), lstrFolderUpPath);
                                }
                              
                                // The selection is cleared so the old index does not point into
                                // the newly bound table.
                                SidePanelControl.lstFenroDorSiteDocLib.UnselectAll();
                            }
                        }
                    }

                    // For a file row, ShowDialog blocked until the download finished, so this
                    // logged duration includes the whole download.
                    DateTime ldtEnd = DateTime.Now;
                    Helper.WriteToLogFile("OpenFileHelper_OpenFile On Double Click And Open Button Time-Difference : " + (ldtEnd - ldtStart), LoggingLevel.EndUser);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.OpenFile() -" + ex.Message, LoggingLevel.EndUser);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Sets CancellationPending on the worker, which is passed by ref into the Connector calls,
        /// and closes the progress window at once. RunWorkerCompleted still fires once DoWork
        /// returns.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        /// <summary>
        /// Runs on the worker thread. It resolves the local target path, which throws for a file
        /// name outside the folder, and builds DocumentProperties from the selected row's columns.
        /// It then downloads through DownloadFile. Any exception is logged and sets the cancelled
        /// flag, so the completion handler skips opening the file.
        /// </summary>
        private void DownloadFileToBeOpened(DataTable pdtFenroDorDocLib)
        {
            try
            {
                DataTable ldtFenroDorDocLib = pdtFenroDorDocLib;
                mstrFileName = ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString();
                string lstrLocalPath = GetLocalFilePath(mstrFileName);
                // Created before the download so that DownloadFile and ShareWorkbook can write the
                // server's version number into it. The columns map to the constructor's parameters
                // by position.
                mobjProperties = new DocumentProperties(ldtFenroDorDocLib.Rows[mintSelectedIndex]["id"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["filename"].ToString(), lstrLocalPath, ldtFenroDorDocLib.Rows[mintSelectedIndex]["short_url"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["version_no"].ToString(), mstrFolderID, mobjSite, mstrBreadCrumbLastFolderPath, ldtFenroDorDocLib.Rows[mintSelectedIndex]["uploader_name"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["ModifiedDate"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["description"].ToString(), ldtFenroDorDocLib.Rows[mintSelectedIndex]["updated_at"].ToString());
                DownloadFile(ldtFenroDorDocLib.Rows[mintSelectedIndex]["short_url"].ToString(), lstrLocalPath, mobjSite.Cookies, ref mobjBackgroundWorker);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.DownloadFileToBeOpened() -" + ex.Message, LoggingLevel.EndUser);
                mblnIsDownloadCancelled = true;
            }
        }

        /// <summary>
        /// Resolves the folder's directory to an absolute path with exactly one trailing separator,
        /// using "." when the directory is empty, and resolves the combined file path as well. For
        /// C:\data, "..\a.docx" resolves to C:\a.docx and fails the prefix test. An empty name
        /// resolves to C:\data\ itself and fails the length test; both throw. The unresolved
        /// directory plus "\" plus the name is returned.
        /// </summary>
        private string GetLocalFilePath(string pstrFileName)
        {
            string lstrDirectory = Helper.GetDirectoryPath(mobjSite.Name, mstrFolderID);
            string lstrFullDirectory = System.IO.Path.GetFullPath(string.IsNullOrEmpty(lstrDirectory) ? "." : lstrDirectory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string lstrFullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(lstrFullDirectory, pstrFileName));
            if (!lstrFullPath.StartsWith(lstrFullDirectory, StringComparison.OrdinalIgnoreCase) || lstrFullPath.Length == lstrFullDirectory.Length)
            {
                throw new InvalidOperationException("Invalid file name: " + pstrFileName);
            }
            return lstrDirectory + "\\" + pstrFileName;
        }

        /// <summary>
        /// Receives the worker's progress reports on the UI thread. UserState is expected to be a
        /// long array of byte counts and becomes null for any other type. The percentage and the
        /// counts go to the shared progress-bar updater.
        /// </summary>
        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progressPercentage;
            long[] lobjBytes = e.UserState as long[];
            progressPercentage = Convert.ToInt32(e.ProgressPercentage.ToString());
            OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, progressPercentage, lobjBytes);
        }

        /// <summary>
        /// Fires once DoWork returns, whether the download succeeded, failed or was cancelled.
        /// CloseProgressBarWindow sorts those cases out.
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CloseProgressBarWindow();
        }

        /// <summary>
        /// The argument is the DataTable given to RunWorkerAsync. Any other type becomes null here,
        /// and the resulting exception is caught in DownloadFileToBeOpened.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            DownloadFileToBeOpened(e.Argument as DataTable);
        }

        /// <summary>
        /// Reapplies the side panel's last sorted column to a new listing. Name and Modified By
        /// sort by their column's bound field, Modified by "updated_at", and File Size by "size",
        /// all in the stored direction. With no earlier sort, the default is "updated_at"
        /// descending, and that state is recorded. A last-sorted header matching none of these
        /// returns null.
        /// </summary>
        public DataTable SetDefaultSorting(DataTable pdtListViewItem)
        {
            DataTable ldtDataTable = null;
            Binding lobjBinding = null;

            if (SidePanelControl.mgvlastColumnSorted != null)
            {
                // Headers are matched by upper-cased substring, so any header containing "NAME"
                // takes this branch.
                if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("NAME"))
                {
                    lobjBinding = SidePanelControl.gvcName.DisplayMemberBinding as Binding;
                    ldtDataTable = SidePanelControl.GetSortedList(lobjBinding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED")
                         && !SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    ldtDataTable = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    lobjBinding = SidePanelControl.gvcModifiedBy.DisplayMemberBinding as Binding;
                    ldtDataTable = SidePanelControl.GetSortedList(lobjBinding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    ldtDataTable = SidePanelControl.GetSortedList("size", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
            }
            else
            {
                // The default shows the descending arrow on the Modified column. Storing it as the
                // last sorted column keeps later folders on the same order.
                SidePanelControl.gvcModified.HeaderTemplate = (DataTemplate)SidePanelControl.lstFenroDorSiteDocLib.FindResource("HeaderTemplateDescending");
                ldtDataTable = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, "desc");
                SidePanelControl.mSortDescAbbrev = "desc";
                SidePanelControl.mSortdirection = "Descending";
                SidePanelControl.mgvlastColumnSorted = SidePanelControl.gvcModified;
                SidePanelControl.mstrlastColumnSorted = SidePanelControl.gvcModified.Header.ToString();
            }

            return ldtDataTable;
        }

        /// <summary>
        /// Downloads through a new Connector. An empty error string means success: the version
        /// number is stored, Excel files are converted to shared workbooks, and the error state is
        /// cleared. Otherwise the partial local file is deleted, the download is flagged as
        /// cancelled, and the error JSON is kept as a dataset for CloseProgressBarWindow. A null
        /// error string is not equal to string.Empty, so it takes the failure branch.
        /// </summary>
        public void DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            int lintVersionNo;            
            string lstrErrorString;
            Connector lobjConnector = new Connector(mobjSite.URL);
            lstrErrorString= lobjConnector.DownloadFile(pstrFileURL, pstrLocalPath, mobjSite.Cookies, out lintVersionNo, ref pobjBackgroundWorker);             
            
            if (lstrErrorString == string.Empty)
            {
                mblnIsDownloadCancelled=false;
                mobjProperties.VersionNo = lintVersionNo.ToString();
                if (objOfficeApplication.mobjApplicationType == ApplicationType.Excel)
                {
                    ShareWorkbook(pstrLocalPath, ref pobjBackgroundWorker);
                }
                mdsDownloadError = null;
            }
            else
            {
                // File.Delete does nothing when the file does not exist, so a download that never
                // created it does not throw here.
                System.IO.File.Delete(pstrLocalPath);
                mblnIsDownloadCancelled = true;
                mdsDownloadError = lobjConnector.GetDataSetFromJSON(lstrErrorString, "DownloadError");
            }          
        }

        /// <summary>
        /// Runs on the worker thread with a hidden, separate Excel instance. It opens the download
        /// writable, and if the workbook is not already shared, saves a shared copy to the
        /// application data folder. For example, "Budget.xlsx" becomes "Budget_Shared.xlsx". It
        /// uploads that copy as a new version, deletes it, and downloads the result over the local
        /// file. Errors are only logged, so the caller still treats the download as successful.
        /// </summary>
        private void ShareWorkbook(string pstrLocalPath, ref BackgroundWorker pobjBackgroundWorker)
        {
            object lobjMissingValue = System.Reflection.Missing.Value;
            object lobjFalseValue = false;
            int lintVersionNo = 0;
            ExcelInterop.Application lobjExcel = null;
            ExcelInterop.Workbook lobjWorkbook = null;
            try
            {
                lobjExcel = new ExcelInterop.Application();
                lobjExcel.Visible = false;
                lobjWorkbook = lobjExcel.Workbooks.Open(pstrLocalPath, lobjMissingValue, lobjFalseValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjMissingValue);
                if (!lobjWorkbook.MultiUserEditing)
                {
                    lobjWorkbook.RemovePersonalInformation = false;
                    string lstrSharedPath = System.IO.Path.Combine(Helper.GetBelveTecApplicationDataPath(), System.IO.Path.GetFileNameWithoutExtension(pstrLocalPath) + "_Shared" + System.IO.Path.GetExtension(pstrLocalPath));
                    // The seventh argument, xlShared, is the access mode that turns the copy into
                    // a shared workbook. The fifth, false, is read-only-recommended.
                    lobjWorkbook.SaveAs(lstrSharedPath, lobjMissingValue, lobjMissingValue, lobjMissingValue, lobjFalseValue, lobjMissingValue, ExcelInterop.XlSaveAsAccessMode.xlShared, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    // The open workbook is the shared copy now: close it so that it can be uploaded and deleted.
                    lobjWorkbook.Close(lobjFalseValue);
                    // Clearing the reference keeps the finally block from closing this already
                    // closed workbook a second time.
                    lobjWorkbook = null;

                    Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                    // The upload uses the version number from the first download as the base for
                    // the new version.
                    lobjConnector.UploadFileNewVersion(lstrSharedPath, mobjProperties.ID, mobjProperties.VersionNo, mobjProperties.FileName, mobjProperties.objSite.Cookies, ref pobjBackgroundWorker);
                    System.IO.File.Delete(lstrSharedPath);
                    // Re-downloading replaces the local file with the server's shared version. Its
                    // version number then becomes the one that is opened.
                    lobjConnector.DownloadFile(mobjProperties.ShortURL, pstrLocalPath, mobjProperties.objSite.Cookies, out lintVersionNo, ref pobjBackgroundWorker);
                    mobjProperties.VersionNo = lintVersionNo.ToString();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OpenFileHelper.ShareWorkbook() -" + ex.Message, LoggingLevel.EndUser);
            }
            finally
            {
                // Whatever happened above, the hidden Excel instance is closed without saving and
                // shut down.
                if (lobjWorkbook != null)
                {
                    lobjWorkbook.Close(lobjFalseValue);
                }
                if (lobjExcel != null)
                {
                    lobjExcel.Quit();
                }
            }
        }

        /// <summary>
        /// Returns the current user's roaming application data folder.
        /// </summary>
        public static string GetUsersApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// Builds a table with the same columns that holds only rows whose id is CLOUD, PROJECT or
        /// GROUP, trimmed and case-insensitive, in their original order. For ids "cloud", "Docs"
        /// and "group", two rows remain. If no row matches, the input table itself is returned, not
        /// a copy.
        /// </summary>
        public DataTable SetDtForSave(DataTable pdtForSave)
        {
            DataTable ldtReturnDT = null;
            // Clone copies the schema only, so the loop below decides which rows appear.
            ldtReturnDT = pdtForSave.Clone();

            for (int lintCount = 0; lintCount < pdtForSave.Rows.Count; lintCount++)
            {
                if (pdtForSave.Rows[lintCount]["id"].ToString().Trim().ToUpper() == "CLOUD" || pdtForSave.Rows[lintCount]["id"].ToString().Trim().ToUpper() == "PROJECT" || pdtForSave.Rows[lintCount]["id"].ToString().Trim().ToUpper() == "GROUP")
                {

                    System.Data.DataRow myRow = pdtForSave.Rows[lintCount];
                    System.Data.DataRow myIndividualRow = ldtReturnDT.NewRow();
                    myIndividualRow.ItemArray = myRow.ItemArray;
                    ldtReturnDT.Rows.Add(myIndividualRow);
                }
            }
            if (ldtReturnDT.Rows.Count == 0)
            {
                ldtReturnDT = pdtForSave;
            }
            return ldtReturnDT;
        }
        #endregion



    }
}
