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
            Connector mobjConnector;
            DataSet mdsDownloadError;
            DataSet ldtsFileDetails;
            ProgressBarWindow mobjProgressBarWindow;
            BackgroundWorker lobjBackgroundWorker;
            public OfficeDocument OfficeDocumentFild { get; set; }
            DocumentProperties lobjProperties;
            int lintVersionNo = 0;
            string mstrFileID = string.Empty;
            string strSelectedFileSize = string.Empty;
            string lstrResponse = string.Empty;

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
                double ldblSize = 0;
                // Nothing of an earlier file is kept, so a failed fetch can't open it again.
                lobjProperties = null;
                lstrResponse = string.Empty;
                mobjConnector = new Connector(OfficeDocumentFild.mobjProperties.objSite.URL);
                ldtsFileDetails = mobjConnector.GetFileDetails(mstrFileID, pstrCookies);
                if (ldtsFileDetails != null && ldtsFileDetails.Tables["File"] != null && ldtsFileDetails.Tables["File"].Rows.Count > 0)
                {
                    lobjProperties = new DocumentProperties();
                    ldblSize = Convert.ToDouble(ldtsFileDetails.Tables["File"].Rows[0]["Size"]) / Constants.UPLOAD_PACKET_SIZE;
                    strSelectedFileSize = ldblSize.ToString() + " MB";
                    lobjProperties.ShortURL = Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["Short_url"]);
                    lobjProperties.FileName = Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["FileName"]);
                    lobjProperties.ID = Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["ID"]);
                    lobjProperties.VersionNo = Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["version_no"]);
                    lobjProperties.LocalFileURL = Helper.GetDirectoryPath(OfficeDocumentFild.mobjProperties.objSite.Name, OfficeDocumentFild.mobjProperties.LastFolderID) + "\\" + Path.GetFileName(lobjProperties.FileName);
                    lobjProperties.Description = Convert.ToString(ldtsFileDetails.Tables["File"].Rows[0]["description"]);
                    lobjProperties.LastFolderID = OfficeDocumentFild.mobjProperties.LastFolderID;
                    lobjProperties.LastFolderPath = OfficeDocumentFild.mobjProperties.LastFolderPath;
                    lobjProperties.objSite = OfficeDocumentFild.mobjProperties.objSite;
                    lstrResponse = mobjConnector.DownloadFile(lobjProperties.ShortURL, lobjProperties.LocalFileURL, lobjProperties.objSite.Cookies, out lintVersionNo, ref lobjBackgroundWorker);
                }
            }

            private void SetFileDetails()
            {
                try
                {
                    if (lstrResponse == string.Empty && lobjProperties != null)
                    {
                        string lstrFileType = GetFileType(lobjProperties.FileName);
                        if (OfficeDocumentFild.mobjApplication.mobjApplicationType.ToString().Trim().ToUpper() == lstrFileType.Trim().ToUpper())
                        {
                            OfficeDocumentFild.mobjApplication.Open(lobjProperties.LocalFileURL, lobjProperties);
                        }
                        else
                        {
                            WriteXMLOfficeDocumentProperties(lobjProperties, lstrFileType);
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
                                Process.Start(lobjProperties.LocalFileURL);
                            }
                        }
                    }
                    else if (lstrResponse.Trim().ToUpper() != "OPERATION CANCELLED")
                    {
                        // No server message when the details or the download failed before one came.
                        mdsDownloadError = lstrResponse == string.Empty ? new DataSet() : mobjConnector.GetDataSetFromJSON(lstrResponse, "DownloadError");
                        ErrorMessageWindow lobjWindow = new ErrorMessageWindow();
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

            private void BtnCancel_Click(object sender, RoutedEventArgs e)
            {
                lobjBackgroundWorker.CancelAsync();
                mobjProgressBarWindow.Close();
            }
            #endregion Private Routines
            #region Event Handler
            private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                if (e.ClickCount < 2)
                {
                    return;
                }

                this.Cursor = Cursors.Wait;

                try
                {
                    mobjProgressBarWindow = new ProgressBarWindow();
                    mobjProgressBarWindow.BtnCancel.Click += new System.Windows.RoutedEventHandler(this.BtnCancel_Click);
                    mstrFileID = Convert.ToString(lblSiteName.DataContext);

                    lobjBackgroundWorker = new System.ComponentModel.BackgroundWorker();
                    lobjBackgroundWorker.WorkerReportsProgress = true;
                    lobjBackgroundWorker.WorkerSupportsCancellation = true;
                    lobjBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.lobjBackgroundWorker_DoWork);
                    lobjBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.lobjBackgroundWorker_RunWorkerCompleted);
                    lobjBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.lobjBackgroundWorker_ProgressChanged);
                    lobjBackgroundWorker.RunWorkerAsync();

                    Helper.CreateModalDialog(mobjProgressBarWindow);
                    mobjProgressBarWindow.ShowInTaskbar = false;
                    mobjProgressBarWindow.FileName = "Downloading " + '"' + lblSiteName.Text.ToString() + '"' + ".";
                    mobjProgressBarWindow.Title = "Downloading";
                    mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
                    mobjProgressBarWindow.ShowDialog();
                }
                catch (Exception lobjException)
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  Grid_MouseLeftButtonDown " + lobjException.Message, LoggingLevel.Error);
                }
            }

            private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                int pintProgressPercentage;
                long[] plngArrProgressData = e.UserState as Array as long[];
                pintProgressPercentage = Convert.ToInt32(e.ProgressPercentage.ToString());
                OfficeApplication.SetProgressBarStatus("Downloaded ", mobjProgressBarWindow, pintProgressPercentage, plngArrProgressData);
            }
            /// <summary>
            /// This method invoke after the background worker completes file download
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                // A fetch or download that threw leaves no file to open.
                if (e.Error != null)
                {
                    lobjProperties = null;
                }
                SetFileDetails();
            }

            /// <summary>
            /// Fetches the file details and downloads the file in the background
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                GetFileDetails(OfficeDocumentFild.mobjProperties.objSite.Cookies);
            }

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

            private bool WriteXMLOfficeDocumentProperties(DocumentProperties pobjDocumentProperties, string lobjAppType)
            {
                XmlSerializer lobjSerializer;
                XmlSerializerNamespaces lobjNamespaces;
                TextWriter lobjTextWriter = null;
                bool lblnResult = false;

                try
                {
                    lobjSerializer = new XmlSerializer(typeof(DocumentProperties));
                    lobjNamespaces = new XmlSerializerNamespaces();
                    string lstrfilename = lobjAppType + "_StartupProps.xml";
                    lobjTextWriter = new StreamWriter(new FileStream(Helper.GetMangoSpringApplicationDataPath() + "\\" + lstrfilename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                    lobjSerializer.Serialize(lobjTextWriter, pobjDocumentProperties, lobjNamespaces);
                    Helper.WriteToLogFile(Helper.GetMangoSpringApplicationDataPath() + "\\" + lstrfilename + " write success appType : " + lobjAppType, LoggingLevel.Debug);
                    lblnResult = true;
                }
                catch (Exception lobjException)
                {
                    Helper.WriteToLogFile("UC_OtherFilesInFolder.cs -  WriteXMLOfficeDocumentProperties " + lobjException.Message, LoggingLevel.Error);
                }
                finally
                {
                    if (lobjTextWriter != null)
                    {
                        lobjTextWriter.Flush();
                        lobjTextWriter.Dispose();
                        lobjTextWriter.Close();
                    }
                }

                return lblnResult;
            }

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
