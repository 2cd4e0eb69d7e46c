/*
 * Hosts the save-as user control in a window and connects it to the Office application and
 * document it saves. On Loaded the window merges a style dictionary chosen by operating system
 * name. It then passes itself, OfficeDoc and objOfficeApplication down to the control and its
 * nested list, and registers itself as the current document's SaveAsControl. Unloaded clears that
 * registration. objOfficeApplication and its CurrentDocument must be set before the window loads,
 * because Loaded dereferences them. Once the native window exists its minimize and maximize
 * buttons are removed, and widening past MinWidth rebuilds the control's breadcrumb.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OfficeConnectUI.UserControls;
using Utility;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for SaveAs.xaml
    /// </summary>
    public partial class SaveAs : Window
    {


        #region Properties

        public string mstrFolderID = string.Empty;
        public string mstrFileName = string.Empty;
        public Site mobjSite = null;
        public bool mblnIsClosed = false;


        private MSOffice.OfficeDocument mobjOfficeDoc = null;
        /// <summary>
        /// Only read in Window_Loaded, so it must be assigned before the window is shown for the
        /// control to receive it.
        /// </summary>
        public MSOffice.OfficeDocument OfficeDoc
        {
            set { mobjOfficeDoc = value; }
            get { return mobjOfficeDoc; }
        }

        private MSOffice.OfficeApplication mOfficeApplication = null;
        public MSOffice.OfficeApplication objOfficeApplication
        {
            set { mOfficeApplication = value; }
            get { return mOfficeApplication; }
        }


        // User control
        public UC_SaveAs UC_SaveAsControl
        {
            get { return this.UCSaveAs; }
        }
        
        #endregion

        #region Methods  
        public SaveAs()
        {
            InitializeComponent();

            // The native handle does not exist yet in the constructor, so stripping the title bar
            // buttons waits until SourceInitialized supplies one.
            SourceInitialized += (x, y) =>
            {
                this.SaveAsHideMinimizeAndMaximizeButtons();
            };

            // Starting at MinWidth means the first SizeChanged does not pass the width check, so
            // no breadcrumb rebuild runs at the initial size.
            this.Width = this.MinWidth;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.GetActualResource();
            this.UCSaveAs.objSaveAs = this;
            this.UCSaveAs.OfficeDoc = this.OfficeDoc;
            this.UCSaveAs.objOfficeApplication = this.objOfficeApplication;
            this.UCSaveAs.lstMangoSiteDocLib.objOfficeApplication = this.objOfficeApplication;
            // Requires CurrentDocument to be non-null; the reference set here is cleared again in
            // Window_Unloaded.
            this.objOfficeApplication.CurrentDocument.SaveAsControl = this;
        }

        private void GetActualResource()
        {            
            string strOSname = string.Empty;
            string strResourceDictionary = string.Empty;
            Uri oResourceDictionaryUri = null;
            ResourceDictionary resDictionaryResource = null;

            strOSname = Helper.GetOperatingSystemName();

            // An empty or blank OS name loads no dictionary, leaving only the resources declared
            // in XAML.
            if (strOSname.Trim() != string.Empty)
            {
                // Upper-casing and trimming make " windows 7 " match the first case; every other
                // name gets the style 1 dictionary.
                switch (strOSname.ToUpper().Trim())
                {
                    #region "CASES"

                    case "WINDOWS 7":

                        strResourceDictionary = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        oResourceDictionaryUri = new Uri(strResourceDictionary, UriKind.Relative);
                        resDictionaryResource = Application.LoadComponent(oResourceDictionaryUri) as ResourceDictionary;
                        // Clearing before adding keeps exactly one style dictionary merged, even
                        // if Loaded runs again.
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(resDictionaryResource);

                        break;

                    #endregion

                    default:

                        strResourceDictionary = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        oResourceDictionaryUri = new Uri(strResourceDictionary, UriKind.Relative);
                        resDictionaryResource = Application.LoadComponent(oResourceDictionaryUri) as ResourceDictionary;
                        this.Resources.MergedDictionaries.Clear();
                        this.Resources.MergedDictionaries.Add(resDictionaryResource);

                        break;
                }
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // to maintain the folder path while resizing se were supplying the ParentfolderID is fixed
            if (this.Width > this.MinWidth) // avoid call on minconstraint
            {
                // Empty name and ID strings with the "WINDOWRESIZED" mode let the control rebuild
                // from its own stored state.
                this.UCSaveAs.CreateBreadCrumb(string.Empty, string.Empty, "WINDOWRESIZED");
            }
        }


        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            this.objOfficeApplication.CurrentDocument.SaveAsControl = null;
        }

        #endregion

    }

    internal static class WindowExtensionsSaveAs
    {
        #region Remove minimize/maximize buttons from title bar

        #region dll functions

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hwnd, int index);

        #endregion

        #endregion

        /// <summary>
        /// Needs a window whose handle already exists; called from SourceInitialized for that
        /// reason.
        /// </summary>
        internal static void SaveAsHideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // Reads the style at index -16, clears bits 131072 (0x20000) and 65536 (0x10000), and
            // writes the result back; all other style bits are kept.
            SetWindowLong(hwnd, /* GWL_STYLE */-16, (int)(GetWindowLong(hwnd, -16) & ~131072L & ~65536L)); // WS_MINIMIZEBOX, WS_MAXIMIZEBOX
        }
    }
}
