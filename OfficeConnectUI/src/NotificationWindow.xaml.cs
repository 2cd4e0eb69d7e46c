using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeConnectUI.MSOffice;
using System.Windows.Threading;
using Utility;
using WinForms = System.Windows.Forms;
namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        OfficeDocument mobjOfficeDoc = null;
        OfficeApplication mobjOfficeApplication;

        /// <summary>
        /// Assigned Offie document.
        /// </summary>
        public OfficeDocument OfficeDoc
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

        /// <summary>
        /// Assigned OfficeAppliation
        /// </summary>
        public OfficeApplication OfficeApplication
        {
            get { return mobjOfficeApplication; }
            set { mobjOfficeApplication = value; }
        }
        /// <summary>
        /// NotificationWindow constructor
        /// </summary>
        public NotificationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Close the notification window.
        /// </summary>
        /// <param name="sender">The source of the btnIgnore_Click.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void btnIgnore_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The event is fired when user clicks on preview button on the notification window.
        /// </summary>
        /// <param name="sender">The source of the btnPreview_Click.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenPreviewDialog(FetchPreviewDialogData));
            }
            catch(Exception ex)
            {
                Utility.Helper.WriteToLogFile("NotificationWindow.cs - btnPreview_Click " + ex.Message, Utility.LoggingLevel.All);
            }
        }

        /// <summary>
        /// Method to handle posting the data for preview
        /// </summary>
        private void FetchPreviewDialogData()
        {
            Co_AuthorPopUp objAuthorPopup = new Co_AuthorPopUp();
            objAuthorPopup.OfficeDoc = mobjOfficeDoc;
            objAuthorPopup.txtPreview_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// The event is fired when user clicks on merge button on the notification window.
        /// </summary>
        /// <param name="sender">The source of the btnMerge_Click.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void btnMerge_Click(object sender, RoutedEventArgs e)
        {
            Close();
            //Change CursorType
            WinForms.Cursor.Current = WinForms.Cursors.WaitCursor;
            this.OfficeDoc.DownloadAndMerge(false,true);
            WinForms.Cursor.Current = WinForms.Cursors.Arrow;
            //Start the merge timere after merge is finished
            this.OfficeDoc.StartMergeTimerJob();
            this.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        /// <summary>
        /// The event is fired when user clicks on merge and preview button on the notification window.
        /// </summary>
        /// <param name="sender">The source of the btnMergeandPreview_Click.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void btnMergeandPreview_Click(object sender, RoutedEventArgs e)
        {
            WinForms.Cursor.Current = WinForms.Cursors.WaitCursor;
            this.Close();
            this.OfficeDoc.DownloadAndMerge(true,true);
            WinForms.Cursor.Current = WinForms.Cursors.Arrow;
            this.mobjOfficeApplication.InitializeRibbonTab("Review");
        }
        
        /// <summary>
        /// Notifiction xind getting loaded
        /// </summary>
        /// <param name="sender">The source of the Window_Loaded.</param>
        /// <param name="e">The RoutedEventArgs instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Get the actual resource based on OS.
            GetActualResource();
        }

        /// <summary>
        /// Get the actual resource based on OS.
        /// </summary>
        private void GetActualResource()
        {
            string strOSName = string.Empty;
            string _strResourceFile = string.Empty;
            Uri uri = null;
            ResourceDictionary _appResources = null;

            //Get the OS version
            strOSName = Helper.GetOperatingSystemName();
            if (strOSName.Trim() != string.Empty)
            {
                switch (strOSName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        _strResourceFile = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                        uri = new Uri(_strResourceFile, UriKind.Relative);
                        _appResources = Application.LoadComponent(uri) as ResourceDictionary;
                        Resources.MergedDictionaries.Clear();
                        Resources.MergedDictionaries.Add(_appResources);
                        break;
                    default:
                        _strResourceFile = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                        uri = new Uri(_strResourceFile, UriKind.Relative);
                        _appResources = Application.LoadComponent(uri) as ResourceDictionary;
                        Resources.MergedDictionaries.Clear();
                        Resources.MergedDictionaries.Add(_appResources);
                        break;
                }
            }
        }
        private void btnOverwriteLocalcopy_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            WinForms.Cursor.Current = WinForms.Cursors.WaitCursor;
            this.OfficeDoc.OverwriteLocal(true);
            WinForms.Cursor.Current = WinForms.Cursors.Arrow;
            this.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        private delegate void OpenPreviewDialog();
    }
}
