/*
 * One file row in a folder listing; a double-click downloads the file and opens it. The click
 * handler reads the file ID, starts a BackgroundWorker and shows a modal progress window. On the
 * worker thread, GetFileDetails fetches the file's details with the site cookies and downloads the
 * file to the local folder for the current site and folder, passing the worker along. Progress
 * reports are formatted by OfficeApplication.SetProgressBarStatus. On completion, SetFileDetails
 * opens the file in the current Office host, or writes a startup XML file and starts the matching
 * Office program, or opens the file with its default program, or shows the download error. The
 * fields mstrFileID, mstrResponse and mobjFileProperties carry state between these steps.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using WelleRen;
using Utility;
using OfficeConnectUI.MSOffice;
using System.Data;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Media;
namespace OfficeConnectUI.UserControls
{
    /// <summary>
    /// Interaction logic for UC_OtherFilesInFolder.xaml
    /// </summary>
        public partial class UC_OtherFilesInFolder : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
        {
        
        #region Data Members
            delegate void GetFileDetailsDelegate(string pstrFileID, string pstrCookies);
            /// <summary>
            /// Created for each fetch in GetFileDetails and used again by SetFileDetails to parse
            /// the error JSON.
            /// </summary>
            Connector mobjConnector;
            DataSet mdsDownloadError;
            DataSet mdsFileDetails;
            ProgressBarWindow mobjProgressBarWindow;
            BackgroundWorker mobjBackgroundWorker;
            /// <summary>
            /// Must be set before a double-click: its site, folder and cookies drive the fetch, and
            /// its application decides where the file opens.
            /// </summary>
            public OfficeDocument OfficeDoc { get; set; }
            DocumentProperties mobjFileProperties;
            int mintVersionNo = 0;
            string mstrFileID = string.Empty;
            string strSelectedFileSize = string.Empty;
            /// <summary>
            /// Empty means the download succeeded; otherwise it holds either the cancellation text
            /// or the server's JSON describing the error.
            /// </summary>
            string mstrResponse = string.Empty;

            #endregion Data Members

            #region Constructor

            public UC_OtherFilesInFolder()
            {
                InitializeComponent();
            }

            #endregion Constructor

            #region Private Routines
            /// <summary>
            /// Get File Details
            /// </summary>
            /// <param name="pstrCookies"></param>
            private void GetFileDetails(string pstrCookies)
            {
                // Runs on the worker thread. Only the first row of the "File" table is used. A
                // null dataset, a missing table or an empty table leaves mobjFileProperties null
                // and mstrResponse empty, and SetFileDetails then reports a generic download
                // error.
                double ldblSize = 0;
                // Nothing of an earlier file is kept, so a failed fetch can't open it again.
                mobjFileProperties = null;
                mstrResponse = string.Empty;
                // The fetch always goes to the current document's site URL.
                mobjConnector = new Connector(OfficeDoc.mobjProperties.objSite.URL);
                mdsFileDetails = mobjConnector.GetFileDetails(mstrFileID, pstrCookies);
                if (mdsFileDetails != null && mdsFileDetails.Tables["File"] != null && mdsFileDetails.Tables["File"].Rows.Count > 0)
                {
                    mobjFileProperties = new DocumentProperties();
                    ldblSize = Convert.ToDouble(mdsFileDetails.Tables["File"].Rows[0]["Size"]) / Constants.UPLOAD_PACKET_SIZE;
                    strSelectedFileSize = ldblSize.ToString() + " MB";
                    mobjFileProperties.ShortURL = Convert.ToString(mdsFileDetails.Tables["File"].Rows[0]["Short_url"]);
                    mobjFileProperties.FileName = Convert.ToString(mdsFileDetails.Tables["File"].Rows[0]["FileName"]);
                    mobjFileProperties.ID = Convert.ToString(mdsFileDetails.Tables["File"].Rows[0]["ID"]);
                    mobjFileProperties.VersionNo = Convert.ToString(mdsFileDetails.Tables["File"].Rows[0]["version_no"]);
                    // The local path is the directory for the current site and folder plus the
                    // bare file name; Path.GetFileName drops any directory part in the server's
                    // name, so "a/b/Report.docx" becomes "Report.docx".
                    mobjFileProperties.LocalFileURL = Helper.GetDirectoryPath(OfficeDoc.mobjProperties.objSite.Name, OfficeDoc.mobjProperties.LastFolderID) + "\\" + Path.GetFileName(mobjFileProperties.FileName);
                    mobjFileProperties.Description = Convert.ToString(mdsFileDetails.Tables["File"].Rows[0]["description"]);
                    // Folder and site are copied from the current document, so the downloaded
                    // file's properties record the same location.
                    mobjFileProperties.LastFolderID = OfficeDoc.mobjProperties.LastFolderID;
                    mobjFileProperties.LastFolderPath = OfficeDoc.mobjProperties.LastFolderPath;
                    mobjFileProperties.objSite = OfficeDoc.mobjProperties.objSite;
                    // The worker passed by reference is the same one whose progress events and
                    // cancellation this control handles, and the returned text lands in
                    // mstrResponse for SetFileDetails.
                    mstrResponse = mobjConnector.DownloadFile(mobjFileProperties.ShortURL, mobjFileProperties.LocalFileURL, mobjFileProperties.objSite.Cookies, out mintVersionNo, ref mobjBackgroundWorker);
                }
            }

            /// <summary>
            /// Runs on the UI thread after the worker ends. Success needs an empty response and
            /// non-null properties; the type from GetFileType is then compared, ignoring case, with
            /// the host's ApplicationType name. Example: "Report.xlsx" gives "Excel", so an Excel
            /// host opens it in place, while a Word host writes Excel_StartupProps.xml and starts
            /// Excel.exe. Exceptions are logged. The finally block always closes the progress
            /// window, which also ends ShowDialog in the click handler, and restores the arrow
            /// cursor.
            /// </summary>
            private void SetFileDetails()
            {
                try
                {
                    if (mstrResponse == string.Empty && mobjFileProperties != null)
                    {
                        string lstrFileType = GetFileType(mobjFileProperties.FileName);
                        if (OfficeDoc.mobjApplication.mobjApplicationType.ToString().Trim().ToUpper() == lstrFileType.Trim().ToUpper())
                        {
                            OfficeDoc.mobjApplication.Open(mobjFileProperties.LocalFileURL, mobjFileProperties);
                        }
                        else
                        {
                            // The XML is written before the process starts and replaces any
                            // earlier file for that type.
                            WriteXMLOfficeDocumentProperties(mobjFileProperties, lstrFileType);
                            if (lstrFileType.Trim().ToUpper() == ApplicationType.Word.ToString().Trim().ToUpper())
                            {
                                Process lobjWordProcess = new Process();
                                lobjWordProcess.StartInfo.FileName = "Winword.exe";
                                lobjWordProcess.Start();
                            }
                            else if (lstrFileType.Trim().ToUpper() == ApplicationType.Excel.ToString().Trim().ToUpper())
                            {
                                Process lobjExcelProcess = new Process();
                                lobjExcelProcess.StartInfo.FileName = "Excel.exe";
                                lobjExcelProcess.Start();
                            }
                            else if (lstrFileType.Trim().ToUpper() == ApplicationType.PowerPoint.ToString().Trim().ToUpper())
                            {
                                Process lobjPPTProcess = new Process();
                                lobjPPTProcess.StartInfo.FileName = "POWERPNT.EXE";
                                lobjPPTProcess.StartInfo.UseShellExecute = false;
                                lobjPPTProcess.Start();
                            }
                            else
                            {
                                // Files of type "Other" open with the program Windows associates
                                // with their extension.
                                Process.Start(mobjFileProperties.LocalFileURL);
                            }
                        }
                    }
                    else if (mstrResponse.Trim().ToUpper() != "OPERATION CANCELLED")
                    {
                        // No server message when the details or the download failed before one came.
                        mdsDownloadError = mstrResponse == string.Empty ? new DataSet() : mobjConnector.GetDataSetFromJSON(mstrResponse, "DownloadError");
                        // This branch is reached for any non-empty response other than the
                        // cancellation text, matched after trimming and in any case. It is also
                        // reached for an empty response with null properties, because empty text
                        // is not the cancellation text.
                        ErrorMessageWindow lobjWindow = new ErrorMessageWindow();
                        // Only the "info" value of the first DownloadError row is shown; an empty
                        // dataset, a missing table or no rows falls back to the generic text.
                        if (mdsDownloadError.Tables.Count > 0 && mdsDownloadError.Tables["DownloadError"] != null && mdsDownloadError.Tables["DownloadError"].Rows.Count > 0)
                        {
                            lobjWindow.ErrorMessage = mdsDownloadError.Tables["DownloadError"].Rows[0]["info"].ToString();
                        }
                        else
                        {
                            lobjWindow.ErrorMessage = "Error in downloading file!";
                        }
                        lobjWindow.SetImageProperty("ERROR");
                        lobjWindow.ShowDialog();
                    }
                }
                catch (Exception lobjException)
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  SetFileDetails " + lobjException.Message, LoggingLevel.Error);
                }
                finally
                {
                    mobjProgressBarWindow.Close();
                    this.Cursor = Cursors.Arrow;
                }
            }

            /// <summary>
            /// Requests cancellation and closes the dialog at once. CancelAsync only sets
            /// CancellationPending, so RunWorkerCompleted, and with it SetFileDetails, still runs
            /// after GetFileDetails returns.
            /// </summary>
            private void BtnCancel_Click(object sender, RoutedEventArgs e)
            {
                mobjBackgroundWorker.CancelAsync();
                mobjProgressBarWindow.Close();
            }
            #endregion Private Routines
            #region Event Handler
            /// <summary>
            /// Only a double-click (ClickCount of 2 or more) starts a download; a single click
            /// returns before the cursor changes.
            /// </summary>
            private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                if (e.ClickCount < 2)
                {
                    return;
                }

                // The wait cursor is reset in the finally block of SetFileDetails, not here.
                this.Cursor = Cursors.Wait;

                try
                {
                    mobjProgressBarWindow = new ProgressBarWindow();
                    mobjProgressBarWindow.BtnCancel.Click += new System.Windows.RoutedEventHandler(this.BtnCancel_Click);
                    // The row's file ID comes from the label's DataContext. It must be stored
                    // before the worker starts, since GetFileDetails reads mstrFileID on the
                    // worker thread.
                    mstrFileID = Convert.ToString(lblFileName.DataContext);

                    // A new worker is made for each download. Both flags must be on, or
                    // ReportProgress and CancelAsync throw InvalidOperationException.
                    mobjBackgroundWorker = new System.ComponentModel.BackgroundWorker();
                    mobjBackgroundWorker.WorkerReportsProgress = true;
                    mobjBackgroundWorker.WorkerSupportsCancellation = true;
                    mobjBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.mobjBackgroundWorker_DoWork);
                    mobjBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.mobjBackgroundWorker_RunWorkerCompleted);
                    mobjBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.mobjBackgroundWorker_ProgressChanged);
                    // The worker starts before the dialog is shown. Its ProgressChanged and
                    // RunWorkerCompleted events are posted back to this UI thread, so they run
                    // while the modal loop of ShowDialog is pumping.
                    mobjBackgroundWorker.RunWorkerAsync();

                    Helper.CreateModalDialog(mobjProgressBarWindow);
                    mobjProgressBarWindow.ShowInTaskbar = false;
                    mobjProgressBarWindow.FileName = "Downloading " + '"' + lblFileName.Text.ToString() + '"' + ".";
                    mobjProgressBarWindow.Title = "Downloading";
                    mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                    // Blocks until SetFileDetails or the Cancel button closes the window.
                    mobjProgressBarWindow.ShowDialog();
                }
                catch (Exception lobjException)
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  Grid_MouseLeftButtonDown " + lobjException.Message, LoggingLevel.Error);
                }
            }

            /// <summary>
            /// UserState is expected to be a long array holding total then transferred, the order
            /// SetProgressBarStatus reads; any other object makes the cast yield null.
            /// </summary>
            private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                int lintProgressPercentage;
                long[] llngArrProgressData = e.UserState as Array as long[];
                lintProgressPercentage = e.ProgressPercentage;
                OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, lintProgressPercentage, llngArrProgressData);
            }
            /// <summary>
            /// This method invoke after the background worker completes file download
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // A fetch or download that threw leaves no file to open.
                if (e.Error != null)
                {
                    mobjFileProperties = null;
                }
                SetFileDetails();
            }

            /// <summary>
            /// Fetches the file details and downloads the file in the background
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                // The cookies come from the current document's site, the same site whose URL
                // GetFileDetails connects to.
                GetFileDetails(OfficeDoc.mobjProperties.objSite.Cookies);
            }

            /// <summary>
            /// Maps a file name to "Word", "Excel", "PowerPoint" or "Other", matching the
            /// ApplicationType names compared in SetFileDetails. The tests use Contains on the
            /// upper-cased extension and run Word, then Excel, then PowerPoint, so shorter patterns
            /// catch longer ones: ".DOCX" already matches ".DOC", and ".XL" catches any extension
            /// containing it, such as ".XLSB". A name with no extension gets an empty extension and
            /// returns "Other".
            /// </summary>
            private string GetFileType(string pstrFileName)
            {

                if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOC") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOCX") ||
                                    Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOCM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOTX") ||
                                    Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOTM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".DOT") ||
                                    Path.GetExtension(pstrFileName.ToUpper()).Contains(".RTF") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODT"))
                {
                    return "Word";
                }

                if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLS") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSX") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XL") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSM") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLSB") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLAM") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLTM") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLA") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLT") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLW") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLL") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLB") ||
                             Path.GetExtension(pstrFileName.ToUpper()).Contains(".XLK") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODS"))
                {
                    return "Excel";
                }

                if (Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPT") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPTX") ||
                                  Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPTM") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPSX") ||
                                  Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPS") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPSM") ||
                                  Path.GetExtension(pstrFileName.ToUpper()).Contains(".POTX") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".POT") ||
                                  Path.GetExtension(pstrFileName.ToUpper()).Contains(".ODP") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPAM") ||
                                  Path.GetExtension(pstrFileName.ToUpper()).Contains(".PPA") || Path.GetExtension(pstrFileName.ToUpper()).Contains(".POTM"))
                {
                    return "PowerPoint";
                }
                else
                {
                    return "Other";
                }
            }

            /// <summary>
            /// Serializes the properties to a file named after the type, such as
            /// "Excel_StartupProps.xml", in the application data folder. FileMode.Create replaces
            /// any earlier file, and FileShare.Read lets other processes read it while it is open.
            /// Returns true only when serialization finished; failures are logged and return false.
            /// </summary>
            private bool WriteXMLOfficeDocumentProperties(DocumentProperties pobjDocumentProperties, string pstrAppType)
            {
                XmlSerializer lobjSerializer;
                XmlSerializerNamespaces lobjNamespaces;
                TextWriter lobjTextWriter = null;
                bool lblnResult = false;

                try
                {
                    lobjSerializer = new XmlSerializer(typeof(DocumentProperties));
                    lobjNamespaces = new XmlSerializerNamespaces();
                    string lstrfilename = pstrAppType + "_StartupProps.xml";
                    lobjTextWriter = new StreamWriter(new FileStream(Helper.GetMangoSpringApplicationDataPath() + "\\" + lstrfilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                    lobjSerializer.Serialize(lobjTextWriter, pobjDocumentProperties, lobjNamespaces);
                    Helper.WriteToLogFile(Helper.GetMangoSpringApplicationDataPath() + "\\" + lstrfilename + " write success appType : " + pstrAppType, LoggingLevel.Debug);
                    lblnResult = true;
                }
                catch (Exception lobjException)
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  WriteXMLOfficeDocumentProperties " + lobjException.Message, LoggingLevel.Error);
                }
                finally
                {
                    // The writer is flushed and disposed even after an error, so the file handle
                    // is released.
                    if (lobjTextWriter != null)
                    {
                        lobjTextWriter.Flush();
                        lobjTextWriter.Dispose();
                        lobjTextWriter.Close();
                    }
                }

                return lblnResult;
            }

            /// <summary>
            /// Hover highlight: the row turns light gray on enter and transparent again on leave.
            /// </summary>
            private void UserControl_MouseEnter(object sender, MouseEventArgs e)
            {
                this.Background = Brushes.LightGray;
            }

            private void UserControl_MouseLeave(object sender, MouseEventArgs e)
            {
                this.Background = Brushes.Transparent;
            }
            #endregion Event Handler
    }
}
