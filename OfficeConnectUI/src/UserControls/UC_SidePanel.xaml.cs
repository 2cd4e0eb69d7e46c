/*
 * Shows a document library list and breadcrumb inside an open, save-publish or save-as dialog; the
 * owner references that are set decide which dialog it serves. Double-click or Enter on a row goes
 * through CreateListView to OpenFileHelper.OpenFile. A breadcrumb link loads that folder's rows,
 * applies default sorting and asks the owner control to rebuild its breadcrumb. A column header
 * click toggles one shared sort direction and re-sorts the table as folder-up row first, then
 * folders, then files. The list's DataContext and mdtFenroDorDocLib must hold rows in the same
 * order, because selected indexes from the list are looked up in them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WelleRen;
using Microsoft.Office.Interop.Word;
using System.Data;
using Utility;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_SidePanel.xaml
    /// </summary>
    public partial class UC_SidePanel : UserControl
    {

        #region Properties

        //global table for progress bar binding
        public DataTable mdtFenroDorDocLib = null;

        //for open file helper
        OpenFileHelper mobjOpenFileHelper = null;
        private Microsoft.Office.Interop.Word.Application mobjWordApplication;

        // variables for sorting
        string mstrFilePath = string.Empty;
        string mstrFileName = string.Empty;
        string mstrFileURL = string.Empty;
        /// <summary>
        /// Current sort direction, flipped by GetSortDirection on every header click; it starts as
        /// "Ascending", so the first click sorts descending.
        /// </summary>
        public string mSortdirection = "Ascending";
        /// <summary>
        /// DataView sort suffix ("asc" or "desc") that matches mSortdirection; it stays empty until
        /// the first header click.
        /// </summary>
        public string mSortDescAbbrev = string.Empty;

        //variables for sorting
        public GridViewColumn mgvlastColumnSorted = null;
        /// <summary>
        /// Header text of the column whose header template currently shows the sort arrow.
        /// </summary>
        public string mstrlastColumnSorted = string.Empty;

        #region "defining global object of windows"

        /// <summary>
        /// In CreateListView and the mouse-up handler, a non-null save-as or save-publish control
        /// switches on save-mode behaviour; the breadcrumb handler rebuilds the first non-null
        /// owner in the order open, save-publish, save-as.
        /// </summary>
        private UC_OpenFile mobjUCOpenFile = null;
        private UC_SavePublish mobjUCSavePublish = null;
        private UC_SaveAs mobjUCSaveAs = null;
        private MSOffice.OfficeApplication mOfficeApplication = null;
        private OpenFile mobjOpenFile = null;
        private SavePublishFile mobjSavePublishFile = null;
        private SaveAs mobjSaveAs = null;
        private Site mobjSite = null;

        public UC_OpenFile objUCOpenFileControl
        {
            set { mobjUCOpenFile = value; }
            get { return mobjUCOpenFile; }
        }
        public UC_SavePublish objUCSavePublish
        {
            set { mobjUCSavePublish = value; }
            get { return mobjUCSavePublish; }
        }
        public UC_SaveAs objUCSaveAs
        {
            set { mobjUCSaveAs = value; }
            get { return mobjUCSaveAs; }
        }

        public MSOffice.OfficeApplication objOfficeApplication
        {
            set { mOfficeApplication = value; }
            get { return mOfficeApplication; }
        }


        public OpenFile objOpenFile
        {
            set { mobjOpenFile = value; }
            get { return mobjOpenFile; }
        }
         public SavePublishFile  objSavePublishFile
        {
            set { mobjSavePublishFile = value; }
            get { return mobjSavePublishFile; }
        }
         public SaveAs objSaveAs
         {
             set { mobjSaveAs = value; }
             get { return mobjSaveAs; }
         }

         public Site objSite
         {
             set { mobjSite = value; }
             get { return mobjSite; }
         }
        #endregion

        //get listview control of sitedoc and libraries
         public System.Windows.Controls.ListView ListViewControl
         {
             get { return this.lstFenroDorSiteDocLib; }
         }
        #endregion

        #region Methods

        public UC_SidePanel()
        {
            InitializeComponent();
        }


        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
         
        }

        public string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        #region Double Click
        private void lstFenroDorSiteDocLib_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                try
                {
                    // A double-click that lands inside a column header is swallowed, so header
                    // clicks never open the selected row.
                    if (UC_SidePanel.TryFindParent<GridViewColumnHeader>(e.OriginalSource as DependencyObject) != null)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        this.CreateListView();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_SidePanel.lstFenroDorSiteDocLib_MouseDoubleClick" + ex.Message, LoggingLevel.ERROR);
                }
            }



        }

        #endregion

        #region BreadcrumbTextBlock_MouseLeftButtonDown

        /// <summary>
        /// The sender must be a UC_BreadcrumbActiveLink whose DataContext text splits on
        /// "&lt;_~~_&gt;" into at least two parts; with fewer parts the index error is caught and
        /// logged, and the finally block still runs.
        /// </summary>
        public void BreadcrumbTextBlock_MouseLeftButtonDown(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Check the Source of the event  
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                UC_BreadcrumbActiveLink breadcrumb = (UC_BreadcrumbActiveLink)sender;


                // Part 1 is stored as the last folder ID and used to load rows; part 0 is only
                // passed on to CreateBreadCrumb.
                string[] datatemp = System.Text.RegularExpressions.Regex.Split(System.Convert.ToString(breadcrumb.DataContext), "<_~~_>");


                // for setting mslastfolderid

                if (this.mobjUCSaveAs != null)
                {
                    mobjUCSaveAs.mstrLastFolderID = datatemp[1].ToString();
                }
                if (this.mobjUCSavePublish != null)
                {
                    mobjUCSavePublish.mstrLastFolderID = datatemp[1].ToString();
                }
                if (this.mobjUCOpenFile != null)
                {
                    mobjUCOpenFile.mstrLastFolderID = datatemp[1].ToString();
                }

                // move to allocated path

                mobjOpenFileHelper = new OpenFileHelper(this.mobjOpenFile, this.mobjSavePublishFile, this.mobjSaveAs, this.mobjUCOpenFile, this.mobjUCSaveAs, this.mobjUCSavePublish);
                // Unlike CreateListView, this helper also gets SidePanelControl set before it
                // loads data.
                mobjOpenFileHelper.SidePanelControl = this;
                mobjOpenFileHelper.objSite = this.mobjSite;
                mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;

                // Replaces the shared table first and then binds it, so later index lookups in
                // CreateListView see the same rows as the list.
                mdtFenroDorDocLib = mobjOpenFileHelper.GetListViewData(datatemp[1].ToString(), "", false);

                mdtFenroDorDocLib = mobjOpenFileHelper.SetDefaultSorting(mdtFenroDorDocLib);
                lstFenroDorSiteDocLib.DataContext = mdtFenroDorDocLib;

                if (this.objUCOpenFileControl != null)
                {
                    // To create breadcrumb control in sidepanel
                    this.objUCOpenFileControl.CreateBreadCrumb(datatemp[0].ToString(), datatemp[1].ToString(), "BREADCRUMB");

                }
                else if (this.objUCSavePublish != null)
                {
                    // To create breadcrumb control in sidepanel
                    this.objUCSavePublish.CreateBreadCrumb(datatemp[0].ToString(), datatemp[1].ToString(), "BREADCRUMB");

                }
                else if (this.objUCSaveAs != null)
                {
                    // To create breadcrumb control in sidepanel
                    this.objUCSaveAs.CreateBreadCrumb(datatemp[0].ToString(), datatemp[1].ToString(), "BREADCRUMB");

                }


            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("UC_SidePanel.BreadcrumbTextBlock_MouseLeftButtonDown() " + exp.Message, LoggingLevel.ERROR);

            }
            finally
            {
                // Runs on success and on failure, so column widths and the cursor are always
                // restored.
                this.SetColumnWidth();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        #endregion

        #region TryFindParent

        // Helper to search up the VisualTree
        public static T TryFindParent<T>(DependencyObject current) where T : class
        {
            // The search starts at the parent, so current itself is never tested against T.
            DependencyObject parent = VisualTreeHelper.GetParent(current);

            // Reaching the root of the visual tree without a match returns null.
            if (parent == null)
                return null;

            // Check if the parent matches the type we're looking for
            if (parent is T)
                return parent as T;
            else
                // recurse
                return TryFindParent<T>(parent);
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Toggles rather than reads: it flips mSortdirection and mSortDescAbbrev, then returns the
        /// new value. Ascending becomes "Descending"/"desc", anything else becomes
        /// "Ascending"/"asc".
        /// </summary>
        public string GetSortDirection()
        {
            if (mSortdirection.Trim().ToUpper() == "ASCENDING")
            {
                this.mSortdirection = "Descending";
                this.mSortDescAbbrev = "desc";
                return mSortdirection;
            }
            else
            {
                this.mSortdirection = "Ascending";
                this.mSortDescAbbrev = "asc";
                return mSortdirection;
            }

        }

        // Header Click - open listview in descending order
        public void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Binding oBinding = new Binding();
                GridViewColumn clickedColumn = ((GridViewColumnHeader)e.OriginalSource).Column;
                lstFenroDorSiteDocLib.UnselectAll();

                DataTable dtMenuItems = lstFenroDorSiteDocLib.DataContext as DataTable;
                

                if (this.mgvlastColumnSorted != null)
                {
                    this.mgvlastColumnSorted.HeaderTemplate = null;
                }


                // The call to GetSortDirection flips the state before the template lookup; for
                // example "Ascending" becomes "Descending", so the resource
                // "HeaderTemplateDescending" is used. Direction is shared, so clicking a different
                // column still continues the toggle.
                clickedColumn.HeaderTemplate = (DataTemplate)lstFenroDorSiteDocLib.FindResource("HeaderTemplate" + GetSortDirection());
                this.mgvlastColumnSorted = clickedColumn;
                this.mstrlastColumnSorted = clickedColumn.Header.ToString();                

                // "MODIFIED BY" must be tested before the plain "MODIFIED" branch, because it also
                // contains "MODIFIED" and would otherwise sort by updated_at.
                if (clickedColumn.Header.ToString().Trim().ToUpper().Contains("NAME") || clickedColumn.Header.ToString().Trim().ToUpper().Contains("MODIFIED BY"))
                {
                    oBinding = clickedColumn.DisplayMemberBinding as Binding;
                    if (oBinding != null)
                    {
                        lstFenroDorSiteDocLib.DataContext = GetSortedList(oBinding.Path.Path, dtMenuItems, mSortDescAbbrev);
                    }        
                }              
                else if (clickedColumn.Header.ToString().Trim().ToUpper().Contains("MODIFIED"))
                {
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("updated_at", dtMenuItems, mSortDescAbbrev);
                }
                else if (clickedColumn.Header.ToString().Trim().ToUpper().Contains("FILE SIZE"))
                {
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("size", dtMenuItems, mSortDescAbbrev);
                }              
                else if (clickedColumn.Header.ToString().ToUpper().Contains(" ")) 
                {
                    lstFenroDorSiteDocLib.DataContext = GetSortedList("Type", dtMenuItems, mSortDescAbbrev);
                }
                // Kept in the shown order, as selected indexes are read against this table.
                mdtFenroDorDocLib = lstFenroDorSiteDocLib.DataContext as DataTable;

                lstFenroDorSiteDocLib.UnselectAll();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("SidePanel.OnColumnHeaderClick_" + exp.Message.ToString(), LoggingLevel.ERROR);

            }
        }



        /// <summary>
        /// Returns null for a null or empty input or an empty sorted result, and returns the input
        /// itself when pstrSortColumn is not one of its columns. Otherwise it returns a new table
        /// that keeps the sorted order within each group: the FolderUp row first, then Folder rows,
        /// then File rows. Rows whose Type is none of these are not copied. Example: "size" with
        /// "desc" sorts by size, then regroups with folders ahead of files.
        /// </summary>
        public DataTable GetSortedList(string pstrSortColumn, DataTable pdtList2Sort, string pstrSortDirection)
        {
            DataTable oSortList = null, dtgrdSort = null;

            try
            {
                if (pdtList2Sort != null && pdtList2Sort.Rows.Count > 0)
                {
                    if (pdtList2Sort.Columns.Contains(pstrSortColumn)) // exception if the binding column is not in the datatable
                    {
                        // This sets the sort on the input table's own DefaultView, so the sort
                        // expression stays on that view after this call.
                        pdtList2Sort.DefaultView.Sort = pstrSortColumn + " " + pstrSortDirection;
                        dtgrdSort = pdtList2Sort.DefaultView.ToTable();

                        if (dtgrdSort != null && dtgrdSort.Rows.Count > 0)
                        {
                            // Clone copies the schema without rows, so ItemArray values copied in
                            // SetFilteredRow line up column by column.
                            oSortList = dtgrdSort.Clone();

                            #region Folder up, folders, then files
                            //From dtgrdsort , remove FolderUp Rows, and insert it in sortlist (insert at pos 0)

                            for (int row = 0; row < dtgrdSort.Rows.Count; row++)
                            {
                                if (dtgrdSort.Rows[row]["Type"].ToString().Trim().ToUpper() == "FOLDERUP") // remove using equality check
                                {
                                    SetFilteredRow(dtgrdSort, row, oSortList, 0, "FolderUp");
                                }
                            }


                            for (int pos = 0; pos < dtgrdSort.Rows.Count; pos++)
                            {
                                if (dtgrdSort.Rows[pos]["Type"].ToString().Trim().ToUpper() == "FOLDER") // remove using equality check
                                {
                                    // Type 1 copies without removing, so folder and file rows stay
                                    // in dtgrdSort; only the target table is built up.
                                    SetFilteredRow(dtgrdSort, pos, oSortList, 1, "Folder");

                                }
                            }

                            for (int pos = 0; pos < dtgrdSort.Rows.Count; pos++)
                            {
                                if (dtgrdSort.Rows[pos]["Type"].ToString().Trim().ToUpper() == "FILE") // remove using equality check
                                {
                                    SetFilteredRow(dtgrdSort, pos, oSortList, 1, "File");
                                }
                            }
                            #endregion
                        }








                    }
                    else
                        oSortList = pdtList2Sort;
                }
            }
            catch (Exception exp)
            {
              Helper.WriteToLogFile("SidePanel.GetSortedList() _" + exp.Message.ToString(), LoggingLevel.ERROR);
            }

            return oSortList;
        }


        /// <summary>
        /// Copies the row's values into a new row of the target table. With pintType 0 the source
        /// row is also removed from its table. A "FolderUp" file type inserts at position 0; any
        /// other type appends.
        /// </summary>
        public void SetFilteredRow(DataTable pdtFilteredDatatable, int pintFilteredDatatableIndex, DataTable pdtSortedDataTable, int pintType, string pstrFileType)
        {
            // Get the first datarow
            DataRow oDataRow = pdtFilteredDatatable.Rows[pintFilteredDatatableIndex];

            // insert into the sortlist table

            DataRow oDataRow_PosRef = pdtSortedDataTable.NewRow();


            //copy the values from the base datarow
            oDataRow_PosRef.ItemArray = oDataRow.ItemArray;


            // remove the row from source data table
            if (pintType == 0)
            {
                pdtFilteredDatatable.Rows.Remove(oDataRow);
            }

            // insert at specified row
            if (pstrFileType.Trim().ToUpper() == "FOLDERUP")
            {
                pdtSortedDataTable.Rows.InsertAt(oDataRow_PosRef, 0);
            }
            else
            {
                // A position past the end of the collection makes InsertAt append, so Count + 1
                // adds the row at the end.
                pdtSortedDataTable.Rows.InsertAt(oDataRow_PosRef, pdtSortedDataTable.Rows.Count + 1);
            }
          
        }


        #endregion

        #region lstFenroDorSiteDocLib_MouseLeftButtonUp

        private void lstFenroDorSiteDocLib_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataTable dt = null;
            int selectedrow = this.lstFenroDorSiteDocLib.SelectedIndex;

            dt = lstFenroDorSiteDocLib.DataContext as DataTable;
            // Only the save dialogs copy a clicked row's file name; in open mode a click does
            // nothing here.
            if (objUCSaveAs != null || objUCSavePublish != null)
            {
                // Folder and folder-up rows are skipped, so only a file row's name fills the text
                // box.
                if (selectedrow != -1 && dt != null && dt.Rows.Count > 0 && dt.Rows[selectedrow]["Type"].ToString().Trim().ToUpper() != "FOLDER" && dt.Rows[selectedrow]["Type"].ToString().Trim().ToUpper() != "FOLDERUP")
                {
                    // If both save controls are set, save-publish takes the name and the early
                    // return leaves save-as unchanged.
                    if (objUCSavePublish != null)
                    {
                        objUCSavePublish.txtFileName.Text = dt.Rows[selectedrow]["filename"].ToString().Trim();
                        return;
                    }

                    if (objUCSaveAs != null)
                    {
                        objUCSaveAs.txtFileName.Text = dt.Rows[selectedrow]["filename"].ToString().Trim();
                    }
                }
            }


        }
        #endregion


        #region lstFenroDorSiteDocLib_KeyDown

        private void lstFenroDorSiteDocLib_KeyDown(object sender, KeyEventArgs e)
        {
           
            try
            {
                if (e.Key == Key.Return)
                {
                    this.CreateListView();
                }

            }
            catch (Exception exp)
            {
               Helper.WriteToLogFile("SidePanel.lstFenroDorSiteDocLib_KeyDown() _" + exp.Message.ToString(),LoggingLevel.ERROR);
            }
        }

        #endregion


        public void CreateListView()
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            DateTime dt1 = DateTime.Now;
            int selectedrow = this.lstFenroDorSiteDocLib.SelectedIndex;
            // Uses the shared field instead of the list's DataContext; the two are kept in the
            // same order so selectedrow points at the same row in both.
            DataTable dt = mdtFenroDorDocLib;

            if (objUCSaveAs != null || objUCSavePublish != null)
            {
                // In save mode a file row is not opened, because choosing a file there only fills
                // the name box; folders and folder-up rows still navigate.
                if (selectedrow != -1 && dt != null && dt.Rows.Count > 0 && dt.Rows[selectedrow]["Type"].ToString().Trim().ToUpper() == "FILE")
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return; // return if the selected row is a file.
                }
            }

            mobjOpenFileHelper = new OpenFileHelper(this.mobjOpenFile, this.mobjSavePublishFile, this.mobjSaveAs, this.mobjUCOpenFile, this.mobjUCSaveAs,this.mobjUCSavePublish);
            mobjOpenFileHelper.objSite = this.objSite;
            mobjOpenFileHelper.objOfficeApplication = this.objOfficeApplication;                        
            // Passes this control and its Dispatcher, so the helper can update this list.
            mobjOpenFileHelper.OpenFile(this, this.Dispatcher);


            DateTime dt2 = DateTime.Now;
            // Elapsed time for the navigation is written at the ERROR level, so it is logged
            // together with errors.
            Helper.WriteToLogFile("CreateListView On Double Click And Open Button Time-Difference : " + (dt2 - dt1).ToString(), LoggingLevel.ERROR);



            this.SetColumnWidth();
            this.Cursor = System.Windows.Input.Cursors.Arrow;

        }

        public  void SetColumnWidth()
        {

            // Each width is a share of ActualWidth minus 10: 5, 40, 12, 18 and 22 percent, 97
            // percent in all. For example, width 610 gives a base of 600 and widths 30, 240, 72,
            // 108 and 132. Fewer than five columns raise an index error, which is caught and
            // logged.
            try
            {
                // set constant width for thumbnail , type and status
                lstFileview.Columns[0].Width = (this.ActualWidth - 10) * 5 / 100;
                lstFileview.Columns[1].Width = (this.ActualWidth - 10) * 40 / 100;
               
                // A column of width 0 stays hidden; only visible columns 2 to 4 are resized.
                if (lstFileview.Columns[2].Width != 0)
                {
                    lstFileview.Columns[2].Width = (this.ActualWidth - 10) * 12 / 100;
                }

                if (lstFileview.Columns[3].Width != 0)
                {
                    lstFileview.Columns[3].Width = (this.ActualWidth - 10) * 18 / 100;
                }

                if (lstFileview.Columns[4].Width != 0)
                {
                    lstFileview.Columns[4].Width = (this.ActualWidth - 10) * 22 / 100;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("SidePanel.cs -  SetColumnWidth() " + exp.Message, LoggingLevel.ERROR);
            }

        }

        #endregion

        #endregion
    }



}
