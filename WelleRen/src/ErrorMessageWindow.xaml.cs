/*
 * Shows a message in a read-only, wrapping text box and closes itself when either the OK or the
 * Cancel button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WelleRen
{
    /// <summary>
    /// Interaction logic for ErrorMessageWindow.xaml
    /// </summary>
    public partial class ErrorMessageWindow : Window
    {
        public ErrorMessageWindow()
        {
            InitializeComponent();
        }

        public string ErrorMessage
        {
            // The box is read-only only to the user, so this assignment still replaces the shown
            // text.
            set { txtErrorMessage.Text = value; }
            get { return txtErrorMessage.Text; }
        }

        public Button MergeButton
        {
            // Reassigns only the field; the button laid out by the XAML, with its Click handler,
            // stays in the window.
            set { btnOK = value; }
            get { return btnOK; }
        }

        /// <summary>
        /// Neither handler sets DialogResult, so ShowDialog cannot tell OK from Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
