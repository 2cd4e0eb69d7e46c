/*
 * Provides a small WPF message dialog whose caller fills it through Show and then reads
 * mstrMsgResult once it closes. Show trims and upper-cases both sides of each comparison, so
 * "okcancel" matches "OkCancel". It picks the button layout from the caption keyword and loads one
 * of four embedded images, then returns the layout name rather than the user's answer. The click
 * handlers close the window, and Window_Closed sets the final answer from mblnIsButtonClick. The
 * extension class strips the minimize and maximize boxes once the native window handle exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Shapes;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        #region GLOBAL VARIABLE
        /// <summary>
        /// Final answer for the caller: "YES" or "NO" after the window closes, and empty before
        /// that.
        /// </summary>
        public string mstrMsgResult;
        string mstrStatus;

        /// <summary>
        /// Set only by btnTryAgain_Click; Window_Closed reads it to choose "YES" and then clears
        /// it.
        /// </summary>
        bool mblnIsButtonClick;
        #endregion

        #region CONSTRUCTOR/DESTRUCTOR
        public MessageWindow()
        {
            mstrMsgResult = string.Empty;
            mstrStatus = string.Empty;
            InitializeComponent();
            // The window handle first exists at SourceInitialized, so the style change cannot run
            // any earlier in the constructor.
            this.SourceInitialized += (x, y) => this.MessageWindowHideMinimizeAndMaximizeButtons();
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Sets the MessageWindow Text, Window Title, Buttons and Images
        /// </summary>
        /// <param name="pstrErrorMessage">Error Message text to set on the TextBlock Control</param>
        /// <param name="pstrWindowTitle">Error Message text to set on the Window Title Control</param>
        /// <param name="pstrButtonCaption">Display of the  Button (TryAgain, Cancel, OK)</param>
        /// <param name="pstrImagePath">Image File Path to be set on the MessageWindow</param>
        /// <returns></returns>
        public string Show(string pstrErrorMessage, string pstrWindowTitle, string pstrButtonCaption, string pstrImagePath)
        {
            // A null caption or image path throws at Trim; the exception is logged and mstrStatus
            // is returned as it stands.
            try
            {
                txtBlockMessage.Text = pstrErrorMessage;
                this.Title = pstrWindowTitle;
                
                // If no caption matches, mstrStatus keeps its previous value, which is empty on a
                // new window, and the buttons keep their XAML content.
                if (pstrButtonCaption.Trim().ToUpper() == "TryAgainCancel".Trim().ToUpper())
                {
                    mstrStatus = "TryAgainCancel";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "OkCancel".Trim().ToUpper())
                {
                    mstrStatus = "OkCancel";
                    // The first button is relabelled rather than replaced, so clicking "OK" still
                    // produces "YES".
                    btnTryAgain.Content = "OK";
                    btnCancel.Visibility = Visibility.Visible;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "OK".Trim().ToUpper())
                {
                    mstrStatus = "OK";
                    btnTryAgain.Content = "OK";
                    btnTryAgain.Focus();
                    btnCancel.Visibility = Visibility.Collapsed;
                    btnTryAgain.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                }
                else if (pstrButtonCaption.Trim().ToUpper() == "YesNo".Trim().ToUpper())
                {//Provides yes and no buttons
                    mstrStatus = "YesNo";
                    btnTryAgain.Content = "Yes";
                    btnCancel.Content = "No";
                    btnCancel.Visibility = Visibility.Visible;
                }
                // The first button is made visible whatever the caption is.
                btnTryAgain.Visibility = Visibility.Visible;
                
                // The image checks are separate ifs; a path matching none of them leaves the image
                // source unchanged.
                if (pstrImagePath.Trim().ToUpper() == "GreenCheckMark".Trim().ToUpper())
                {
                    imgMessages.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/Msg_Success.png", System.UriKind.Relative));
                }
                if (pstrImagePath.Trim().ToUpper() == "Error".Trim().ToUpper())
                {
                    imgMessages.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/Msg_Error.png", System.UriKind.Relative));
                }

                if (pstrImagePath.Trim().ToUpper() == "Question".Trim().ToUpper())
                {
                    imgMessages.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/Msg_Question.png", System.UriKind.Relative));
                }
                if (pstrImagePath.Trim().ToUpper() == "Exclamation".Trim().ToUpper())
                {
                    imgMessages.Source = new BitmapImage(new Uri("/OfficeConnectUI;component/Resources/Msg_Exclamation.png", System.UriKind.Relative));
                }
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("MessageWindow.xaml.cs.Show() " + ex.Message, Utility.LoggingLevel.Error);
            }
            // This is the layout name, such as "YesNo", not the user's choice.
            return mstrStatus;
        }

        public void btnTryAgain_Click(object sender, RoutedEventArgs e)
        {
            // The flag is what counts, because Window_Closed runs after this handler and
            // overwrites mstrMsgResult.
            mblnIsButtonClick = true;
            mstrMsgResult = "YES";            
            this.Close();
        }

        //Provides Cancel/No buttons
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The flag stays false, so Window_Closed also sets "NO".
            mstrMsgResult = "NO";
            this.Close();
        }
        #endregion        

        /// <summary>
        /// focus is set on mssage window loaded        
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btnTryAgain.Focus();
        }

        /// <summary>
        /// On closed msg result 
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing from the title bar or with Alt+F4 never sets the flag, so it ends as "NO".
            if (mblnIsButtonClick)
            {
                mstrMsgResult = "YES";
                mblnIsButtonClick = false;
            }
            else
            {
                mstrMsgResult = "NO";
            }
        }
    }

    internal static class WindowExtensionsMessageWindow
    {
        // from winuser.h
        /* Window styles */
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits for the minimize box and maximize box, cleared in the window style.
        /// </summary>
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;

        /// <summary>
        /// Dll support for the Window interface
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// hides the Maximize and Minimize buttons of the message box
        /// </summary>
        internal static void MessageWindowHideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            // The int style value is widened to long, masked, then cast back; for example, a style
            // with both bits set loses 0x30000 and keeps everything else.
            long style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (int)(style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }
    }
}
