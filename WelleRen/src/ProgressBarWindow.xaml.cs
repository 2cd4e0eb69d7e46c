/*
 * Code-behind for the transfer progress window. It exposes the progress bar, file-name box, status
 * box and cancel button named in the XAML, so outside code can update them and hook their events
 * directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelleRen
{
    /// <summary>
    /// Interaction logic for ProgressBarWindow.xaml
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        public ProgressBarWindow()
        {
            InitializeComponent();
        }
        public TextBox ProgressBarFileName
        {
            get { return txtProgressBarFileName; }
        }
        public ProgressBar ProgressBar 
        {
            get { return prgBarStatus; }
        }
        public Button BtnCancel
        {
            get { return btnCancel; }

        }
        public TextBox ProgressStatus
        {
            get { return txtProgressStatus; }
        
        }
        /// <summary>
        /// Write-only; setting it replaces the text of the same box that ProgressBarFileName
        /// returns.
        /// </summary>
        public string FileName
        {
            set { txtProgressBarFileName.Text = value; }
        }
        /// <summary>
        /// Only closes the window; this class holds no transfer state to stop.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
