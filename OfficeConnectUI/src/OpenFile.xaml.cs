/*
 * A WPF window that hosts the UC_OpenFile dialog control for an Office application object. The
 * caller sets objOfficeApplication before showing it. On Loaded, the window merges a style
 * dictionary chosen by OS name, then passes itself and the Office application object to the hosted
 * control and its document-library list. It also registers itself on the current document, and
 * Unloaded removes that registration. The static extension class strips the minimize and maximize
 * buttons from the native window style once the window's handle exists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for OpenFile.xaml
    /// </summary>
    public partial class OpenFile : Window
    {

        #region ==========Private Variables==========
        
        /// <summary>
        /// Stays null until the host sets objOfficeApplication; if it is still null at Loaded, the
        /// CurrentDocument assignment throws and is only logged.
        /// </summary>
        private OfficeConnectUI.MSOffice.OfficeApplication mOfficeApplication = null;

        #endregion

        #region ==========Constructors==========

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenFile()
        {
            InitializeComponent();

            this.Width = this.MinWidth; //gets reset to standard width

            // The Win32 handle needed to edit the window style only exists from SourceInitialized
            // on; before that WindowInteropHelper.Handle is IntPtr.Zero.
            SourceInitialized += (x, y) =>
            {
                this.HideMinimizeAndMaximizeButtons();
            };

            // Applied again at the end of the constructor, so the window opens at MinWidth.
            this.Width = this.MinWidth;
        }

        #endregion

        #region==========Properties==========

        /// <summary>
        /// Property to get/set office applications object instance
        /// </summary>
        public OfficeConnectUI.MSOffice.OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        /// <summary>
        /// Public Property to access UCOpenDialog control
        /// </summary>
        public UserControls.UC_OpenFile UC_OpenFileControl
        {
            // Exposes the XAML-named UCOpenDialog child, which has no other public route from
            // outside the window.
            get { return UCOpenDialog; }
        }
        #endregion

        #region==========Methods==========

        /// <summary>
        /// Closing the window raises Unloaded, which clears this window's registration on the
        /// current document.
        /// </summary>
        public void CloseWindow()
        {
            this.Close();
        }

        #endregion

        #region ==========Event Handlers==========

        private void UC_OpenFile_Loaded(object sender, RoutedEventArgs e)
        {
                      
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GetActualResource();

                this.UCOpenDialog.objOpenFile = this;
                this.UCOpenDialog.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;
                this.UCOpenDialog.lstMangoSiteDocLib.objOpenFile = this;
                this.UCOpenDialog.objOfficeApplication = this.objOfficeApplication;

                //Help the Office application to release the instance of this instance
                this.objOfficeApplication.CurrentDocument.OpenFileControl = this;
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("OpenFile-Window_Loaded : " + ex.Message.ToString(), Utility.LoggingLevel.Error);
            }            
        }

        /// <summary>
        /// A name of "WINDOWS 7", compared after trimming and upper-casing, loads R_WindowStyle2;
        /// any other non-blank name loads R_WindowStyle1. A blank name leaves the resources
        /// unchanged. Clearing before adding keeps exactly one merged style dictionary.
        /// </summary>
        private void GetActualResource()
        {
            string lstrOSName = string.Empty;
            string resourceFilePath = string.Empty;
            Uri uri = null;
            ResourceDictionary resourceDirectoryToMergeWith = null;

            lstrOSName = Utility.Helper.GetOperatingSystemName();
            if (lstrOSName.Trim() != string.Empty)
            {
                switch (lstrOSName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        resourceFilePath = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        uri = new Uri(resourceFilePath, UriKind.Relative);
                        resourceDirectoryToMergeWith = System.Windows.Application.LoadComponent(uri) as ResourceDictionary;

                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(resourceDirectoryToMergeWith);
                        break;
                    default:
                        resourceFilePath = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        uri = new Uri(resourceFilePath, UriKind.Relative);
                        resourceDirectoryToMergeWith = System.Windows.Application.LoadComponent(uri) as ResourceDictionary;

                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(resourceDirectoryToMergeWith);
                        break;
                }
            }
        }

        /// <summary>
        /// Only widths above MinWidth rebuild the breadcrumb, so opening at MinWidth triggers no
        /// rebuild. The empty values plus the "WINDOWRESIZED" marker request a rebuild without a
        /// new path.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Width > this.MinWidth)
            {
                this.UCOpenDialog.CreateBreadCrumb("", "", "WINDOWRESIZED");
            }
        }

        /// <summary>
        /// Undoes the registration made in Window_Loaded; a null application object makes this
        /// throw, and the exception is logged rather than propagated.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.objOfficeApplication.CurrentDocument.OpenFileControl = null;
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("OpenFile-Window_Unloaded : " + ex.Message.ToString(), Utility.LoggingLevel.Error);
            }
        }

        #endregion

    }

    internal static class WindowExtensionsOpen
    {
        // from winuser.h
        private const int GWL_STYLE = -16,
                      WS_MAXIMIZEBOX = 0x10000,
                      WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Reads the current style, clears only the two button bits with AND-NOT and writes the
        /// result back, leaving every other bit as it was; e.g. 0x00CF0000 becomes 0x00CC0000.
        /// </summary>
        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);

            SetWindowLong(hwnd, GWL_STYLE, currentStyle &
                                           ~WS_MAXIMIZEBOX &
                                           ~WS_MINIMIZEBOX);
        }
    }
}
