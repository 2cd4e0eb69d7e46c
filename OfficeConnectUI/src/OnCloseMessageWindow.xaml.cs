/*
 * Modal close prompt that can show a message, records in mstrStatus which of Save, DontSave or
 * CANCEL the user pressed, and then closes itself so the caller can read that value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Utility;
using System.Windows.Markup;
using System.Windows.Threading;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for OnCloseMessageWindow.xaml
    /// </summary>
    public partial class OnCloseMessageWindow : Window
    {
        #region Data Members
        /// <summary>
        /// Stays empty if the window is closed without a button. The stored values differ in case,
        /// so callers must compare them exactly.
        /// </summary>
        public string mstrStatus = string.Empty;
        /// <summary>
        /// Must be set before the window loads; an empty value leaves the text box as it was.
        /// </summary>
        public string mstrMessage = string.Empty;
        #endregion Data Members

        #region Constructor
        public OnCloseMessageWindow()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Event Handler

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            mstrStatus = "CANCEL";
            Close();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            mstrStatus = "Save";
            Close();
        }

        private void btnDontSave_Click(object sender, RoutedEventArgs e)
        {
            mstrStatus = "DontSave";
            Close();
        }
        /// <summary>
        /// Keyboard focus starts on the Save button when the window opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnSave.Focus();
        }

        private void txtErrorMessage_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            if (mstrMessage != string.Empty)
            {
                txtErrorMessage.Text = mstrMessage;
            }
        }

        
        #endregion Event Handler
    }
}
