/*
 * The search box of the Open, Save As and Save Online dialogs. The text is sent to the server
 * with Connector.GetSearchedFiles for the Office program's file type, and the files found are
 * shown in the host dialog's list (UC_SidePanel). Closing the search shows the host's folder
 * again (SetListViewData).
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelleRen;
using Utility;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_Search.xaml
    /// </summary>
    public partial class UC_Search : UserControl
    {
        #region Variables
        /// <summary>
        /// The control works for whichever host dialog reference is set, checking them in the same
        /// order everywhere: open file first, then save as, then save publish. A search replaces
        /// the host's list table and its side panel data with the results, and then shows the close
        /// button. Closing the search clears the text, hides the button, sets the host's
        /// search-closed flag and asks the host to load its list again. The wait cursor is reset in
        /// a finally block, so a failed search does not leave it on.
        /// </summary>
        private OfficeApplication mOfficeApplication;
        private UC_OpenFile mobjUCOpenFile;
        private UC_SaveAs mobjUCSaveAs;
        private UC_SavePublish mobjUCSavePublish;
        #endregion

        #region Constructor
        public UC_Search()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        public UC_OpenFile objUCOpenFile
        {
            get { return mobjUCOpenFile; }
            set { mobjUCOpenFile = value; }
        }

        public UC_SaveAs objUCSaveAs
        {
            get { return mobjUCSaveAs; }
            set { mobjUCSaveAs = value; }
        }

        public UC_SavePublish objUCSavePublish
        {
            get { return mobjUCSavePublish; }
            set { mobjUCSavePublish = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Searches the site of the host dialog and shows the files found in its list.
        /// </summary>
        private void SearchFiles()
        {
            Site lobjSite = null;
            UC_SidePanel lobjSidePanel = null;
            Connector lobjConnector = null;
            DataTable ldtSearchResult = null;
            bool lblnIsSearchResultFound = false;
            // The text is trimmed before the empty check, so text made only of spaces counts as no
            // search.
            string lstrSearchText = txtSearchText.Text.Trim();
            try
            {
                // The first host that is set decides both the site and the side panel; if more
                // than one is set, the open file dialog wins.
                if (mobjUCOpenFile != null)
                {
                    lobjSite = mobjUCOpenFile.mobjSite;
                    lobjSidePanel = mobjUCOpenFile.SidePanelControl;
                }
                else if (mobjUCSaveAs != null)
                {
                    lobjSite = mobjUCSaveAs.mobjSite;
                    lobjSidePanel = mobjUCSaveAs.SidePanelControl;
                }
                else if (mobjUCSavePublish != null)
                {
                    lobjSite = mobjUCSavePublish.mobjSite;
                    lobjSidePanel = mobjUCSavePublish.SidePanelControl;
                }

                // Returns without a message when there is no text, no site or site URL, or no side
                // panel; the finally block still resets the cursor.
                if (lstrSearchText == string.Empty || lobjSite == null || string.IsNullOrEmpty(lobjSite.URL) || lobjSidePanel == null)
                {
                    return;
                }

                this.Cursor = Cursors.Wait;
                lobjConnector = new Connector(lobjSite.URL);
                ldtSearchResult = lobjConnector.GetSearchedFiles(objOfficeApplication.mobjApplicationType.ToString(), lstrSearchText, lobjSite.Cookies, out lblnIsSearchResultFound);
                // A null result leaves the list as it was and keeps the close button hidden.
                if (ldtSearchResult != null)
                {
                    if (mobjUCOpenFile != null)
                    {
                        mobjUCOpenFile.mdtListViewItems = ldtSearchResult;
                    }
                    else if (mobjUCSaveAs != null)
                    {
                        mobjUCSaveAs.mdtListViewItems = ldtSearchResult;
                    }
                    else
                    {
                        mobjUCSavePublish.mdtListViewItems = ldtSearchResult;
                    }
                    // Both the panel's table field and the list's DataContext are given the result
                    // so that they stay the same, and the column widths are then worked out again
                    // for the new rows.
                    lobjSidePanel.mdtFenroDorDocLib = ldtSearchResult;
                    lobjSidePanel.lstFenroDorSiteDocLib.DataContext = ldtSearchResult;
                    lobjSidePanel.SetColumnWidth();
                    btnCloseSearch.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Search.xaml.cs -  SearchFiles " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Ends the search: the host dialog shows its current folder again.
        /// </summary>
        private void CloseSearch()
        {
            try
            {
                txtSearchText.Text = string.Empty;
                btnCloseSearch.Visibility = Visibility.Collapsed;
                if (mobjUCOpenFile != null)
                {
                    // The flag is set before SetListViewData is called, so the host knows the
                    // reload comes from closing the search.
                    mobjUCOpenFile.mblnIsSearchCloseClicked = true;
                    mobjUCOpenFile.SetListViewData();
                }
                else if (mobjUCSaveAs != null)
                {
                    mobjUCSaveAs.mblnIsSearchCloseClicked = true;
                    mobjUCSaveAs.SetListViewData();
                }
                else if (mobjUCSavePublish != null)
                {
                    mobjUCSavePublish.mblnIsSearchCloseClicked = true;
                    mobjUCSavePublish.SetListViewData();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_Search.xaml.cs -  CloseSearch " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion

        #region Events
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            SearchFiles();
        }

        private void txtSearchText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The key is marked handled, so Enter goes no further than starting the search.
                e.Handled = true;
                SearchFiles();
            }
        }

        private void btnCloseSearch_Click(object sender, RoutedEventArgs e)
        {
            CloseSearch();
        }
        #endregion
    }
}
