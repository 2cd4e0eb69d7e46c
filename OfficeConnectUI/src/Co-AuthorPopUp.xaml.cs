/*
 * Shows a co-authoring notice window whose popup offers preview, merge, merge with review,
 * overwrite of the local copy, or ignore, each acting on the OfficeDoc and OfficeApplication the
 * caller sets beforehand. Preview downloads the server copy next to the local file, derives an XPS
 * path from it and queues two dispatcher steps: FetchPreviewDialogData hands the document to a new
 * viewer, then CreatePreviewGUI renders the XPS and shows it. The downloaded and XPS paths are
 * kept in fields because the handler sets them and the queued steps read them later.
 * StartCloseTimerJob is optional and closes the window after 15 seconds unless the preview grid is
 * visible.
 */
using WelleRen;
using OfficeConnectUI.MSOffice;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Utility;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for Co_AuthorPopUp.xaml
    /// </summary>
    public partial class Co_AuthorPopUp : Window
    {
        #region Variables
        /// <summary>
        /// Created anew by each StartCloseTimerJob call and stopped inside its own tick handler.
        /// </summary>
        private DispatcherTimer mobjTimerClose;
        private OfficeDocument mobjOfficeDoc;
        private OfficeApplication mobjOfficeApplication;
        /// <summary>
        /// The viewer built for the current preview; CreatePreviewGUI also stores it on OfficeDoc
        /// so the next preview click can close it.
        /// </summary>
        private XPSDocumentViewer mobjXPSDocumentViewer;
        #endregion Variables

        #region Properties
        /// <summary>
        /// Property Operation
        /// </summary>
        public string Operation { get; set; }
        /// <summary>
        /// Property CoauthorName
        /// </summary>
        public string CoauthorName { get; set; }
        /// <summary>
        /// Property FileName
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Property OfficeDoc
        /// </summary>
        public OfficeDocument OfficeDoc
        {
            get { return this.mobjOfficeDoc; }
            set { this.mobjOfficeDoc = value; }
        }
        /// <summary>
        /// Property OfficeApplication
        /// </summary>
        public OfficeApplication OfficeApplication
        {
            get { return this.mobjOfficeApplication; }
            set { this.mobjOfficeApplication = value; }
        }
        #endregion Properties
        
        #region Constructor
        public Co_AuthorPopUp()
        {
            InitializeComponent();
            // The popup is opened at construction, so its content appears without waiting for the
            // Loaded event.
            this.popCoAuthor.IsOpen = true;
            this.mobjOfficeDoc = null;
        }
        #endregion Constructor

        #region Variables
        private string mstrLocalNewDownloaded = string.Empty;
        private string mstrXPSFile = string.Empty;
        #endregion Variables

        #region Delegates
        /// <summary>
        /// FetchPreviewDataDelegate
        /// </summary>
        private delegate void FetchPreviewDataDelegate();

        /// <summary>
        /// OpenPreviewUIDelegate
        /// </summary>
        private delegate void OpenPreviewUIDelegate();
        #endregion Delegates

        #region Events
        /// <summary>
        /// Image Close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.popCoAuthor.StaysOpen = false;
            this.Close();
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion Events

        #region Methods
        /// <summary>
        /// Start Close Timer Job
        /// </summary>
        public void StartCloseTimerJob()
        {
            // Each tick comes 15 seconds after the previous start, so a visible preview grid
            // delays closing in 15-second steps.
            mobjTimerClose = new DispatcherTimer();
            mobjTimerClose.Tick += new EventHandler(mobjTimerClose_Tick);
            mobjTimerClose.Interval = TimeSpan.FromSeconds(15);
            mobjTimerClose.Start();
        }

        /// <summary>
        /// mobjTimerClose_Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mobjTimerClose_Tick(object sender, EventArgs e)
        {
            // Stopping first means the restart below begins a fresh 15-second interval instead of
            // leaving the timer running during the check.
            mobjTimerClose.Stop();

            if (this.grvPreviewReview.IsVisible == false)
                CloseWindow();
            else
                mobjTimerClose.Start();
        }

        /// <summary>
        /// CloseWindow
        /// </summary>
        private void CloseWindow()
        {
            this.Close();
        }
        
        /// <summary>
        /// txtPreview_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void txtPreview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Closing the window does not clear its fields, so the queued preview steps below
                // can still read the paths and the viewer.
                this.Close();

                // If previous preview has not closed, close the current preview
                if (OfficeDoc != null && OfficeDoc.mobjXPSDocumentViewer != null)
                {
                    // Only one preview per document stays open: the viewer left by an earlier
                    // click is closed and detached before a new one is built.
                    OfficeDoc.mobjXPSDocumentViewer.Close();
                    OfficeDoc.mobjXPSDocumentViewer =  null;
                }
                
                // This wait cursor stays set until the finally block of CreatePreviewGUI resets it
                // to the arrow.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                
                mstrLocalNewDownloaded = DownLoadLatestFile();

                // Colons in the short time are replaced because they cannot appear in file names.
                // For example, "C:\Docs\Plan_NewDownloaded.docx" at "14:05" gives
                // "C:\Docs\Plan_NewDownloaded.docx14_05.XPS".
                mstrXPSFile = mstrLocalNewDownloaded + DateTime.Now.ToShortTimeString().Replace(':', '_')+ ".XPS";

                //Open XPSViewer Window
                mobjXPSDocumentViewer = new XPSDocumentViewer(mstrLocalNewDownloaded, mstrXPSFile);
                // BeginInvoke lets this handler return first. FetchPreviewDialogData then queues
                // CreatePreviewGUI, so the preview is built over two later dispatcher passes.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FetchPreviewDataDelegate(FetchPreviewDialogData));
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  txtPreview_MouseLeftButtonUp EXCEPTION STACK : " + error.Message, Utility.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// FetchPreviewDialogData
        /// </summary>
        private void FetchPreviewDialogData()
        {
            try
            {
                // The viewer needs the document before CreatePreviewGUI runs, because that step
                // calls Preview through this reference.
                mobjXPSDocumentViewer.OfficeDocument = mobjOfficeDoc;   // pass office document to XPS viewer

                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new OpenPreviewUIDelegate(CreatePreviewGUI));
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  FetchPreviewDialogData  : " + error.Message, Utility.LoggingLevel.Error);
            }
        }

        /// <summary>
        /// CreatePreviewGUI
        /// </summary>
        private void CreatePreviewGUI()
        {
            try
            {

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                string lstrFile = string.Empty;
                string lstrFileExtn = string.Empty;

                // Keeps only the part after the last backslash, for example
                // "Plan_NewDownloaded.docx".
                lstrFile = mstrLocalNewDownloaded.ToString().Trim().Substring(mstrLocalNewDownloaded.ToString().Trim().LastIndexOf('\\') + 1);
                lstrFileExtn = lstrFile.Substring(lstrFile.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                // Cuts at the last underscore to drop the "_NewDownloaded" suffix, so
                // "Plan_NewDownloaded.docx" becomes "Plan" and then "Plan.docx". Earlier
                // underscores survive, so "My_Plan" stays whole.
                lstrFile = lstrFile.Remove(lstrFile.LastIndexOf('_'));
                lstrFile = lstrFile + lstrFileExtn;
   
                mobjXPSDocumentViewer.Title = lstrFile + " - Preview";
                
                // Preview gets the same XPS path that the next line opens for reading, so it must
                // run first.
                mobjXPSDocumentViewer.OfficeDocument.Preview(mstrLocalNewDownloaded, mstrXPSFile);

                // The XpsDocument is kept on the viewer alongside its FixedDocumentSequence, which
                // the viewer displays.
                mobjXPSDocumentViewer.mobjXPSDoc = new System.Windows.Xps.Packaging.XpsDocument(mstrXPSFile, System.IO.FileAccess.Read);
                mobjXPSDocumentViewer.documentViewerPreview.Document = mobjXPSDocumentViewer.mobjXPSDoc.GetFixedDocumentSequence();
                // The page count is read after the document is assigned, so the label shows the
                // total for this preview, for example "of 12".
                mobjXPSDocumentViewer.lblPageOf.Content = "of " + mobjXPSDocumentViewer.documentViewerPreview.PageCount;
                OfficeDoc.mobjXPSDocumentViewer = mobjXPSDocumentViewer;
                
                mobjXPSDocumentViewer.Show();
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  CreatePreviewGUI  : " + error.Message, Utility.LoggingLevel.Error);
            }
            finally
            {
                // The finally block resets the cursor whether the preview succeeded or was logged
                // as a failure.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }
        
        /// <summary>
        /// Download Latest File
        /// </summary>
        /// <returns></returns>
        private string DownLoadLatestFile()
        {
            string lstrRes = string.Empty;
            Connector lobjConnector = null;
            // Only an initial value; the out argument of DownloadFile replaces it.
            int lintResCode = Convert.ToInt32(mobjOfficeDoc.mobjProperties.VersionNo);
            string lstrMessage = string.Empty;
            string lstrFileURL = string.Empty;
            string lstrFileExtn = string.Empty;
            string lstrFileName = string.Empty;

            try
            {
                
                lobjConnector = new Connector(mobjOfficeDoc.mobjProperties.objSite.URL);

                lstrFileURL = mobjOfficeDoc.mobjProperties.LocalFileURL.Trim();
                // The path is split at its last dot. For example, "C:\Docs\Plan.docx" gives
                // ".docx" and "C:\Docs\Plan", and the download target becomes
                // "C:\Docs\Plan_NewDownloaded.docx".
                lstrFileExtn = lstrFileURL.Substring(lstrFileURL.LastIndexOf(".", StringComparison.OrdinalIgnoreCase));
                lstrFileName = lstrFileURL.Remove(lstrFileURL.LastIndexOf('.'));
                lstrFileURL = lstrFileName + "_NewDownloaded" + lstrFileExtn;

                // The response text is used only in the failure log below; success is judged by
                // the absence of an exception.
                lstrRes = lobjConnector.DownloadFile(mobjOfficeDoc.mobjProperties.ShortURL, lstrFileURL, mobjOfficeDoc.mobjProperties.objSite.Cookies, out lintResCode);

                // Returns the local target path, which CreatePreviewGUI later parses for the
                // window title.
                return lstrFileURL;
            }
            catch (Exception error)
            {
                Helper.WriteToLogFile("CoAuthorPopUp.cs -  DownLoadLatestFile Response =  " + lstrRes + " EXCEPTION STACK : " + error.Message, Utility.LoggingLevel.Error);
            }
            // Any exception ends with an empty path after logging.
            return string.Empty;
        }

        /// <summary>
        /// txtMerge_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMerge_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // Without review, the merge is followed by the merge timer job and the "FenroDor"
            // ribbon tab. The review variant passes true, starts no timer and switches to the
            // "Review" tab.
            OfficeDoc.DownloadAndMerge(false, false);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            OfficeDoc.StartMergeTimerJob();
            mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        /// <summary>
        /// txtMergeReview_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMergeReview_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this.Close();
            OfficeDoc.DownloadAndMerge(true, false);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            mobjOfficeApplication.InitializeRibbonTab("Review");
        }

        /// <summary>
        /// txtIgnore_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIgnore_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignore only closes the window; the document is left unchanged.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            this.Close();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
        }

        /// <summary>
        /// txtOverwriteLocalVersion_MouseLeftButtonUp
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtOverwriteLocalVersion_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The flag is set only for the duration of OverwriteLocal, so that call can tell it
            // was started from this popup.
            OfficeDoc.mblnIspopup = true;
            OfficeDoc.OverwriteLocal(true);
            OfficeDoc.mblnIspopup = false;

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            mobjOfficeApplication.InitializeRibbonTab("FenroDor"); 
        }
        #endregion Methods
    }
}
