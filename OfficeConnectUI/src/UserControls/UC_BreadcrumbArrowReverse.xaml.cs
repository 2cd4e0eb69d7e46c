/*
 * Code-behind for a clickable breadcrumb arrow that opens a history popup in whichever dialog
 * hosts it. The host sets the Open File, Save Publish or Save As control through the public
 * properties. A left-button release opens that control's popup and refills its list from
 * BreadCrumb.mArrNavigationHistoryFolderPath. Each history entry is split into URL, name and ID
 * and turned into a styled ListBoxItem. The URL and ID travel in DataContext, joined by the
 * "<_~~_>" separator, for later use by the list's consumer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Resources;
using Utility;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using System.Printing;


namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_BreadcrumbArrowReverse.xaml
    /// </summary>
    public partial class UC_BreadcrumbArrowReverse : UserControl
    {
        /// <summary>
        /// Running total of items added by ClearListViewData across all calls; it only grows and is
        /// never reset.
        /// </summary>
        int mintChildElementCount;

        #region GLOBAL VARIABLE
        /// <summary>
        /// Host controls; only one is expected to be set, and the click handler checks them in
        /// declaration order.
        /// </summary>
        UC_OpenFile mobjUCOpenFile;
        UC_SidePanel mobjUCSidePanel;
        UC_SavePublish mobjUCSavePublish;
        UC_SaveAs mobjUCSaveAs;
        #endregion


        #region HOME COMPONENT
        /// <summary>
        /// Stored for the host's use; nothing in this control reads these component references.
        /// </summary>
        OfficeConnectUI.MSOffice.OfficeApplication mOfficeApplication;
        OpenFile mobjOpenFile;
        SavePublishFile mobjSavePublishFile;
        SaveAs mobjSaveAs;
        OpenFileHelper mobjOpenFileHelper;
        #endregion
        #region CONSTRUCTOR/DESTRUCTOR

        public UC_BreadcrumbArrowReverse()
        {
            InitializeComponent();
        }

        #endregion
        #region PROPERTIES
        public UC_OpenFile objUCOpenFileControl
        {
            get { return mobjUCOpenFile; }
            set { mobjUCOpenFile = value; }
        }

        public UC_SidePanel objSidePanel
        {
            get { return mobjUCSidePanel; }
            set { mobjUCSidePanel = value; }
        }
       

        public UC_SavePublish objUCSavePublish
        {
            get { return mobjUCSavePublish; }
            set { mobjUCSavePublish = value; }
        }

        public UC_SaveAs objUCSaveAs
        {
            get { return mobjUCSaveAs; }
            set { mobjUCSaveAs = value; }
        }

        public OfficeConnectUI.MSOffice.OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        public OpenFile objOpenFile
        {
            get { return mobjOpenFile; }
            set { mobjOpenFile = value; }
        }

        public SavePublishFile objSavePublishFile
        {
            get { return mobjSavePublishFile; }
            set { mobjSavePublishFile = value; }
        }

        public SaveAs objSaveAs
        {
            get { return mobjSaveAs; }
            set { mobjSaveAs = value; }
        }

        public OpenFileHelper objOpenFileHelper
        {
            get { return mobjOpenFileHelper; }
            set { mobjOpenFileHelper = value; }
        }
        #endregion

        #region HOME COMPONENT EVENTS
        /// <summary>
        /// imgBreadcrumbArrowReverse_PreviewMouseLeftButtonUp - Event
        /// </summary>
        private void imgBreadcrumbArrowReverse_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Priority order: Open File first, then Save Publish, then Save As. Only the first
                // non-null control gets its popup opened, and if none is set nothing happens.
                if (objUCOpenFileControl != null)
                {
                    objUCOpenFileControl.breadcrumbPopup.IsOpen = true;
                    // The popup is opened before its list is refilled. A malformed history entry
                    // thrown from the refill is logged below.
                    ClearListViewData(objUCOpenFileControl.lbBreadcrumbList);

                }
                else if (objUCSavePublish != null)
                {
                    objUCSavePublish.breadcrumbPopup.IsOpen = true;
                    ClearListViewData(objUCSavePublish.lbBreadcrumbList);
                }
                else if (objUCSaveAs != null)
                {
                    objUCSaveAs.breadcrumbPopup.IsOpen = true;
                    ClearListViewData(objUCSaveAs.lbBreadcrumbList);
                }
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("UC_BreadcrumbArrowReverse- imgBreadcrumbArrowReverse_PreviewMouseLeftButtonUp()  " + ex.Message, Utility.LoggingLevel.Error);
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Create ListItemBox source for BreadCrumb - List box  from BreadCrumbArray
        /// </summary>
        ListBoxItem CreateListBoxItem(string pstrFolderUrl, string pstrFolderName, string pstrFolderID)
        {
            ListBoxItem lobjLBI = null;
            try
            {
                // A null URL yields a null item, which the caller still adds to the list.
                if (pstrFolderUrl != null)
                {
                    lobjLBI = null;
                    lobjLBI = new ListBoxItem();
                    // A null folder name throws here; the exception is logged and null is
                    // returned.
                    lobjLBI.Content = pstrFolderName.ToString();
                    // Packs URL and ID into one string, e.g. URL "u" and ID "12" give "u<_~~_>12".
                    lobjLBI.DataContext = pstrFolderUrl + "<_~~_>" + pstrFolderID; ;
                    // If the named style resource cannot be found, FindResource throws and the
                    // item becomes null.
                    lobjLBI.Style = (Style)this.FindResource("ListBoxItemStyleAllItems");

                    return lobjLBI;
                }
            }
            catch (Exception e)
            {
                Utility.Helper.WriteToLogFile("UC_BreadcrumbArrowReverse.CreateListBoxItem() " + e.Message, Utility.LoggingLevel.Error);
            }

            return null;
        }

        /// <summary>
        /// Clear BreadCrumb - List box Items and Load to 'Clear BreadCrumb Array'
        /// </summary>
        public void ClearListViewData(ListBox pobjListBox)
        {
            // Clear runs mintChildElementCount times, though the first call already empties the
            // list. On the very first use the count is 0, so existing items are kept.
            for (int j = 0; j < mintChildElementCount; j++)
            {
                pobjListBox.Items.Clear();
            }
            // Each entry must hold at least three parts. For example, "u<_~~_>Docs<_~~_>12" splits
            // into URL "u", name "Docs" and ID "12"; fewer parts throw IndexOutOfRangeException.
            foreach (string x in BreadCrumb.mArrNavigationHistoryFolderPath)
            {
                // Counted before the item is built, so entries that yield a null item still raise
                // the count.
                mintChildElementCount = mintChildElementCount + 1;

                string[] separatingPath = System.Text.RegularExpressions.Regex.Split(x, "<_~~_>");

                ListBoxItem breadCrumbNavigationHistoryFolderPathListBoxitem = CreateListBoxItem(separatingPath[0], separatingPath[1], separatingPath[2]);
                pobjListBox.Items.Add(breadCrumbNavigationHistoryFolderPathListBoxitem);
            }
        }
        #endregion

    }

}
