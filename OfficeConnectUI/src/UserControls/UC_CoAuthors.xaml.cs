/*
 * A WPF row control for one co-author, shown inside a UC_Expander list. When the pointer enters,
 * it tints the background. It also swaps the status label for a remove link, but only if
 * lblCanRemove reads "true" and the row's tooltip name differs from the site user name on the
 * expander's document. Clicking that link calls Connector.RemoveCoAuthor using this control's own
 * OfficeDoc. If the call reports "OK", it asks the expander to reload the list. Both
 * UC_ExpanderControl and OfficeDoc must be set before the mouse events fire.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelleRen;
namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_CoAuthors.xaml
    /// </summary>
    public partial class UC_CoAuthors : UserControl
    {
        /// <summary>
        /// Backing field for OfficeDoc; removal reads the site URL, document ID and cookies from
        /// it.
        /// </summary>
        MSOffice.OfficeDocument mobjOfficeDoc = null;
        
        public UC_CoAuthors()
        {
            InitializeComponent();
        }

        /// <summary>
        /// property of Expander
        /// </summary>
        public UC_Expander UC_ExpanderControl { get; set; }

        public MSOffice.OfficeDocument OfficeDoc
        {
            get
            {
                return mobjOfficeDoc;
            }

            set
            {
                mobjOfficeDoc = value;
            }
        }

        private void lblName_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// The tooltip holds the name compared against the current site user, so users cannot get a
        /// remove link on their own row.
        /// </summary>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Convert.ToString(lblCanRemove.Content) == "true")
            {
                if (UC_ExpanderControl.OfficeDoc.mobjProperties.objSite.UserName != Convert.ToString(lblName.ToolTip))
                {
                    lblStatus.Visibility = System.Windows.Visibility.Collapsed;
                    txtRemove.Visibility = System.Windows.Visibility.Visible;
                    txtRemove.Cursor = Cursors.Hand;
                }
            }
            
            // The hex colour is parsed on every enter; MouseLeave resets it to Transparent.
            BrushConverter converter = new BrushConverter();
            this.Background = (Brush)converter.ConvertFrom("#FFF3F3F3");
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            txtRemove.Visibility = System.Windows.Visibility.Collapsed;

            // MouseEnter may have collapsed the status label, so it is only restored when its text
            // marks an active editor.
            if (Convert.ToString(lblStatus.Content) == "currently editing...")
            {
                lblStatus.Visibility = System.Windows.Visibility.Visible;
            }
            this.Background = Brushes.Transparent;
        }

        private bool CheckPermission()
        {
            bool blnValue = false;

            try
            {
                foreach (object item in UC_ExpanderControl.lstCoauthor.Items)
                {
                    new UC_CoAuthors();
                }
            }
            catch (Exception)
            {
                blnValue = false;
            }

            return blnValue;
        }

        private void txtRemove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Connector objConnector = null;
            string lstrStatus = string.Empty;

            try
            {
                // The status label is collapsed only when MouseEnter swapped in the remove link,
                // so clicks while it shows are ignored.
                if (lblStatus.Visibility != Visibility.Visible)
                {
                    objConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                    lstrStatus = objConnector.RemoveCoAuthor(OfficeDoc.mobjProperties.ID, Convert.ToString(lblUserId.Content), mobjOfficeDoc.mobjProperties.objSite.Cookies);
                    // Only the exact string "OK" counts as success; any other status leaves the
                    // list as it is and reports nothing.
                    if (lstrStatus == "OK")
                    {
                        UC_ExpanderControl.SetCoAuthorDetails();
                    }
                }
            }
            catch (Exception ex)
            { Utility.Helper.WriteToLogFile("UC_CoAuthors.xaml.cs -  txtRemove_MouseLeftButtonUp " + ex.Message, Utility.LoggingLevel.Error); }
        }
    }
}
