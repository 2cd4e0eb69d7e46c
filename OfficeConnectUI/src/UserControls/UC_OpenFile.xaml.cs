/*
 * Code-behind for an open-file dialog control that lists a remote site's folders and files and
 * opens the selected one. Choosing a site in the combo box starts a background fetch:
 * FetchOpenDialogData authenticates, loads the root listing and hands off to OpenDialogUI on the
 * UI thread to bind it. Browsing, refresh and background refresh events reload mdtListViewItems
 * for mstrLastFolderID and push the same table into the side panel's DataContext and
 * mdtFenroDorDocLib. CreateBreadCrumb keeps the current folder path as one delimited string in
 * mstrBreadCrumbFolder and decides how many links fit the window width. The Loaded handler
 * subscribes to a shared refresh event, and the Unloaded handler unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using OfficeConnectUI.MSOffice;
using System.Data;
using System.IO;
using WelleRen;
using Utility;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Collections;
using System.Windows.Media;

namespace OfficeConnectUI.UserControls
{
    public partial class UC_OpenFile
    {
        /// <summary>
        /// Declares the wininet.dll InternetCheckConnection export, which tests reachability of a
        /// URL.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);

        /// <summary>
        /// The next three fields hold browsing state: the serialized breadcrumb path and the folder
        /// id whose contents are shown.
        /// </summary>
        private ProgressBar mobjProgressBar = null;
        /// <summary>
        /// Entries have the form "name&lt;_~_&gt;id", and each one is followed by "&lt;_/_&gt;", so
        /// the string always ends with a separator once it is non-empty.
        /// </summary>
        public string mstrBreadCrumbFolder = string.Empty;
        /// <summary>
        /// The refresh handler compares this id with incoming event ids, and an empty value means
        /// the site's root listing.
        /// </summary>
        public string mstrLastFolderID = string.Empty;
        /// <summary>
        /// Static, so one list is shared by every instance of the control.
        /// </summary>
        public static ArrayList mArrBreadCrumbFolderName = new ArrayList();
        /// <summary>
        /// The table currently bound to the side panel list, and the same reference is copied into
        /// the side panel's mdtFenroDorDocLib.
        /// </summary>
        public System.Data.DataTable mdtListViewItems = null;
        OpenFileHelper mobjOpenFileHelper = null;
        public Site mobjSite;
        public List<Site> mstrSites = new List<Site>();
        /// <summary>
        /// Captured on the UI thread in cmbSiteName_SelectionChanged so the background fetch can
        /// read it without touching the combo box.
        /// </summary>
        int mintSelectedIndex;
        public UC_OpenFile OpenFileControl = null;
        private OpenFile mobjOpenFile;
        private UC_SidePanel mSidePanelControl;
        private OfficeApplication mOfficeApplication;
        public string Cookies { set; get; }

        /// <summary>
        /// Initialize the UserControl
        /// </summary>
        public UC_OpenFile()
        {
            // The side panel is wired here so SidePanelControl is usable before Loaded, and it
            // gets a back-reference to this control.
            InitializeComponent();
            this.mSidePanelControl = this.lstMangoSiteDocLib;
            this.lstMangoSiteDocLib.objUCOpenFileControl = this;
            // Copies whatever objOfficeApplication holds at construction, and the property setter
            // does not push later values to the side panel.
            this.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;
        }

        public OpenFile objOpenFile
        {
            get
            {
                return this.mobjOpenFile;
            }
            set
            {
                this.mobjOpenFile = value;
            }
        }


        public UC_SidePanel SidePanelControl
        {
            get
            {
                return this.mSidePanelControl;
            }
            set
            {
                this.mSidePanelControl = value;
            }
        }

        public OfficeApplication objOfficeApplication
        {
            get
            {
                return this.mOfficeApplication;
            }
            set
            {
                this.mOfficeApplication = value;
            }
        }

        /// <summary>
        /// Open the selected file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            string strResult = string.Empty;
            try
            {
                // The selected index is used directly as a row index into the side panel's table,
                // so the list order must match the table's row order.
                int intRowSelected = this.SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                DataTable listViewTable = this.SidePanelControl.mdtFenroDorDocLib;
                string strFileName = listViewTable.Rows[intRowSelected]["filename"].ToString();

                // Re-assigned on each open so the helper uses the current application even if the
                // property changed after Loaded.
                this.mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;
                // Open File

                this.mobjOpenFileHelper.OpenFile(this.SidePanelControl, this.Dispatcher);

                // A non-empty is_virtual_folder value keeps the dialog open, presumably so the
                // helper's open call can navigate into it; any other row closes the window after
                // opening.
                if (listViewTable.Rows[intRowSelected]["is_virtual_folder"].ToString() == string.Empty)
                {
                    this.CloseParentWindow();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.btnOpen_Click" + ex.Message);
            }
        }

        /// <summary>
        /// Closes Open Window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CloseParentWindow();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.btnCancel_Click" + ex.Message);
            }
        }

        /// <summary>
        /// Returns true when no exception occurs, even if no owning Window is found, and false when
        /// walking the tree or closing throws.
        /// </summary>
        public bool CloseParentWindow()
        {
            bool blnIsClosed = false;
            //get a reference to the owner window
            try
            {
                // Starts one level above the direct parent and climbs the logical tree until it
                // reaches a Window or runs out of parents.
                DependencyObject parent = this.Parent;
                parent = LogicalTreeHelper.GetParent(parent);
                while (parent != null && !(parent is Window))
                { parent = LogicalTreeHelper.GetParent(parent); }

                Window ownerWindow = parent as Window;
                if (ownerWindow != null)
                {
                    ownerWindow.Close();
                }
                blnIsClosed = true;
                return blnIsClosed;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.CloseParentWindow()" + ex.Message);
                return blnIsClosed;
            }
        }

        /// <summary>
        /// Creates the BreadCrumb
        /// </summary>
        /// <param name="pstrFolderName"></param>
        /// <param name="pstrFolderID"></param>
        /// <param name="pstrEventName"></param>
        public void CreateBreadCrumb(string pstrFolderName, string pstrFolderID, string pstrEventName)
        {
            DateTime startTime = DateTime.Now;
            try
            {
                BreadCrumb objBreadCrumb = new BreadCrumb(this.SidePanelControl);
                int intTopLevelLink = 0;
                int intLowLevelLink = 0;
                // The event name chooses how the path string changes: BREADCRUMB replaces it
                // wholesale with pstrFolderName, FOLDERUP drops the last entry, WINDOWRESIZED
                // keeps it, and any other value appends "name<_~_>id<_/_>".
                if (pstrEventName == "BREADCRUMB")
                {
                    mstrBreadCrumbFolder = "";
                    mstrBreadCrumbFolder = pstrFolderName;
                }
                else if (pstrEventName == "FOLDERUP")
                {
                    // Example: "A<_~_>1<_/_>B<_~_>2<_/_>" splits into three parts, the last one
                    // empty, so the loop below runs only for index 0 and leaves "A<_~_>1<_/_>".
                    string[] strFolderIds = Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                    string strFolderPath = string.Empty;
                    for (int intIndex = 0; intIndex < strFolderIds.Length - 2; intIndex++)
                    {
                        strFolderPath = strFolderPath + strFolderIds[intIndex].ToString() + "<_/_>";
                    }
                    mstrBreadCrumbFolder = strFolderPath;
                }
                else if (pstrEventName == "WINDOWRESIZED")
                {
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder;
                }
                else
                {
                    string strBCFolder = (pstrFolderName + "<_~_>" + pstrFolderID);
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder + strBCFolder + "<_/_>";
                }

                // The trailing separator makes the final element empty, which is why the loop
                // starts at Length - 2.
                string[] strLastFolderID = Regex.Split(mstrBreadCrumbFolder, "<_/_>");
                // Reads Width from the element two logical levels up, which must be a Window, or
                // the cast yields null and the exception is logged by the catch below.
                double dblValue = this.GetParentWindowWidth();
                UC_BreadcrumbActiveLink objCBActiveLink = null;
                double dblLinkTotalLength = 0.0;
                int intLength = 0;
                // Walks from the deepest folder back to the root, so the nearest folders claim the
                // visible space first and older ones overflow.
                for (int intCounter = strLastFolderID.Length - 2; intCounter >= 0; intCounter--)
                {
                    objCBActiveLink = new UC_BreadcrumbActiveLink();
                    string strLink = strLastFolderID[intCounter].ToString();
                    string[] strFolderName = Regex.Split(strLink, "<_~_>");
                    objCBActiveLink.txtBreadcrumbactiveLink.Text = strFolderName[0].ToString();
                    // Width is estimated at 7 units per character. With a 400-wide window the
                    // limit is 325, so three 20-character names (140 each) give 140 and 280 as
                    // low-level links and 420 as one top-level link.
                    double dblTotalLength = Convert.ToDouble(strFolderName[0].Length) * 7;
                    dblLinkTotalLength = dblLinkTotalLength + dblTotalLength;

                    if (dblLinkTotalLength > (dblValue - 75))
                    /// if the BreadCrumb link exceed the PanelLength then Arrow is become visible
                    {
                        intTopLevelLink++;
                    }
                    else
                    /// count the fixed links
                    {
                        intLowLevelLink++;
                    }
                }

                // Any overflowing link shows the arrow image, which gives access to the links that
                // do not fit.
                if (intTopLevelLink > 0)
                {
                    this.imgBreadCrumbArrow.Visibility = Visibility.Visible;
                }
                else
                {
                    this.imgBreadCrumbArrow.Visibility = Visibility.Collapsed;
                }

                // The BreadCrumb helper builds the visible links from the full path string and the
                // two counts computed above.
                objBreadCrumb.CreateBreadCrumb(this, this.Panel_Breadcrumb, pstrFolderID, mstrBreadCrumbFolder, intTopLevelLink, intLowLevelLink);
                dblLinkTotalLength = 0;
                intLowLevelLink = 0;
                DateTime endTime = DateTime.Now;
                Helper.WriteToLogFile("Create BreadCrumb On Double Click And Open Button Time-Difference : " + (endTime - startTime).ToString());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.CreateBreadCrumb_" + ex.Message);
            }
        }

        /// <summary>
        /// Gets the Parent window Width
        /// </summary>
        /// <returns>double</returns>
        public double GetParentWindowWidth()
        {
            DependencyObject parent = this.Parent;
            parent = LogicalTreeHelper.GetParent(parent);
            Window ownerWindow = parent as Window;
            return ownerWindow.Width;
        }

        /// <summary>
        /// Sets up the helper and fills the site combo box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The static counter tracks Loaded calls. Only the load that brings it to 1 fills the
            // site combo box, and the finally block resets it to 0 when a second load brings it to
            // 2.
            Helper.mintIsOpenDialogCalled++;
            // The helper is created here rather than in the constructor because objOpenFile is
            // assigned between construction and loading.
            mobjOpenFileHelper = new OpenFileHelper(objOpenFile, null, null, this, null,null);
            this.mobjOpenFileHelper.SidePanelControl = this.lstMangoSiteDocLib;
            this.mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;
            this.txtSearch.objOfficeApplication = this.objOfficeApplication;

            DateTime endTime = default(DateTime);
            DateTime startTime = DateTime.Now;

            this.imgBreadCrumbArrow.objUCOpenFileControl = this;
            this.txtSearch.objUCOpenFile = this;
            this.imgBreadCrumbArrow.objSidePanel = this.lstMangoSiteDocLib;

            FillSiteComboBox objComboBoxControl = new FillSiteComboBox();

            try
            {
                if (Helper.mintIsOpenDialogCalled == 1)//which request is first
                {
                    objComboBoxControl.FillCombo(this.cmbSiteName);
                    this.cmbSiteName.SelectedIndex = 0;
                }
                endTime = DateTime.Now;
                Helper.WriteToLogFile("UC_OpenFile.cs -  UserControl_Loaded Time-Difference : " + (endTime - startTime).ToString());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  UserControl_Loaded " + ex.Message);
            }
            finally
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                }
            }

            // Subscribes to the shared background manager, and UserControl_Unloaded removes the
            // handler again.
            Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
        }

        public delegate void UpdaterDelegate();
        /// <summary>
        /// May be raised off the UI thread, so all work is queued on this control's Dispatcher.
        /// </summary>
        void mobjBackgroundManager_RefreshEvent(object sender, String pstrFolderID, DataTable pdtList)
        {
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate()
            {
                string strFileID = string.Empty;
                int intSelectedRowIndex = 0;
                System.Data.DataTable dtOldData = this.SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                intSelectedRowIndex = this.SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                // Records the selected row's id before rebinding so the same item can be
                // reselected in the new table.
                if(intSelectedRowIndex!=-1)
                {
                     strFileID = dtOldData.Rows[intSelectedRowIndex]["id"].ToString();
                }
                // Updates are applied only when the event is for the folder currently shown (ids
                // compared after trimming); events for other folders are ignored.
                if (this.mstrLastFolderID != null && this.mstrLastFolderID.Trim() == pstrFolderID.Trim())
                {
                    // The root listing (empty id) is bound as received, and folder listings go
                    // through the helper's default sorting first.
                    if (pstrFolderID.Trim() == string.Empty)
                        this.mdtListViewItems = pdtList;
                    else
                    {
                        this.mdtListViewItems = pdtList;
                        this.mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(this.mdtListViewItems);
                    }
                    this.SidePanelControl.mdtFenroDorDocLib = this.mdtListViewItems;
                    this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = this.mdtListViewItems;

                    
                    // The search compares ids case-insensitively and stops at the first match. If
                    // nothing matches or nothing was selected, the list is left without a
                    // selection and column widths are not recalculated.
                    dtOldData = this.SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                    for (int intIndex = 0; intIndex < this.SidePanelControl.lstFenroDorSiteDocLib.Items.Count; intIndex++)
                    {
                        if (strFileID.ToUpper() == dtOldData.Rows[intIndex]["id"].ToString().ToUpper())
                        {
                            this.SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = intIndex;
                            this.SidePanelControl.SetColumnWidth();
                            return;
                        }
                    }
                }
                return;
            }), new object[] { });
        }

        /// <summary>
        /// Binds the Site Combobox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbSiteName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DateTime startTime = DateTime.Now;
            string strSiteSelected = string.Empty;
            AddNewContentItem objContent = new AddNewContentItem();
            try
            {
                ComboBoxItem cmbSelectedItem = (ComboBoxItem)cmbSiteName.SelectedValue;
                objContent = (AddNewContentItem)cmbSelectedItem.Content;
                strSiteSelected = System.Convert.ToString(objContent.lblContentSiteName.Text);
                this.Cursor = Cursors.Wait;
                // Reading the index and site name here on the UI thread lets the worker avoid
                // touching the combo box.
                this.mintSelectedIndex = cmbSiteName.SelectedIndex;
                FetchOpenDialogDataDelegate objDelegate = new FetchOpenDialogDataDelegate(FetchOpenDialogData);
                // Delegate BeginInvoke runs FetchOpenDialogData on a thread-pool thread, so this
                // handler returns while the site loads. The wait cursor set above is restored in
                // OpenDialogUI.
                objDelegate.BeginInvoke(strSiteSelected, null, null);

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  cmbSiteName_SelectionChanged " + ex.Message);
            }
            DateTime endTime = DateTime.Now;
            Helper.WriteToLogFile("UC_OpenFile.cs -  cmbSite_SelectionChanged Time-Difference : " + (endTime - startTime).ToString());
        }

        /// <summary>
        /// Fetches the Dialog data
        /// </summary>
        /// <param name="pstrSiteName"></param>
        delegate void FetchOpenDialogDataDelegate(string pstrSiteName);
        /// <summary>
        /// Runs on a worker thread. It resolves the site by name, authenticates when needed, loads
        /// the root listing, then always queues OpenDialogUI, from both the success and the catch
        /// path.
        /// </summary>
        private void FetchOpenDialogData(string pstrSiteName)
        {
            string strCookie = string.Empty;
            DateTime startTime = DateTime.Now;
            string strEvent = string.Empty;
            Site objSite = new Site();
            FenroDorSites objFenroDorSites = new FenroDorSites();
            this.mdtListViewItems = new DataTable();
            this.imgBreadCrumbArrow.objOpenFileHelper = this.mobjOpenFileHelper;
            try
            {
                objSite = objFenroDorSites.GetSiteURLdetails(pstrSiteName);
                
                this.mobjSite = objSite;
                // Index 0 skips authentication. For any other site it logs in via
                // "/api/login.json" on the site URL and stores the returned cookie against the
                // site only when one came back.
                if (this.mintSelectedIndex > 0)
                {
                    //To Authenticate the user & setting the Cookie
                    Connector objConnector = new Connector(objSite.URL.Trim());
                    DateTime startTime1 = DateTime.Now;
                    objConnector.Authenticate(objSite.URL.Trim() + "/api/login.json", objSite.UserID, objSite.Password, out strCookie);
                    DateTime endTime1 = DateTime.Now;
                    Helper.WriteToLogFile("Difference for getting the Response From Authenticate API  Time-Difference : " + (endTime1 - startTime1).ToString(), LoggingLevel.Detail);
                    if (strCookie != string.Empty)
                    {
                        objFenroDorSites.AddCookies(objSite, strCookie);
                    }
                }

                // With an empty folder id, this event name makes the helper load the site's
                // top-level listing.
                strEvent = "COMBOBOX_SELECTIONCHANGED";

                this.SidePanelControl.objSite = objSite;
                this.mobjOpenFileHelper.objSite = objSite;
                
                this.mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;
                this.mobjOpenFileHelper.mobjUCOpenFile = this;

                // Sets the shared table on this worker thread, and OpenDialogUI reads it later on
                // the UI thread.
                this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(string.Empty, strEvent, false);

                DateTime endTime = DateTime.Now;
                Helper.WriteToLogFile("UC_OpenFile.cs -  FetchOpenDialogData Time-Difference : " + (endTime - startTime).ToString());
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenDialogUIDelegate(OpenDialogUI));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  FetchOpenDialogData " + ex.Message);
                // The list, breadcrumb and cursor are still reset for the selected site.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenDialogUIDelegate(OpenDialogUI));
            }
        }

        /// <summary>
        /// OpenDialogUI()
        /// </summary>
        delegate void OpenDialogUIDelegate();
        /// <summary>
        /// Runs on the UI thread after a site fetch, binding the new root listing and clearing all
        /// breadcrumb state from the previous site.
        /// </summary>
        private void OpenDialogUI()
        {
            try
            {
                DateTime startTime = DateTime.Now;
                // The helper adjusts the table's header properties before it is bound. An empty
                // folder id is passed because this is the root listing.
                this.mdtListViewItems = this.mobjOpenFileHelper.SetListViewHeaderProperty(this.mdtListViewItems, string.Empty);
                this.SidePanelControl.mdtFenroDorDocLib = this.mdtListViewItems;
                this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = this.mdtListViewItems;
                // Uses Hidden rather than Collapsed here, so the arrow keeps its layout space
                // until CreateBreadCrumb next sets it.
                if (this.imgBreadCrumbArrow.Visibility == Visibility.Visible)
                {
                    this.imgBreadCrumbArrow.Visibility = Visibility.Hidden;
                }

                // Removes the breadcrumb links while keeping the panel's first child.
                this.Panel_Breadcrumb.Children.RemoveRange(1, 100);
                this.SidePanelControl.SetColumnWidth();
                // Cleared so the next folder navigation starts a new path instead of appending to
                // the previous site's path.
                this.mstrBreadCrumbFolder = string.Empty;

                DateTime endTime = DateTime.Now;
                Helper.WriteToLogFile("UC_OpenFile.cs -  Painting ListView Time-Difference : " + (endTime - startTime).ToString());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  OpenDialogUI " + ex.Message);
            }
            finally
            {
                // In finally, so the combo box background and the normal cursor come back even
                // when binding fails.
                BrushConverter converter = new BrushConverter();
                cmbSiteName.Background = System.Windows.Media.Brushes.Transparent;
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// To Set the ListView Data
        /// </summary>
        public void SetListViewData()
        {
            // Reloads the current folder (or the root when mstrLastFolderID is empty) and tries to
            // reselect the previously selected item by id.
            try
            {
                string strFileID = string.Empty;
                int intSelectedRowIndex = 0;
                this.mobjOpenFileHelper.objSite = this.mobjSite;
                System.Data.DataTable dtOldData = this.SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                intSelectedRowIndex = this.SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if(intSelectedRowIndex!=-1)
                {
                    strFileID = dtOldData.Rows[intSelectedRowIndex]["id"].ToString();
                }
                // An empty id means the root listing, which is loaded without default sorting, the
                // same as in the refresh event handler.
                if (this.mstrLastFolderID != string.Empty)
                {
                    this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(this.mstrLastFolderID.Trim(), string.Empty, true);
                    this.mdtListViewItems = this.mobjOpenFileHelper.SetDefaultSorting(this.mdtListViewItems);
                }
                else
                {
                    this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                }
                this.SidePanelControl.mdtFenroDorDocLib = this.mdtListViewItems;
                this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = this.mdtListViewItems;
                
                dtOldData = this.SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                // Bounded by the list's item count while indexing the table's rows, which assumes
                // the two have the same length. The match ignores case and stops at the first hit.
                for (int intIndex = 0; intIndex < this.SidePanelControl.lstFenroDorSiteDocLib.Items.Count; intIndex++)
                {
                    if (strFileID.ToUpper() == dtOldData.Rows[intIndex]["id"].ToString().ToUpper())
                    {
                        this.SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = intIndex;
                        this.SidePanelControl.SetColumnWidth();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Open.cs -  SetListViewData " + ex.Message);
            }
        }

        private void cmbSiteName_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// To refresh the selected folder
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Same reload as SetListViewData but without restoring the selection. Column
                // widths are recalculated in finally even when the load fails.
                if (this.mstrLastFolderID != string.Empty)
                {
                    this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(this.mstrLastFolderID.Trim(), string.Empty, true);
                    this.mdtListViewItems = this.mobjOpenFileHelper.SetDefaultSorting(this.mdtListViewItems);
                    this.SidePanelControl.mdtFenroDorDocLib = this.mdtListViewItems;
                    this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = this.mdtListViewItems;
                }
                else
                {
                    this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(string.Empty, string.Empty, true);
                    this.SidePanelControl.mdtFenroDorDocLib = this.mdtListViewItems;
                    this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = this.mdtListViewItems;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  imgRefresh_MouseLeftButtonUp() - " + ex.Message);
            }
            finally
            {
                this.SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// To get the BreadCrumb data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbBreadcrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                System.Windows.Controls.ListBox objListBox = (System.Windows.Controls.ListBox)sender;
                if (objListBox.SelectedItem != null)
                {
                    System.Windows.Controls.ListBoxItem selectedListBoxItem = (System.Windows.Controls.ListBoxItem)objListBox.SelectedItem;
                    // The item's DataContext holds "name<_~~_>id", with a double tilde unlike the
                    // single tilde used inside the path string.
                    string strLabelContent = (string)selectedListBoxItem.DataContext;
                    // Index 0 is passed to CreateBreadCrumb as the name, which with the BREADCRUMB
                    // event becomes the whole new path, and index 1 is the folder id to load.
                    string[] strFolderId = Regex.Split(strLabelContent, "<_~~_>");
                    DataTable BreadCrumbList = new DataTable();
                    BreadCrumbList = this.mobjOpenFileHelper.GetListViewData(strFolderId[1].ToString(), "", false);
                    this.mobjOpenFileHelper.SidePanelControl = this.lstMangoSiteDocLib;
                    BreadCrumbList = this.mobjOpenFileHelper.SetDefaultSorting(BreadCrumbList);
                    this.SidePanelControl.lstFenroDorSiteDocLib.DataContext = BreadCrumbList;
                    this.SidePanelControl.mdtFenroDorDocLib = BreadCrumbList;
                    // The breadcrumb is rebuilt only after the table is bound, and the popup is
                    // then closed.
                    this.CreateBreadCrumb(strFolderId[0].ToString(), strFolderId[1].ToString(), "BREADCRUMB");
                    this.breadcrumbPopup.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_OpenFile.cs -  lbBreadcrumbList_SelectionChanged() " + ex.Message);
            }
            finally
            {
                this.SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// To Resize the Control
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public bool mblnIsSearchCloseClicked=false;
        /// <summary>
        /// Sizes columns as fixed shares of ActualWidth minus 10. For example, 810 gives 800, so
        /// Type 40, Name 320, Size 96, Modified By 144 and Modified 104.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Column 0 is always resized. Column 1 is resized only when the open-file window is
            // wider than its MinWidth, or once after the search window closes, as signalled by
            // mblnIsSearchCloseClicked.
            this.lstMangoSiteDocLib.lstFileview.Columns[0].Width = (this.ActualWidth - 10) * 5 / 100; //5% To Type Column
            if (this.lstMangoSiteDocLib.objOpenFile != null)
            {
                if (this.lstMangoSiteDocLib.objOpenFile.Width > this.lstMangoSiteDocLib.objOpenFile.MinWidth)
                {
                    this.lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100; //40% To Name Column
                }
            }

            //Name Column size is getting duplicated when close Search Window
            if (mblnIsSearchCloseClicked)
            {
                mblnIsSearchCloseClicked = false;
                this.lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
            }

            // Columns whose width is 0 are skipped, so a hidden column stays hidden after a
            // resize.
            if (this.lstMangoSiteDocLib.lstFileview.Columns[2].Width != 0)
            {
                this.lstMangoSiteDocLib.lstFileview.Columns[2].Width = (this.ActualWidth - 10) * 12 / 100; //12% To Size Column
            }
            if (this.lstMangoSiteDocLib.lstFileview.Columns[3].Width != 0)
            {
                this.lstMangoSiteDocLib.lstFileview.Columns[3].Width = (this.ActualWidth - 10) * 18 / 100; //18% To Modified By Column
            }
            if (this.lstMangoSiteDocLib.lstFileview.Columns[4].Width != 0)
            {
                this.lstMangoSiteDocLib.lstFileview.Columns[4].Width = (this.ActualWidth - 10) * 13 / 100; //13% To Modified Column
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removal works with a new delegate instance because delegates with the same target
            // and method compare equal. Resetting the counter lets the next dialog refill the site
            // combo box.
            Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
            Helper.mintIsOpenDialogCalled = 0;
        }

        /// <summary>
        /// To Open the Help Link
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the help page URL with the system's default handler.
            Process.Start("http://www.help-portal.example/support/office-connect/#oc0007");
        }

        private void cmbSiteName_GotFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter converter = new BrushConverter();

            // Converts a hex ARGB string to a brush to highlight the combo box while it has focus.
            // Losing focus or the mouse leaving sets it back to transparent.
            cmbSiteName.Background = (System.Windows.Media.Brush)converter.ConvertFrom("#FF9A9EA3");
        }

        private void cmbSiteName_LostFocus(object sender, RoutedEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            cmbSiteName.Background = System.Windows.Media.Brushes.Transparent;
        }

        private void cmbSiteName_MouseLeave(object sender, MouseEventArgs e)
        {
            BrushConverter converter = new BrushConverter();
            cmbSiteName.Background = System.Windows.Media.Brushes.Transparent;
        }
    }
}
