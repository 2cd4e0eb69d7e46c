/*
 * Drives a save-as dialog that can also open files. Picking a site in the combo box resolves the
 * site, signs in when it is not the first entry, and starts FetchSaveAsDialogData on a worker
 * thread; that method loads the starting folder's listing and posts SaveAsDialogUI back to the
 * dispatcher, which binds, sorts and builds the breadcrumb. The Save button either opens the
 * selected row (when its caption reads Open) or checks the typed name and writes the target
 * folder, file name and site into the SaveAs object before closing the host window. The listing
 * table, current folder id, breadcrumb string and site are shared by these paths.
 * UserControl_Loaded creates the file helper that every later handler uses, so objSaveAs,
 * objOfficeApplication and OfficeDoc must be assigned before the control loads.
 */
namespace OfficeConnectUI.UserControls
{
    using WelleRen;
    using OfficeConnectUI;
    using OfficeConnectUI.MSOffice;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Utility;

    public partial class UC_SaveAs : UserControl
    {
        #region DECLARATION

        private System.Windows.Threading.DispatcherTimer mobjProgressBarTimer;
        private OfficeConnectUI.ProgressBar mobjProgressBar;
        /// <summary>
        /// Encoded breadcrumb path: entries end with "&lt;_/_&gt;", and each entry is
        /// "name&lt;_~_&gt;id", e.g. "Docs&lt;_~_&gt;12&lt;_/_&gt;Q1&lt;_~_&gt;40&lt;_/_&gt;".
        /// CreateBreadCrumb rewrites it and splits it back into links.
        /// </summary>
        public string mstrBreadCrumbFolder = string.Empty;
        private OpenFileHelper mobjOpenFileHelper;
        /// <summary>
        /// Listing currently shown in the side panel. It is rebuilt by FetchSaveAsDialogData, the
        /// refresh event and SetListViewData, and is handed to the side panel as both its table and
        /// its DataContext.
        /// </summary>
        public DataTable mdtListViewItems;
        Connector mobjConnector = null;
        /// <summary>
        /// Site chosen in the combo box; it is replaced on every selection change and copied into
        /// the SaveAs object on a confirmed save.
        /// </summary>
        public Site mobjSite = null;
        public List<Site> mstrSites = new List<Site>();
        private OfficeDocument mobjOfficeDoc;
        public OfficeDocument OfficeDoc
        {
            get { return mobjOfficeDoc; }
            set { mobjOfficeDoc = value; }
        }
        UC_SidePanel mSidePanelControl;
        SaveAs mobjSaveAs = null;
        OfficeApplication mOfficeApplication;
        /// <summary>
        /// One-shot flag: Grid_SizeChanged reads it, resets the name column to 40% of the width and
        /// clears it.
        /// </summary>
        public bool mblnIsSearchCloseClicked;
        /// <summary>
        /// Id of the folder whose content is listed; empty means the site root. It is the save
        /// target when a non-folder row is selected, and refresh events only apply when their
        /// folder id matches it.
        /// </summary>
        public string mstrLastFolderID = string.Empty;
        
        /// <summary>
        /// Links the side panel back to this control so it can call CreateBreadCrumb and the other
        /// public members.
        /// </summary>
        public UC_SaveAs()
        {
            InitializeComponent();
            mSidePanelControl = this.lstMangoSiteDocLib;
            this.lstMangoSiteDocLib.objUCSaveAs = this;
            this.lstMangoSiteDocLib.objOfficeApplication = objOfficeApplication;
        }
        public UC_SidePanel SidePanelControl
        {
            get { return mSidePanelControl; }
            set { mSidePanelControl = value; }
        }

