/*
 * Hosts the save/publish dialog window. It hides the minimize and maximize buttons, picks a window
 * style resource by operating system, and on load hands the Office application, the document and
 * itself to the embedded UC_SavePublish control. Callers must set objOfficeApplication before the
 * window loads, because Window_Loaded dereferences it. While the window is loaded, the current
 * document's SavePublishFileControl points at this window, and unloading clears that link.
 * Widening the window beyond MinWidth asks the control to rebuild its breadcrumb.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices.ComTypes;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI.UserControls;
using System.Security.AccessControl;
using System.Security.Principal;
using Utility;
using System.Runtime.InteropServices;

namespace OfficeConnectUI
{
    public partial class SavePublishFile : Window
    {
        #region Member veriable
        public string mstrFolderID;
        public string mstrFileName;
        public Site mobjSite;
        public bool mblnIsClosed = false;

        private OfficeDocument mobjOfficeDoc;
        private OfficeApplication mOfficeApplication;
        #endregion

        #region Constructor
        public SavePublishFile()
        {
            InitializeComponent();
            // The native window handle exists only once SourceInitialized fires, so the style bits
            // are changed there rather than directly in the constructor.
            SourceInitialized += (x, y) =>
            WindowExtensionsSavePublish.SaveHideMinimizeAndMaximizeButtons(this);

            //Set width
            this.Width = this.MinWidth;
            
                     
            
        }

        #endregion       

        #region Properties

        public OfficeDocument OfficeDoc
        {
            get { return this.mobjOfficeDoc; }
            set { this.mobjOfficeDoc = value; }
        }

        public OfficeApplication objOfficeApplication
        {
            get { return this.mOfficeApplication; }
            set { this.mOfficeApplication = value; }
        }


        /// <summary>
        /// Exposes the embedded dialog control so callers can reach it from outside the window.
        /// </summary>
        public UC_SavePublish UC_SavePublishControl
        {
            get 
            {
                return UCSavePublishDialog; 
            }
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {            
            GetActualResource();

            // The control and its site/library list both receive the same application object, and
            // the control gets a back reference to this window.
            UCSavePublishDialog.objOfficeApplication = this.objOfficeApplication;
            UCSavePublishDialog.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;            
            UCSavePublishDialog.OfficeDoc = this.OfficeDoc;
            UCSavePublishDialog.objSavePublishFile = this;

            // To bind the save publish dialog
            objOfficeApplication.CurrentDocument.SavePublishFileControl = this;

        }

        /// <summary>
        /// This method will find out the window style based on the operating system.
        /// </summary>
        private void GetActualResource()
        {
            string strOSName = string.Empty;
            string strStyle = string.Empty;
            Uri lobjStyleResource = null;
            ResourceDictionary windowResourceDictionary = null;
            
            strOSName = Helper.GetOperatingSystemName();
            // A blank OS name leaves the window's resources untouched, so no style dictionary is
            // merged.
            if (strOSName.Trim() != string.Empty)
            {
                switch (strOSName.ToUpper().Trim())
                {
                    // Only "WINDOWS 7", after trimming and upper-casing, selects the second style;
                    // any other name, such as "Windows 10", falls to the default first style.
                    case "WINDOWS 7":
                        strStyle = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        lobjStyleResource = new Uri(strStyle, UriKind.Relative);
                        windowResourceDictionary =
                            Application.LoadComponent(lobjStyleResource) as ResourceDictionary;
                        // Clearing before adding keeps exactly one style dictionary merged.
                        Resources.MergedDictionaries.Clear();
                        Resources.MergedDictionaries.Add(windowResourceDictionary);
                        break;
                    default:
                        strStyle = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        lobjStyleResource = new Uri(strStyle, UriKind.Relative);
                        windowResourceDictionary =
                            Application.LoadComponent(lobjStyleResource) as ResourceDictionary;
                        Resources.MergedDictionaries.Clear();
                        Resources.MergedDictionaries.Add(windowResourceDictionary);
                        break;
                }
            }
        }

       /// <summary>
        /// This will fire when resize the document view.
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The constructor sets Width to MinWidth, so the breadcrumb is rebuilt only once Width
            // is greater than that.
            if (this.Width > this.MinWidth)
            {
                UCSavePublishDialog.CreateBreadCrumb("", "", "WINDOWRESIZED");                
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the link set in Window_Loaded so the document no longer refers to this dialog
            // after it unloads.
            objOfficeApplication.CurrentDocument.SavePublishFileControl = null;
        }
    }

    /// <summary>
    /// Class to hide control boxes
    /// </summary>
    static class WindowExtensionsSavePublish
    {
        // from winuser.h
        private const int GWL_STYLE = -16,
        WS_MAXIMIZEBOX = 0x10000,
        WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// GetWindowLong and SetWindowLong read and write the window's style word when passed
        /// GWL_STYLE.
        /// </summary>
        [DllImport("user32.dll")]
        extern internal static int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")]
        extern internal static int GetWindowLong(IntPtr hwnd, int index);

        /// <summary>
        /// Clears only the minimize and maximize bits and keeps every other style bit; for example,
        /// 0x00CF0000 becomes 0x00CC0000. The handle is zero before the window has a source, which
        /// is why this runs from SourceInitialized.
        /// </summary>
        internal static void SaveHideMinimizeAndMaximizeButtons(this Window  window)
        {
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            long value = WindowExtensionsSavePublish.GetWindowLong(hwnd, GWL_STYLE);

            WindowExtensionsSavePublish.SetWindowLong(hwnd, GWL_STYLE, 
                (int)(value & ~WS_MINIMIZEBOX & ~WS_MAXIMIZEBOX));
        }
    }
}
