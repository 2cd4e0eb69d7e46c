/*
 * Message window whose layout SetImageProperty picks from a status string. The string chooses
 * which of the error, info and download images and the send-email, OK and Cancel buttons show, and
 * relabels some of them. Callers set ErrorMessage, call SetImageProperty and then ShowDialog. The
 * OK button is exposed as MergeButton so the caller can attach its own action, as the Excel save
 * path does for an upload conflict. Cancel just closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for ErrorMessageWindow.xaml
    /// </summary>
    public partial class ErrorMessageWindow : Window
    {
        #region Constructor
        public ErrorMessageWindow()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Properties

        /// <summary>
        /// Get: To get the Error Message and set the Error Message
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Reads and writes the text box directly; there is no separate field, so the text
                // is the only copy.
                return this.txtErrorMessage.Text;
            }
            set
            {
                this.txtErrorMessage.Text = value;
            }
        }

        /// <summary>
        /// Exposes btnOK so callers can subscribe to its events; assigning through the setter only
        /// replaces the field reference and does not change which button the window shows.
        /// </summary>
        public Button MergeButton
        {
            get
            {
                return this.btnOK;
            }
            set
            {
                this.btnOK = value;
            }

        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// Each status is compared exactly and case-sensitively, and at most one block matches; an
        /// unknown string changes nothing, leaving the XAML defaults. Blocks set only some
        /// controls, e.g. imgDownload only for "UPGRADE" and the window Title only for "ERROR", so
        /// other settings come from XAML or an earlier call.
        /// </summary>
        public void SetImageProperty(string pstrStatus)
        {
            if (pstrStatus == "ERROR")
            {
                
                this.imgError.Visibility = Visibility.Visible;
                this.imgInfo.Visibility = Visibility.Collapsed;
                this.btnSendEmail.Visibility = Visibility.Collapsed;
                this.btnOK.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;
                // Focus goes to the one closing button so Enter or Space dismisses the dialog.
                btnCancel.Focus();
                this.Title = "Error";
                // Cancel is the only visible button here and it closes the window, so it is
                // labelled OK.
                this.btnCancel.Content = "OK";
                
            }

            if (pstrStatus == "EMAIL")
            {
                // Hidden keeps the error image's layout space while Collapsed removes it, so the
                // EMAIL layout keeps the icon area.
                this.imgError.Visibility = Visibility.Hidden;
                this.imgInfo.Visibility = Visibility.Visible;
                this.btnSendEmail.Visibility = Visibility.Visible;
                this.btnOK.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;
            }

            if (pstrStatus == "INFO")
            {
                this.imgError.Visibility = Visibility.Collapsed;
                this.imgInfo.Visibility = Visibility.Visible;
                // INFO leaves btnSendEmail as it was and hides OK without removing its space.
                this.btnOK.Visibility = Visibility.Hidden;
                this.btnCancel.Visibility = Visibility.Visible;
                btnCancel.Focus();
                this.btnCancel.Content = "OK";
            }

            if (pstrStatus == "ERROR-MERGE")
            {
                this.imgError.Visibility = Visibility.Visible;
                this.imgInfo.Visibility = Visibility.Collapsed;
                // The button is relabelled Merge; what a click does depends on the handler the
                // caller attaches through MergeButton.
                this.btnOK.Visibility = Visibility.Visible;
                this.btnOK.Content = "Merge";
                this.btnSendEmail.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;

            }

            if (pstrStatus == "ERROR-OVERWRITE-LOCAL")
            {
                this.imgError.Visibility = Visibility.Visible;
                this.imgInfo.Visibility = Visibility.Collapsed;
                this.btnOK.Visibility = Visibility.Visible;
                this.btnOK.Content = "Overwrite Local Version";
                // Widened to fit the longer label; the width stays for later calls on the same
                // window.
                this.btnOK.Width = 150;
                this.btnSendEmail.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;

            }

            if (pstrStatus == "UPGRADE")
            {
                this.imgError.Visibility = Visibility.Collapsed;
                this.imgInfo.Visibility = Visibility.Collapsed;
                // The download image is shown only for UPGRADE; both other icons are collapsed.
                this.imgDownload.Visibility = Visibility.Visible;
                this.btnOK.Visibility = Visibility.Visible;
                this.btnOK.Content = "Download";
                this.btnSendEmail.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Visible;
            }
        }


        #endregion Methods

        #region Events
        private void btnSendEmail_Click(object sender, RoutedEventArgs e)
        {
            //Not to implement the functionality since email should be directly "To" fenrodor support instead of logged in users email id.            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing ends the caller's ShowDialog.
            this.Close();
        }

        #endregion Event
    }
}