        public SaveAs objSaveAs
        {
            get
            {
                return mobjSaveAs;
            }
            set
            {
                mobjSaveAs = value;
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

        #endregion
 
        #region EVENTS


        /// <summary>
        /// Handles both modes of the main button. In Open mode it opens the selected row through
        /// the file helper. In Save mode it validates the name, adds or normalises the extension,
        /// looks for an equal name in the bound listing and fills objSaveAs.mstrFolderID,
        /// mstrFileName and mobjSite, which the SaveAs window reads after this control closes it.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string lstrFileName = string.Empty;
            try
            {
                //On clicking the 'Open' button, open the selected file.
                if (btnSave.Content.ToString().Trim().ToUpper() == "OPEN")
                {
                    int lintRowIndex =SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                    DataTable ldt =SidePanelControl.mdtFenroDorDocLib;
                    lstrFileName = ldt.Rows[lintRowIndex]["filename"].ToString();
                    mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                    mobjOpenFileHelper.OpenFile(SidePanelControl, this.Dispatcher);
                    if (ldt.Rows[lintRowIndex]["is_virtual_folder"].ToString() == string.Empty) //Close the dialog if the selected file is not virtual.
                    {
                        CloseParentWindow();
                    }
                }
                else
                {
                    DataRow[] ldrExists;
                    int lintrowindex;
                    // A blank name only shows a prompt and leaves the dialog open.
                    if (txtFileName.Text.Trim() != string.Empty)
                    {
                        // ValidateString shows its own message when it rejects a name, so a false
                        // result needs no further handling here.
                        if (ValidateString(txtFileName.Text.Trim()))
                        {
                            // A name with no dot gets the host application's extension, e.g.
                            // "Report" in Excel becomes "Report.xlsx"; for an unknown host type
                            // GetExtension returns empty and the name is unchanged.
                            if (!txtFileName.Text.Trim().Contains("."))
                            {
                               txtFileName.Text = txtFileName.Text.Trim() + GetExtension().Trim();
                            }
                            else
                            {
                               // Splits at the first dot only (at most two parts) and trims around
                               // it, so "Budget . xlsx" becomes "Budget.xlsx" while "a.b.c" keeps
                               // "b.c" as its second part.
                               string[] arrFileName = txtFileName.Text.Split(new char[] { '.' }, 2);
                               if (arrFileName.Length > 0)
                               {
                                  txtFileName.Text = arrFileName[0].Trim() + "." + arrFileName[1].Trim();
                               }
                            }
                            lintrowindex =SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                          
                            // The table bound to the list, which SaveAsDialogUI and the refresh
                            // paths keep equal to mdtListViewItems.
                            DataTable ldt =SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                            // Documents that came from the server ask before overwriting an
                            // existing name; local documents take the branch below without asking.
                            if (OfficeDoc.mblnIsServerDocument)
                                {
                                lstrFileName = txtFileName.Text.Trim();
                                // Apostrophes are doubled because the name is placed inside a
                                // quoted DataTable.Select expression: "Bob's.docx" becomes
                                // filename='Bob''s.docx'.
                                if (lstrFileName.Trim().Contains("'"))
                                    lstrFileName = lstrFileName.Replace("'", "''");

                                // Exact match against the filename column of the current listing
                                // only; other folders are not searched.
                                ldrExists = ldt.Select("filename='" + lstrFileName.Trim() + "'");
                                if (ldrExists.Length > 0)
                                {
                                    // ShowMessage records the button pressed in the static
                                    // ConnectorHelper.mstrResult, which the next lines read.
                                    ConnectorHelper.ShowMessage(txtFileName.Text.Trim() + " already exists. Do you want to overwrite?", "Overwrite", "YesNo", "Question",GetParentWindow());
                                    if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                                    {
                                        // Target folder rule: a selected row of type FOLDER means
                                        // save into that folder, any other selected row means the
                                        // folder being listed, and no selection falls back to the
                                        // static folder id held by OpenFileHelper.
                                        if (lintrowindex != -1)
                                        {
                                            if (ldt.Rows[lintrowindex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                            {
                                                objSaveAs.mstrFolderID = ldt.Rows[lintrowindex]["id"].ToString().Trim();
                                            }
                                            else
                                            {
                                                objSaveAs.mstrFolderID = mstrLastFolderID;
                                            }
                                        }
                                        else
                                            objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                        objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                        objSaveAs.mobjSite = mobjSite;
                                    }
                                    else if (ConnectorHelper.mstrResult.ToUpper() == "NO")
                                    {
                                        // Answering No keeps the dialog open and marks the SaveAs
                                        // object as not closed so no save follows.
                                        mobjSaveAs.mblnIsClosed = false;
                                        return;
                                    }
                                }
                                else
                                {
                                    if (lintrowindex != -1)
                                    {
                                        if (ldt.Rows[lintrowindex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            objSaveAs.mstrFolderID = ldt.Rows[lintrowindex]["id"].ToString().Trim();
                                        }
                                        else
                                        {
                                            objSaveAs.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                        objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                            }
                            else
                            {
                                lstrFileName = txtFileName.Text.Trim();;
                                if (lstrFileName.Trim().Contains("'"))
                                    lstrFileName = lstrFileName.Replace("'", "''");
                                ldrExists = ldt.Select("filename='" + lstrFileName.Trim() + "'");
                                // For a local document whose name is already listed, the current
                                // folder is used whatever row is selected, and no confirmation is
                                // asked.
                                if (ldrExists.Length>0)
                                {
                                    objSaveAs.mstrFolderID = mstrLastFolderID;
                                    
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                                else
                                {
                                    if (lintrowindex != -1)
                                    {
                                        if (ldt.Rows[lintrowindex]["Type"].ToString().Trim().ToUpper() == "FOLDER")
                                        {
                                            objSaveAs.mstrFolderID = ldt.Rows[lintrowindex]["id"].ToString().Trim();
                                        }
                                        else
                                        {
                                            objSaveAs.mstrFolderID = mstrLastFolderID;
                                        }
                                    }
                                    else
                                        objSaveAs.mstrFolderID = OpenFileHelper.mstrFolderID;
                                    objSaveAs.mstrFileName = txtFileName.Text.Trim();
                                    objSaveAs.mobjSite = mobjSite;
                                }
                            }
                            // The window is closed first; mblnIsClosed set to true is what tells
                            // the SaveAs object that the fields above describe a save to perform.
                            CloseParentWindow();
                            objSaveAs.mblnIsClosed = true;
                        }
                    }
                    else
                    {
                        ConnectorHelper.ShowMessage("Please enter file name", "Save As","OK","Exclamation",GetParentWindow());
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the dialog stays as it was.
                Helper.WriteToLogFile("UC_SaveAs.btnSave_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Walks the logical tree upward from this control's parent's parent until it reaches a
        /// Window and closes it. Returns true whenever no exception occurs, even if no Window was
        /// found; false only when closing throws.
        /// </summary>
        public bool CloseParentWindow()
        {
            bool lblnRtn = false;
            try
            {
                DependencyObject parent = this.Parent;
                parent = LogicalTreeHelper.GetParent(parent);
                while ((parent != null) && !(parent is Window))
                {
                    parent = LogicalTreeHelper.GetParent(parent);
                }
                Window win = parent as Window;
                if (win != null)
                {
                    win.Close();
                }
                lblnRtn = true;
                return lblnRtn;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.CloseParentWindow() -" + ex.Message, LoggingLevel.Error);
                return lblnRtn;
            }
        }
        /// <summary>
        /// Looks exactly two logical levels up and returns that element as a Window, or null if it
        /// is something else. The result is used as the owner of message boxes.
        /// </summary>
        public Window GetParentWindow()
        {
            DependencyObject parent = this.Parent;
            parent = LogicalTreeHelper.GetParent(parent);
    
            return parent as Window;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the flag before closing tells the SaveAs object that the dialog was
                // cancelled.
                objSaveAs.mblnIsClosed = false;
              
                CloseParentWindow();
                
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.btnCancel_Click" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Platform call into the WinINet connectivity check.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);

        /// <summary>
        /// Runs on the UI thread when a site is picked. The selected item's content is an
        /// AddNewContentItem whose label holds the site URL; that URL is resolved to full site
        /// details, the user is signed in, and the folder load is handed to a worker thread so the
        /// dialog stays responsive. The wait cursor set here is reset in SaveAsDialogUI's finally
        /// block.
        /// </summary>
        private void cmbSiteName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string lstrSiteURL = string.Empty;
            string lstrCookie = string.Empty;
            try
            {
                // Gives mobjSite a value for the span before GetSiteURLdetails replaces it below.
                if (mobjSite == null)
                {
                    mobjSite = new Site();
                }
                Cursor = Cursors.Wait;
                
                //Creating Object for FenroDorSites Class
                FenroDorSites lobjFenroDorSites = new FenroDorSites();
                AddNewContentItem lobjContents = new AddNewContentItem(); 
                ComboBoxItem cboItem = (ComboBoxItem)cmbSiteName.SelectedValue;
                mdtListViewItems = new DataTable();
                
                
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                imgBreadCrumbArrow.objOpenFileHelper = mobjOpenFileHelper;


                lobjContents=(AddNewContentItem)cboItem.Content;
                lstrSiteURL = System.Convert.ToString(lobjContents.lblContentSiteName.Text);
                // The resolved site becomes the shared site used by the helper, the side panel and
                // the save result.
                mobjSite = lobjFenroDorSites.GetSiteURLdetails(lstrSiteURL);

                // The first combo entry skips sign-in; every later entry posts its stored
                // credentials to the site's api/login.json endpoint.
                if (cmbSiteName.SelectedIndex > 0)
                {
                    Connector lobjConnector = new Connector(mobjSite.URL.Trim());
                    lobjConnector.Authenticate(mobjSite.URL.Trim() + "/api/login.json", mobjSite.UserID,mobjSite.Password, out lstrCookie);
                    // The session cookie is stored for the site only when sign-in returned one; an
                    // empty cookie leaves the site's cookies untouched.
                    if (lstrCookie != string.Empty)
                    {
                        lobjFenroDorSites.AddCookies(mobjSite, lstrCookie);
                    }
                }
                FetchSaveAsDialogDataDelegate objFetchSaveAsDialogDataDelegate = new FetchSaveAsDialogDataDelegate(FetchSaveAsDialogData);
                // Asynchronous delegate invocation runs FetchSaveAsDialogData on a thread-pool
                // thread with no completion callback, so its errors are handled only by its own
                // catch.
                objFetchSaveAsDialogDataDelegate.BeginInvoke(lstrSiteURL, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cmbSiteName_SelectionChanged" + ex.Message, LoggingLevel.Error);
            }      
        }

        /// <summary>
        /// Worker-thread part of a site change. It points the side panel and file helper at the
        /// current site, then picks the starting folder: the document's last folder when its stored
        /// site name equals the selected one (trimmed, case-insensitive), otherwise the site root.
        /// No UI element is touched here; the result is only stored in mdtListViewItems and
        /// SaveAsDialogUI is queued on the dispatcher.
        /// </summary>
        private void FetchSaveAsDialogData(string pstrSiteName)
        {
            string lstrSiteName = string.Empty;
            string lstrEvent = "COMBOBOX_SELECTIONCHANGED";
            try
            {
                SidePanelControl.objSite = mobjSite;
                mobjOpenFileHelper.objSite = mobjSite;
                mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;
                mobjOpenFileHelper.mobjUCSaveAs = this;

                // A document without stored properties always starts at the root and keeps the
                // previous mstrLastFolderID.
                if (OfficeDoc.mobjProperties == null)
                {
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEvent, false);
                }
                else if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                {
                    this.mstrLastFolderID = OfficeDoc.mobjProperties.LastFolderID;
                    this.mdtListViewItems = this.mobjOpenFileHelper.GetListViewData(OfficeDoc.mobjProperties.LastFolderID, lstrEvent, false);
                      
                }
                else
                {
                    // A different site means the remembered folder is meaningless, so the current
                    // folder is reset to the root.
                    this.mstrLastFolderID = string.Empty;
                    mdtListViewItems = mobjOpenFileHelper.GetListViewData(string.Empty, lstrEvent, false);
                }

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,new SaveAsDialogUIDelegate(SaveAsDialogUI));
         
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cs -  FetchSaveAsDialogData " + ex.Message, LoggingLevel.Error);       
                // The list, breadcrumb and cursor are still reset for the selected site.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SaveAsDialogUIDelegate(SaveAsDialogUI));
            }
        }

        /// <summary>
        /// UI-thread part of a site change. It prepares the listing header, applies the default
        /// sort only when the document's folder is shown, binds the table to the side panel,
        /// removes the old breadcrumb links and then either rebuilds the breadcrumb from the
        /// document's stored path or clears it and hides the overflow arrow. The outer finally
        /// restores the arrow cursor even when the inner catch has logged an error.
        /// </summary>
        private void SaveAsDialogUI()
        {
            string lstrSiteName = string.Empty;
            try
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
                    // Both the side panel's table field and the list's DataContext are set,
                    // because Save reads the DataContext while Open reads the field.
                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;
                    // The first child of the breadcrumb panel stays in place; only the links after
                    // it are removed before a new path is drawn.
                    Panel_Breadcrumb.Children.RemoveRange(1, 100);
                    SidePanelControl.SetColumnWidth();
                    if (OfficeDoc.mobjProperties == null)
                    {
                        mstrBreadCrumbFolder = string.Empty;
                        if (imgBreadCrumbArrow.Visibility == System.Windows.Visibility.Visible)
                        {
                            imgBreadCrumbArrow.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else if (OfficeDoc.mobjProperties.objSite.Name.Trim().ToUpper() == mobjSite.Name.Trim().ToUpper())
                    {
                        if (OfficeDoc.mobjProperties.LastFolderID != string.Empty)
                        {
                            // The stored path is already encoded, so the BREADCRUMB event takes it
                            // as the whole breadcrumb string instead of appending to it.
                            CreateBreadCrumb(OfficeDoc.mobjProperties.LastFolderPath, "", "BREADCRUMB");
                        }
                    }
                    else
                    {
                        mstrBreadCrumbFolder = string.Empty;
                        if (imgBreadCrumbArrow.Visibility == System.Windows.Visibility.Visible)
                        {
                            imgBreadCrumbArrow.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_SaveAs.cs -  SaveAsDialogUI " + ex.Message, LoggingLevel.Error);
                }

            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Re-sorts a new listing the same way the user last sorted the side panel. Headers are
        /// matched by substring, so the Modified test must exclude "MODIFIED BY", which also
        /// contains "MODIFIED". Name and Modified By sort on their columns' binding paths, Modified
        /// on updated_at and File Size on size, all in the remembered direction.
        /// </summary>
        public DataTable SetDefaultSorting(DataTable pdtListViewItem)
        {
            DataTable ldtDataListView = null;
            Binding lobjBinding = null;
            if (SidePanelControl.mgvlastColumnSorted != null)
            {

                if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("NAME"))
                {
                    lobjBinding = SidePanelControl.gvcName.DisplayMemberBinding as Binding;
                    ldtDataListView = SidePanelControl.GetSortedList(lobjBinding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED")
                    && !SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    ldtDataListView = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    lobjBinding = SidePanelControl.gvcModifiedBy.DisplayMemberBinding as Binding;
                    ldtDataListView = SidePanelControl.GetSortedList(lobjBinding.Path.Path, pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
                else if (SidePanelControl.mgvlastColumnSorted.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    ldtDataListView = SidePanelControl.GetSortedList("size", pdtListViewItem, SidePanelControl.mSortDescAbbrev);
                }
            }
            else
            {
                // With no sort remembered yet, the listing is sorted by modification time
                // descending and that choice is recorded, so later calls take the branch above.
                SidePanelControl.gvcModified.HeaderTemplate = (DataTemplate)SidePanelControl.lstFenroDorSiteDocLib.FindResource("HeaderTemplateDescending");
                ldtDataListView = SidePanelControl.GetSortedList("updated_at", pdtListViewItem, "desc");
                SidePanelControl.mSortDescAbbrev = "desc";
                SidePanelControl.mSortdirection = "Descending";
                SidePanelControl.mgvlastColumnSorted = SidePanelControl.gvcModified;
                SidePanelControl.mstrlastColumnSorted = SidePanelControl.gvcModified.Header.ToString();
            }
            return ldtDataListView;
        }

        /// <summary>
        /// Updates the encoded breadcrumb string for the given event and redraws it. BREADCRUMB
        /// replaces the whole string with pstrFolderName, FOLDERUP drops the deepest entry,
        /// WINDOWRESIZED keeps it, and any other event appends "name&lt;_~_&gt;id&lt;_/_&gt;". It
        /// then estimates which links fit and passes the visible and hidden counts to
        /// BreadCrumb.CreateBreadCrumb, which builds the links in Panel_Breadcrumb.
        /// </summary>
        public void CreateBreadCrumb(string pstrFolderName, string pstrFolderID, string pstrEventName)
        {
            try
            {

                BreadCrumb bc = new BreadCrumb(SidePanelControl);
                //Split Breadcrumb based on eventname
                if (pstrEventName == "BREADCRUMB")
                {
                    mstrBreadCrumbFolder = "";
                    mstrBreadCrumbFolder = pstrFolderName;
                }
                else if (pstrEventName == "FOLDERUP")
                {
                    string[] lstrBreadCrumbValue;
                    // Splitting "A<_~_>1<_/_>B<_~_>2<_/_>" gives "A<_~_>1", "B<_~_>2" and a
                    // trailing empty piece; keeping all but the last two pieces leaves
                    // "A<_~_>1<_/_>".
                    lstrBreadCrumbValue = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");

                    string lstrBreadCrumbFolderPath = string.Empty;

                    for (int lintCounter = 0; lintCounter < lstrBreadCrumbValue.Length - 2; lintCounter++)
                    {
                        lstrBreadCrumbFolderPath = lstrBreadCrumbFolderPath + lstrBreadCrumbValue[lintCounter].ToString() + "<_/_>";

                    }
                    mstrBreadCrumbFolder = lstrBreadCrumbFolderPath;
                }
                else if (pstrEventName == "WINDOWRESIZED")
                {
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder;
                }
                else
                {
                    // Entries are stored as name then id so the breadcrumb builder can show the
                    // name and navigate by the id.
                    string lstrfolderName = pstrFolderName + "<_~_>" + pstrFolderID;
                    mstrBreadCrumbFolder = mstrBreadCrumbFolder + lstrfolderName + "<_/_>";
                }

                string[] lstrSplitBreadCrumbPath = System.Text.RegularExpressions.Regex.Split(mstrBreadCrumbFolder, "<_/_>");

                int lintInactiveBreadCrumbInvisibleLinkCount = 0;
                double ldblParentWidth = GetParentWindowWidth();

                UC_BreadcrumbActiveLink l_lblBreadcrumbactiveLink = null;
                double lactiveLinkWidth = 0;
                int lintActiveBreadCrumbLinkCount = 0;
                // Starts at Length - 2 to skip the empty piece after the final separator, and
                // walks from the deepest folder toward the root so the nearest folders get the
                // space first.
                for (int i = lstrSplitBreadCrumbPath.Length - 2; i >= 0; i--)
                {
                    l_lblBreadcrumbactiveLink = new UC_BreadcrumbActiveLink();

                    string lstrValues = lstrSplitBreadCrumbPath[i].ToString();
                    string[] lstrSplitBreadCrumbfolderPath = System.Text.RegularExpressions.Regex.Split(lstrValues, "<_~_>");
                    l_lblBreadcrumbactiveLink.txtBreadcrumbactiveLink.Text = lstrSplitBreadCrumbfolderPath[0].ToString();
                    // Width is estimated at 7 units per character against the window width minus
                    // 75. With a 400-wide window the limit is 325; names of 20, 20 and 10
                    // characters add up to 140, 280 and 350, so two links are shown and one is
                    // hidden.
                    double lTextLength = System.Convert.ToDouble(lstrSplitBreadCrumbfolderPath[0].Length) * 7;
                    lactiveLinkWidth = lactiveLinkWidth + lTextLength;
                    if (lactiveLinkWidth > ldblParentWidth - 75)
                    {
                        lintInactiveBreadCrumbInvisibleLinkCount = lintInactiveBreadCrumbInvisibleLinkCount + 1;
                    }
                    else
                        lintActiveBreadCrumbLinkCount = lintActiveBreadCrumbLinkCount + 1;
                }
                // The overflow arrow appears only when at least one link did not fit; otherwise it
                // is collapsed.
                if (lintInactiveBreadCrumbInvisibleLinkCount > 0)
                {
                    imgBreadCrumbArrow.Visibility = System.Windows.Visibility.Visible;
                }

                else
                {
                    imgBreadCrumbArrow.Visibility = System.Windows.Visibility.Collapsed;
                }
                bc.CreateBreadCrumb(this, Panel_Breadcrumb, pstrFolderID, mstrBreadCrumbFolder, lintInactiveBreadCrumbInvisibleLinkCount, lintActiveBreadCrumbLinkCount);
                lactiveLinkWidth = 0;
                lintActiveBreadCrumbLinkCount = 0;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.CreateBreadCrumb_" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Uses the same two-level lookup as GetParentWindow and returns the window's Width
        /// property. If that element is not a Window the access throws, and CreateBreadCrumb's
        /// catch logs it and skips the redraw.
        /// </summary>
        public double GetParentWindowWidth()
        {
            DependencyObject parent = this.Parent;
            parent = LogicalTreeHelper.GetParent(parent);

            Window win = parent as Window;
            return win.Width;
        }

        /// <summary>
        /// Wires the file helper, search box and overflow arrow to this control and fills the
        /// default file name. Helper.mintIsOpenDialogCalled is a static counter: only the pass that
        /// brings it to 1 fills the site combo and selects a site, which raises
        /// cmbSiteName_SelectionChanged and starts the first load; a second pass brings it to 2 and
        /// the finally block resets it to 0.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FillSiteComboBox lobjFillSiteComboBox = new FillSiteComboBox();
            try
            {
                Helper.mintIsOpenDialogCalled = Helper.mintIsOpenDialogCalled +1;
                // The helper must exist before the combo selection below, because the selection
                // handler uses it at once.
                mobjOpenFileHelper = new OpenFileHelper(null, null,objSaveAs, null, this, null);
                mobjOpenFileHelper.SidePanelControl=this.lstMangoSiteDocLib;
                mobjOpenFileHelper.objOfficeApplication = objOfficeApplication;
                txtSearch.objOfficeApplication = objOfficeApplication;
                imgBreadCrumbArrow.objUCSaveAs = this;
                txtSearch.objUCSaveAs = this;
                if (Helper.mintIsOpenDialogCalled == 1)
                {
                    lobjFillSiteComboBox.FillCombo(cmbSiteName);
                    if (OfficeDoc.mobjProperties != null)
                    {
                        mobjSite = OfficeDoc.mobjProperties.objSite;
                        // The stored site's Rank is treated as a 1-based position in the combo, so
                        // rank 3 selects index 2.
                        cmbSiteName.SelectedIndex = OfficeDoc.mobjProperties.objSite.Rank-1;
                    }
                    else
                    {
                        cmbSiteName.SelectedIndex = 0;
                    }
                }      
                // The default name is the open document's name; a name without a dot gets the
                // host's extension, e.g. "Book1" in Excel becomes "Book1.xlsx".
                txtFileName.Text = objOfficeApplication.Application.CurrentDocument.CurrentDocumentName.Trim();
                txtFileName.Text = Helper.RemoveApostrophe(txtFileName.Text);
                if (!txtFileName.Text.Trim().Contains("."))
                {
                    txtFileName.Text = txtFileName.Text + GetExtension();
                }
                // Subscribes to the static background manager; UserControl_Unloaded removes the
                // same handler so a closed dialog is not updated.
                Connector.mobjBackgroundManager.RefreshEvent += new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  UserControl_Loaded " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                if (Helper.mintIsOpenDialogCalled == 2)
                {
                    Helper.mintIsOpenDialogCalled = 0;
                }
            }
        }

        /// <summary>
        /// Receives background refresh results, possibly from another thread, and applies them on
        /// the dispatcher. A result is used only when its folder id equals the folder being shown.
        /// The id of the selected row is captured before rebinding and the row with that id is
        /// selected again afterwards, so the user's selection survives the refresh.
        /// </summary>
        void mobjBackgroundManager_RefreshEvent(object sender, string pstrFolderID, DataTable pdtList)
        {
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(delegate()
            {
                string lstrFolderID = string.Empty;
                int lintSelectedID = 0;
                DataTable ldtDataListView = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                lintSelectedID = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (lintSelectedID != -1)
                {
                    lstrFolderID = ldtDataListView.Rows[lintSelectedID]["id"].ToString();
                }
                if (mstrLastFolderID != null && mstrLastFolderID.Trim() == pstrFolderID.Trim())
                {
                    // At the site root only rows whose id is CLOUD, PROJECT or GROUP
                    // (case-insensitive) are copied into an empty clone with the same columns.
                    if (pstrFolderID.Trim() == string.Empty)
                    {
                        mdtListViewItems = new DataTable();
                        mdtListViewItems = pdtList.Clone();
                        for (int lintCounter = 0; lintCounter < pdtList.Rows.Count; lintCounter++)
                        {
                            if (pdtList.Rows[lintCounter]["id"].ToString().Trim().ToUpper() == "CLOUD" ||
                            pdtList.Rows[lintCounter]["id"].ToString().Trim().ToUpper() == "PROJECT" ||
                            pdtList.Rows[lintCounter]["id"].ToString().Trim().ToUpper() == "GROUP")
                            {
                                DataRow dr = pdtList.Rows[lintCounter];
                                DataRow drNew = mdtListViewItems.NewRow();
                                drNew.ItemArray = dr.ItemArray;
                                mdtListViewItems.Rows.Add(drNew);
                            }
                        }
                    }
                    else
                    {
                        mdtListViewItems = pdtList;
                        // Inside a folder the whole result is shown, sorted by the file helper's
                        // default sorting.
                        mdtListViewItems = mobjOpenFileHelper.SetDefaultSorting(mdtListViewItems);
                    }
                    SidePanelControl.mdtFenroDorDocLib = mdtListViewItems;
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = mdtListViewItems;

                    
                    
                    ldtDataListView = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                    // The loop is bounded by the list's item count, which follows the table just
                    // bound; the first row with a matching id (case-insensitive) is selected and
                    // the method returns.
                    for (int lintcounter = 0; lintcounter < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; lintcounter++)
                    {
                        if (lstrFolderID.ToUpper() == ldtDataListView.Rows[lintcounter]["id"].ToString().ToUpper())
                        {
                            SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = lintcounter;
                            SidePanelControl.SetColumnWidth();
                            return;
                        }
                    }
                }
                return;
            }));
        }
        /// <summary>
        /// Maps the host application type to its default extension: PowerPoint .pptx, Excel .xlsx,
        /// Word .docx; any other type gives an empty string.
        /// </summary>
        public string GetExtension()
        {
            string lstrFileExtension = string.Empty;
            if (objOfficeApplication.mobjApplicationType == ApplicationType.PowerPoint)
            {
                lstrFileExtension = ".pptx";
            }
            else if (objOfficeApplication.mobjApplicationType == ApplicationType.Excel)
            {
                lstrFileExtension = ".xlsx";
            }
            else if (objOfficeApplication.mobjApplicationType == ApplicationType.Word)
            {
                lstrFileExtension = ".docx";
            }
            return lstrFileExtension;
        }
        /// <summary>
        /// Reloads the current folder synchronously on the calling thread, passing true as the
        /// helper's third argument where the site-change path passes false. The default sort is
        /// applied only inside a folder. Afterwards the row whose id matched the previous selection
        /// is selected again.
        /// </summary>
        public void SetListViewData()
        {
            try
            {
                string lstrFolderID = string.Empty;
                int lintSelectedID = 0;
                DataTable ldtDataListView = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                lintSelectedID = SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex;
                if (lintSelectedID != -1)
                {
                    lstrFolderID = ldtDataListView.Rows[lintSelectedID]["id"].ToString();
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
          
           
                ldtDataListView = SidePanelControl.lstFenroDorSiteDocLib.DataContext as DataTable;
                for (int lintcounter = 0; lintcounter < SidePanelControl.lstFenroDorSiteDocLib.Items.Count; lintcounter++)
                {
                    if (lstrFolderID.ToUpper() == ldtDataListView.Rows[lintcounter]["id"].ToString().ToUpper())
                    {
                        SidePanelControl.lstFenroDorSiteDocLib.SelectedIndex = lintcounter;
                        SidePanelControl.SetColumnWidth();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_SaveAs.cs -  SetListViewData " + ex.Message, LoggingLevel.Error);               
            }
        }

        /// <summary>
        /// Refresh button: reloads the current folder and, in the finally block, resets column
        /// widths and the cursor even when loading fails.
        /// </summary>
        private void imgRefresh_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                SetListViewData();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  imgRefresh_MouseLeftButtonUp() " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Returns false, after showing a message, when the trimmed name contains any character in
        /// the pattern or when the part before its first dot is a reserved device name: "con.docx"
        /// is rejected as "CON", while "con1.docx" passes. Empty or blank input returns true, so
        /// callers must check for emptiness themselves.
        /// </summary>
        public bool ValidateString(string pstrStringValue)
        {
            String lstrFileNameWithoutExtension = pstrStringValue;
            System.Text.RegularExpressions.Regex regexItem = new System.Text.RegularExpressions.Regex("[\\\\/:*?<>|#\"{}%~&]");
            if (pstrStringValue.Trim() != string.Empty)
            {
                if (pstrStringValue.Trim().Contains("."))
                {
                    lstrFileNameWithoutExtension = pstrStringValue.Trim().Split('.')[0];
                }
                if (regexItem.IsMatch(pstrStringValue.Trim()))
                {
                    ConnectorHelper.ShowMessage("The file name is invalid or empty. A file name cannot contain any of the following characters: \\ / : * ? < > | # \" { } % ~ &", "Save As", "OK", "Exclamation", GetParentWindow());
                    return false;
                }
                if (lstrFileNameWithoutExtension.Trim().ToUpper() == "CON" || lstrFileNameWithoutExtension.Trim().ToUpper() == "PRN" || lstrFileNameWithoutExtension.Trim().ToUpper() == "AUX" || lstrFileNameWithoutExtension.Trim().ToUpper() == "NUL" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM1" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM2" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM3" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM4" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM5" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM6" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM7" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM8" || lstrFileNameWithoutExtension.Trim().ToUpper() == "COM9" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT1" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT2" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT3" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT4" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT5" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT6" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT7" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT8" || lstrFileNameWithoutExtension.Trim().ToUpper() == "LPT9")
                {
                    ConnectorHelper.ShowMessage("Cannot use reserved device names for the name of a file", "Save As", "OK", "Exclamation", GetParentWindow());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles a pick in the breadcrumb overflow popup. Each item's DataContext is
        /// "name&lt;_~~_&gt;id"; the folder with that id is loaded, sorted and bound, the
        /// breadcrumb is redrawn with the BREADCRUMB event and the popup is closed.
        /// </summary>
        private void lbBreadcrumbList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                ListBox l_lstBox = (ListBox)sender;
                if (l_lstBox.SelectedItem != null)
                {
                    ListBoxItem l_lstBoxItem = (ListBoxItem)l_lstBox.SelectedItem;
                    string lstrDataContext = (string)l_lstBoxItem.DataContext;
                    string[] lstrBreadCrumbValues = System.Text.RegularExpressions.Regex.Split(lstrDataContext, "<_~~_>");
                    DataTable l_dt = new DataTable();
                    l_dt = mobjOpenFileHelper.GetListViewData(lstrBreadCrumbValues[1].ToString(), "", false);
                    // The helper's side panel is reassigned before sorting, because its
                    // SetDefaultSorting works through that panel.
                    mobjOpenFileHelper.SidePanelControl = this.lstMangoSiteDocLib;
                    l_dt = mobjOpenFileHelper.SetDefaultSorting(l_dt);
                    SidePanelControl.lstFenroDorSiteDocLib.DataContext = l_dt;
                    SidePanelControl.mdtFenroDorDocLib = l_dt;
                    CreateBreadCrumb(lstrBreadCrumbValues[0].ToString(), lstrBreadCrumbValues[1].ToString(), "BREADCRUMB");
                    breadcrumbPopup.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveAs.cs -  lbBreadcrumbList_SelectionChanged() " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                SidePanelControl.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }

        }
        #endregion 

        /// <summary>
        /// Parameterless delegate used to wrap the anonymous method passed to
        /// Dispatcher.BeginInvoke in the refresh handler.
        /// </summary>
        public delegate void UpdaterDelegate();
        /// <summary>
        /// Sizes the file list's columns as fixed shares of the control width minus 10: 5%, 40%,
        /// 10%, 18% and 13%. With an ActualWidth of 810 the base is 800, giving 40, 320, 80, 144
        /// and 104. The name column is resized only while the SaveAs window is wider than its
        /// minimum or once after the search box closes.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            lstMangoSiteDocLib.lstFileview.Columns[0].Width = (this.ActualWidth - 10) * 5 / 100;
            if (objSaveAs != null)
            {
                if (objSaveAs.Width > objSaveAs.MinWidth)
                {
                    lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
                }
            }
            if (mblnIsSearchCloseClicked == true)
            {
                mblnIsSearchCloseClicked = false;
                lstMangoSiteDocLib.lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
            }
            // A column with width 0 counts as hidden and is left at 0.
            if (lstMangoSiteDocLib.lstFileview.Columns[2].Width != 0)
                lstMangoSiteDocLib.lstFileview.Columns[2].Width = (this.ActualWidth - 10) * 10 / 100;
            if (lstMangoSiteDocLib.lstFileview.Columns[3].Width != 0)
                lstMangoSiteDocLib.lstFileview.Columns[3].Width = (this.ActualWidth - 10) * 18 / 100;
            if (lstMangoSiteDocLib.lstFileview.Columns[4].Width != 0)
               lstMangoSiteDocLib.lstFileview.Columns[4].Width = (this.ActualWidth - 10) * 13 / 100;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate instance works because C# delegate equality compares target
            // and method, so this detaches the handler added in UserControl_Loaded.
            Connector.mobjBackgroundManager.RefreshEvent -= new BackgroundManager.NotifyRefreshEvent(mobjBackgroundManager_RefreshEvent);
            // Resets the shared counter so the next dialog's Loaded pass fills the site combo
            // again.
            Helper.mintIsOpenDialogCalled = 0;
        }
        private void lblHelp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the help page through the shell's default handler for the address.
            System.Diagnostics.Process.Start(" http://www.vendor-help.example/support/office-connect/#oc0006");
        }

        /// <summary>
        /// Signature used for the asynchronous BeginInvoke of FetchSaveAsDialogData.
        /// </summary>
        private delegate void FetchSaveAsDialogDataDelegate(string pstrSiteName);
        /// <summary>
        /// Signature used to queue SaveAsDialogUI on the dispatcher from the worker thread.
        /// </summary>
        private delegate void SaveAsDialogUIDelegate();

        private void cmbSiteName_MouseLeave(object sender, MouseEventArgs e)
        {
             var bc = new System.Windows.Media.BrushConverter();
        // The combo box background goes transparent when the pointer leaves it.
        cmbSiteName.Background=System.Windows.Media.Brushes.Transparent;
        }

        private void cmbSiteName_LostFocus(object sender, RoutedEventArgs e)
        {
            var bc = new System.Windows.Media.BrushConverter();
        // Losing focus also makes the combo box background transparent.
        cmbSiteName.Background=System.Windows.Media.Brushes.Transparent;
        }

        private void cmbSiteName_GotFocus(object sender, RoutedEventArgs e)
        {
            var bc = new System.Windows.Media.BrushConverter();
            // Gaining focus paints the combo box with a fixed highlight colour parsed from a hex
            // string.
            cmbSiteName.Background=(System.Windows.Media.Brush)bc.ConvertFrom("#FF9A9EA3");
        }
    }
}
