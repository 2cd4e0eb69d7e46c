/*
 * Ties the add-in to one Excel instance through a map from each open Workbook to its
 * ExcelDocument. Excel's workbook events keep that map, the custom task panes, the ribbon and
 * co-author sessions in step. Open loads a server file, registers it and records it in the
 * recent-file list. WorkbookOpen sends recent server files opened from Excel back through Open.
 * WorkbookBeforeSave uploads server workbooks, either inline or on a BackgroundWorker behind a
 * modal progress window. Shared flags such as mblnIsServerDocument, mblnIsOpenCalled and
 * mblnIsSaveClick carry state between these steps, so their set and reset order matters.
 */
using System;
using WelleRen;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using OfficeUtility;
using Microsoft.Office.Core;
using OfficeConnectUI.MSOffice;
using Microsoft.Office.Interop.Excel;
using System.ComponentModel;
using System.Threading;

namespace OfficeConnectUI.MSOffice
{
    public class ExcelApplication : OfficeApplication
    {

        #region Private Member
        /// <summary>
        /// The Excel instance whose events were subscribed in the constructor.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application mobjExcelApplication;
        /// <summary>
        /// Keyed by the Workbook object Excel passes to its events; every handler looks the
        /// workbook up here and ignores or skips workbooks that are not tracked.
        /// </summary>
        private Dictionary<Microsoft.Office.Interop.Excel.Workbook, ExcelDocument> mobjDocuments;

        /// <summary>
        /// Kept in a field so MergeButton_PreviewMouseLeftButtonDown can close the window that
        /// raised it.
        /// </summary>
        ErrorMessageWindow mobjErrorMessageWindow;
        /// <summary>
        /// The document being saved; set in WorkbookBeforeSave and read by the worker handlers and
        /// the merge handler, so one save at a time uses it.
        /// </summary>
        ExcelDocument mobjDocument;

        ProgressBarWindow mobjProgressBarWindow;
        /// <summary>
        /// One worker per SaveFileToCloud call; BtnCancel_Click cancels whichever worker is stored
        /// here.
        /// </summary>
        BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Folder, file name and site are passed to the worker through these fields, because DoWork
        /// reads them rather than an argument; they must be set before SaveFileToCloud runs.
        /// </summary>
        string mstrFolderID;
        string mstrFilename;
        Utility.Site mobjSite;

        #endregion

        /// <summary>
        /// Subscribes to six workbook events; the map starts empty, and AddFirstDocument registers
        /// a workbook that is already open.
        /// </summary>
        public ExcelApplication(Microsoft.Office.Interop.Excel.Application pobjExcelApplication)
        {
            mobjExcelApplication = pobjExcelApplication;
            mobjApplicationType = ApplicationType.Excel;
            mobjDocuments = new Dictionary<Microsoft.Office.Interop.Excel.Workbook, ExcelDocument>();
            mobjExcelApplication.WorkbookActivate += mobjExcelApplication_WorkbookActivate;
            mobjExcelApplication.WorkbookDeactivate += mobjExcelApplication_WorkbookDeactivate;
            mobjExcelApplication.WorkbookBeforeClose += mobjExcelApplication_WorkbookBeforeClose;
            mobjExcelApplication.WorkbookBeforeSave += mobjExcelApplication_WorkbookBeforeSave;
            mobjExcelApplication.NewWorkbook += mobjExcelAppEvent_NewWorkbook;
            mobjExcelApplication.WorkbookOpen += mobjExcelApplication_WorkbookOpen;
        }

        /// <summary>
        /// This function is used to Restart, stop or hibernate timer as per the state of the network.
        /// </summary>

        #region Public Methods

        public override void UpdateTimerStatus()
        {
            // Only documents with a timer are touched. If the network is down or online mode is
            // off, the co-author session ends and both co-author popups are closed and cleared;
            // otherwise the session is started again.
            foreach (KeyValuePair<Microsoft.Office.Interop.Excel.Workbook, ExcelDocument> loDocument in mobjDocuments)
            {
                if (loDocument.Value.mobjTimer != null)
                {
                    if (!OfficeApplication.mblnIsNetworkAvailable || !OfficeApplication.mblnIsOnlineMode)
                    {
                        loDocument.Value.EndCoAuthorSession();
                        if (loDocument.Value.mobjOpenedCo_AuthorPopup != null)
                        {
                            loDocument.Value.mobjOpenedCo_AuthorPopup.Close();
                            loDocument.Value.mobjOpenedCo_AuthorPopup = null;
                        }

                        if (loDocument.Value.mobjEditStartedCo_AuthorPopup != null)
                        {
                            loDocument.Value.mobjEditStartedCo_AuthorPopup.Close();
                            loDocument.Value.mobjEditStartedCo_AuthorPopup = null;
                        }
                    }
                    else
                    {
                        loDocument.Value.StartCoAuthorSession(false);
                    }
                }
            }
        }


         #endregion

        #region Events Handler

        /// <summary>
        /// This Event Deactivate the Custom Pane for the deactivate excel document
        /// </summary>
        /// <param name="pobjWorkBook"></param>
        private void mobjExcelApplication_WorkbookDeactivate(Microsoft.Office.Interop.Excel.Workbook pobjWorkBook)
        {
            // Local workbooks hide their pane and make the ribbon re-query its save and co-author
            // buttons. Server workbooks set mblnIsClosedFromDeactivate while their pane is hidden;
            // the flag is reset for both kinds right after, so it is true only during that hide.
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.Keys.Contains(pobjWorkBook) == true)
                {
                    if (mobjDocuments[pobjWorkBook].mblnIsServerDocument == false)
                    {
                        SetCustomTaskPaneVisibility(mobjDocuments[pobjWorkBook].mobjCustomTaskPane, false);
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                    else
                    {
                        mobjDocuments[pobjWorkBook].mblnIsClosedFromDeactivate = true;
                        SetCustomTaskPaneVisibility(mobjDocuments[pobjWorkBook].mobjCustomTaskPane, false);
                    }
                    mobjDocuments[pobjWorkBook].mblnIsClosedFromDeactivate = false;
                }
            }



        }

        /// <summary>
        /// This Event is used to create a Trigger when a active document is changed
        /// Set Visibility of the Content Pane
        /// </summary>
        /// <param name="pobjWorkBook"></param>
        private void mobjExcelApplication_WorkbookActivate(Microsoft.Office.Interop.Excel.Workbook pobjWorkBook)
        {
            // Server workbooks get back the pane visibility stored in mblnIsTaskPaneVisible and
            // the "FenroDor" tab is selected; local ones only refresh their ribbon controls.
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.ContainsKey(pobjWorkBook))
                {
                    if (!mobjDocuments[pobjWorkBook].mblnIsServerDocument)
                    {
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                    else
                    {
                        SetCustomTaskPaneVisibility(mobjDocuments[pobjWorkBook].mobjCustomTaskPane, mobjDocuments[pobjWorkBook].mblnIsTaskPaneVisible);
                        InitializeRibbonTab("FenroDor");
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");

                    }
                }
                // Runs whenever any document is tracked, even if the activated workbook is not in
                // the map.
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }

        /// <summary>
        /// This Event is use to check save and close prompt
        /// </summary>
        /// <param name="pobjWorkBook"></param>
        /// <param name="pblnCancel"></param>
        /// <summary>
        /// This Event Before close is used to create a Trigger while closing workbooks document
        /// </summary>
        /// <param name="pobjWorkBook"></param>
        /// <param name="pblnCancel"></param>

        public void mobjExcelApplication_WorkbookBeforeClose([In]Microsoft.Office.Interop.Excel.Workbook pobjWorkBook, ref bool pblnCancel)
        {
            string lstrFileName = string.Empty;
            try
            {

                // Only tracked server workbooks get the custom close flow; any other workbook only
                // refreshes the save-local button and Excel closes it normally.
                if (mobjDocuments.ContainsKey(pobjWorkBook) && mobjDocuments[pobjWorkBook].mblnIsServerDocument)
                {
                    mobjDocuments[pobjWorkBook].mobjCustomTaskPane.Visible = false;
                    if (!pobjWorkBook.Saved)
                    {
                        OnCloseMessageWindow loOnCloseMessageWindow = new OnCloseMessageWindow();
                        // Marking the workbook saved before the prompt keeps Excel from showing
                        // its own save prompt; the cancel paths set it back to false so the
                        // changes stay flagged.
                        pobjWorkBook.Saved = true;
                        bool SaveAsUI = false;
                        bool Cancel = false;
                        loOnCloseMessageWindow.txtErrorMessage.Text = "Do you want to save the changes you made to '" + mobjDocuments[pobjWorkBook].mobjProperties.FileName + "'?";
                        loOnCloseMessageWindow.ShowDialog();
                        // Three outcomes: "Save", "DontSave", and anything else, which is treated
                        // as cancelling the close.
                        if (loOnCloseMessageWindow.mstrStatus == "Save")
                        {
                            // mblnIsSaveClick makes WorkbookBeforeSave upload inline on this
                            // thread, without the progress window, so the result is in dsError
                            // when it returns. dsError is cleared first so an earlier error cannot
                            // cancel this close.
                            mblnIsSaveClick = true;
                            mobjDocuments[pobjWorkBook].dsError = null;
                            // The save handler is called directly rather than through Excel; the
                            // local SaveAsUI and Cancel values are not read afterwards.
                            mobjExcelApplication_WorkbookBeforeSave(pobjWorkBook, SaveAsUI, ref Cancel);
                            // The upload failed: the workbook stays open with its changes.
                            if (mobjDocuments[pobjWorkBook].dsError != null && Convert.ToString(mobjDocuments[pobjWorkBook].dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
                            {
                                pobjWorkBook.Saved = false;
                                // Cancelling stops Excel from closing the workbook.
                                pblnCancel = true;
                                return;
                            }
                            // While an overwrite-local action is running, the co-author session is
                            // left open and only the timer is stopped; the same rule is repeated
                            // in each close branch.
                            if (Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                            {
                                mobjDocuments[pobjWorkBook].EndCoAuthorSession();
                            }
                            else
                            {
                                if (mobjDocuments[pobjWorkBook].mobjTimer != null)
                                {
                                    mobjDocuments[pobjWorkBook].mobjTimer.Stop();
                                }
                            }
                            // Drops the mapping and hides the pane; after this the workbook is no
                            // longer known to any handler.
                            RemoveDocument(pobjWorkBook);
                        }
                        else if (loOnCloseMessageWindow.mstrStatus == "DontSave")
                        {
                            if (Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                            {
                                mobjDocuments[pobjWorkBook].EndCoAuthorSession();
                            }
                            else
                            {
                                if (mobjDocuments[pobjWorkBook].mobjTimer != null)
                                {
                                    mobjDocuments[pobjWorkBook].mobjTimer.Stop();
                                }
                            }
                            RemoveDocument(pobjWorkBook);
                        }
                        else
                        {
                            // Covers the dialog being closed without a choice: the close is
                            // cancelled and the workbook stays dirty.
                            pobjWorkBook.Saved = false;
                            pblnCancel = true;
                        }
                    }
                    else
                    {
                        // The workbook was already saved, so it is unregistered without a prompt.
                        if (mobjDocuments[pobjWorkBook].mblnIsServerDocument && Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                        {
                            mobjDocuments[pobjWorkBook].EndCoAuthorSession();
                        }
                        else
                        {
                            if (mobjDocuments[pobjWorkBook].mobjTimer != null)
                            {
                                mobjDocuments[pobjWorkBook].mobjTimer.Stop();
                            }
                        }
                        RemoveDocument(pobjWorkBook);
                    }
                }
                else
                {
                    CurrentRibbon.InvalidateControl("btnSaveLocal");
                }
            }
            catch (Exception ex)
            {
                // Only logged; pblnCancel keeps whatever value it had, so Excel continues the
                // close unless it was already cancelled.
                Utility.Helper.WriteToLogFile("OfficeApplication.cs -  mobjExcelApplication_WorkbookBeforeClose " + ex.Message, Utility.LoggingLevel.Critical);
            }
        }


        private void SaveFileToCloud()
        {
            // Installing a WindowsFormsSynchronizationContext before RunWorkerAsync makes the
            // worker post ProgressChanged and RunWorkerCompleted back to this thread, where the
            // progress window lives.
            SynchronizationContext.SetSynchronizationContext(new
                WindowsFormsSynchronizationContext());
            // Set before the worker starts so a nested BeforeSave raised during the upload skips
            // uploading again.
            mobjDocument.mblnIsSavingDocument = true;


            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();

            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;

            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            // The worker starts before the dialog is shown; ShowDialog then blocks this thread
            // until RunWorkerCompleted or the Cancel button closes the window.
            mobjBackgroundWorker.RunWorkerAsync();

            Utility.Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.Title = "Save Online";
            mobjProgressBarWindow.ShowInTaskbar = false;

            mobjProgressBarWindow.ProgressBarFileName.Text = Utility.Helper.GetSaveOnlineMessage(mstrFilename);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";

            mobjProgressBarWindow.ShowDialog();
        }


        void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets CancellationPending on the worker; the window closes at once,
            // and RunWorkerCompleted runs later when Save returns.
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintPercentage;
            long[] llngProgressData;
            llngProgressData = e.UserState as long[];
            // Passes the percentage and the long[] progress data (null if UserState is anything
            // else) to SetProgressBarStatus with the "Uploaded " prefix.
            lintPercentage = Convert.ToInt32(e.ProgressPercentage.ToString());

            SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintPercentage, llngProgressData);
        }

        void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread through the installed context; closing the window ends the
            // ShowDialog in SaveFileToCloud, and clearing the flag allows later uploads.
            mobjProgressBarWindow.Close();
            mobjDocument.mblnIsSavingDocument = false;
        }

        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the worker is passed by ref so Save can report progress
            // through it.
            mobjDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }

        /// <summary>
        /// This function is responsible for Saving file to Connect. 
        /// </summary>
        private void SaveFile(string pstrFolderID, string pstrFilename, Utility.Site pobjSite, Dispatcher pobjDispacher)
        {

            // Copies the arguments into the fields DoWork reads, then starts the background
            // upload.
            mobjDocument.mblnIsSavingDocument = true;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFilename;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }





        /// <summary>
        /// Uploads a tracked server workbook only when it is not merged, the network is up, online
        /// mode is on, and it is not a ribbon save or already saving. SaveToCloud must also be on,
        /// read from the settings file on every save. The handler never sets pblnCancel, so Excel
        /// still saves locally afterwards.
        /// </summary>
        public void mobjExcelApplication_WorkbookBeforeSave([In] Microsoft.Office.Interop.Excel.Workbook pobjWorkBook, [In] bool pblnSaveAs, [In, Out] ref bool pblnCancel)
        {
            try
            {

                Utility.Serializer objSerializer = new Utility.Serializer();
                Utility.SettingsConfig objSettingsConfig = null;
                objSettingsConfig = objSerializer.ReadSettingsConfig(Utility.Helper.GetSettingsConfigFile());

                // An untracked workbook makes this lookup throw; the catch logs it and Excel's own
                // save still proceeds.
                mobjDocument = mobjDocuments[pobjWorkBook];
                if (mobjDocument.mblnIsServerDocument && !mobjDocument.mblnIsMerged)
                {
                    if ((mblnIsNetworkAvailable) && (mblnIsOnlineMode))
                    {
                        if (mobjDocument.mblnIsSaveRibbonClicked == false && mobjDocument.mblnIsSavingDocument == false && objSettingsConfig.MOCSettings.SaveToCloud)
                        {
                            if (mobjDocument.mobjProperties != null)
                            {
                                if (mblnIsSaveClick)
                                {
                                    // This worker is handed to Save without being started and with
                                    // progress reporting off, so the upload runs on the calling
                                    // thread. This inline path is taken only when the close prompt
                                    // set mblnIsSaveClick.
                                    mobjBackgroundWorker = new BackgroundWorker();
                                    mobjBackgroundWorker.WorkerReportsProgress = false;
                                    mblnIsSaveClick = false;
                                    mobjDocument.mblnIsSavingDocument = true;
                                    mobjDocument.Save(string.Empty, mobjDocument.mobjProperties.FileName, mobjDocument.mobjProperties.objSite, ref mobjBackgroundWorker);
                                    mobjDocument.mblnIsSavingDocument = false;
                                }
                                else
                                {
                                    mblnIsSaveClick = false;
                                    mobjDocument.mblnIsSavingDocument = true;
                                    mstrFolderID = string.Empty;
                                    mstrFilename = mobjDocument.mobjProperties.FileName;
                                    mobjSite = mobjDocument.mobjProperties.objSite;
                                    // The normal path: upload in the background behind a modal
                                    // progress window; SaveFileToCloud returns only after the
                                    // window closes.
                                    SaveFileToCloud();
                                }
                            }
                            // Any status other than "200" counts as a failed upload and shows a
                            // dialog, unless the save came from the ribbon; e.g. "409" shows the
                            // Merge choice and "500" a plain error.
                            if (mobjDocument.dsError != null && Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) != "200" && mobjDocument.mblnIsSaveRibbonClicked == false)
                            {
                                mobjErrorMessageWindow = new ErrorMessageWindow();
                                Utility.Helper.CreateModalDialog(mobjErrorMessageWindow);
                                mobjErrorMessageWindow.ShowInTaskbar = false;

                                if (Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) == "409")
                                {
                                    mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                                    // The Merge click is handled here through
                                    // PreviewMouseLeftButtonDown on the exposed OK button.
                                    mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                                }
                                else
                                {
                                    mobjErrorMessageWindow.SetImageProperty("ERROR");
                                }

                                if (mobjDocument.dsError.Tables.Count > 0 && mobjDocument.dsError.Tables["UploadError"] != null && mobjDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                                {
                                    // The server's "info" text becomes the message; the fixed text
                                    // is used when no error row exists.
                                    mobjErrorMessageWindow.ErrorMessage = mobjDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();
                                }
                                else
                                {
                                    mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                                }

                                mobjErrorMessageWindow.Title = "Error";
                                mobjErrorMessageWindow.ShowDialog();
                            }

                        }
                    }
                    else if (objSettingsConfig.MOCSettings.SaveToCloud && mblnIsSaveLocalClicked == false)
                    {
                        // Offline: Excel's local save still happens, and the user is told the file
                        // was not uploaded, unless the save came from the save-local action.
                        ConnectorHelper.ShowMessage(Utility.Helper.GetOfflineMessage(pobjWorkBook.Name, pobjWorkBook.Path), "Offline Mode", "OK", "Exclamation");
                    }
                }

            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("OfficeApplication.cs -  mobjExcelApplication_WorkbookBeforeSave " + ex.Message, Utility.LoggingLevel.Critical);
            }
        }

        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                // The error is cleared and the dialog closed before merging; the merge still runs
                // if the window reference is null.
                mobjDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }

            mobjDocument.DownloadAndMerge(false, true);
        }

        /// <summary>
        /// A new workbook is registered as a local document with its timer, unless a server open is
        /// in progress; the flag is reset to false afterwards either way.
        /// </summary>
        private void mobjExcelAppEvent_NewWorkbook(Microsoft.Office.Interop.Excel.Workbook pobjWorkbook)
        {
            try
            {
                if (mblnIsServerDocument == false)
                {
                    AddDocument(pobjWorkbook, false, false, pobjWorkbook.Path, null);
                    mobjDocuments[pobjWorkbook].StartTimerJob();
                }
                mblnIsServerDocument = false;
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("OfficeApplication.cs -  mobjExcelAppEvent_NewWorkbook " + ex.Message, Utility.LoggingLevel.Critical);
            }

        }

        #region Event Declaration
        /// <summary>
        /// Workbooks opened from Excel itself, and not by Open (mblnIsOpenCalled false), are looked
        /// up by full path in the Excel recent-file list. If the entry's site name matches a
        /// configured site (trimmed, case-insensitive), Open rebuilds the workbook as a server
        /// document and a co-author session starts.
        /// </summary>
        private void mobjExcelApplication_WorkbookOpen(Microsoft.Office.Interop.Excel.Workbook pobjWorkbook)
        {
            object objMissingValue = System.Reflection.Missing.Value;
            try
            {
                if (!mblnIsOpenCalled)
                {
                    Utility.RecentFileList loRecentFileList = new Utility.RecentFileList("Excel");
                    Utility.RecentFile loRecentFile = new Utility.RecentFile();

                    loRecentFile = loRecentFileList.GetRecentFile(pobjWorkbook.FullName);

                    if (loRecentFile != null)
                    {
                        Utility.FenroDorSites loSites = new Utility.FenroDorSites();
                        Utility.Site loSite = null;
                        foreach (Utility.Site site in loSites.Sites)
                        {
                            if (site.Name.Trim().ToUpper() == loRecentFile.SiteName.Trim().ToUpper())
                            {
                                loSite = site;
                                break;
                            }
                        }

                        if (loSite != null)
                        {
                            DocumentProperties loDocumentProperty = new DocumentProperties(loRecentFile.ID, loRecentFile.FileName, loRecentFile.LocalFileURL, loRecentFile.ShortURL,
                                loRecentFile.VersionNo, loRecentFile.LastFolderID, loSite, loRecentFile.LastFolderPath, loRecentFile.LastModifiedBy, loRecentFile.LastModifiedOn, loRecentFile.Description, loRecentFile.UpdatedAt);
                            mblnIsFileFromRecentList = true;
                            Open(pobjWorkbook.FullName, loDocumentProperty);
                            // Relies on Open having registered the workbook; if it did not, the
                            // lookup throws into the catch.
                            mobjDocuments[pobjWorkbook].StartCoAuthorSession(false);
                            return;
                        }
                    }
                }

                if (!mblnIsServerDocument)
                {
                    // Sharing and sheet protection are removed with no password; a
                    // password-protected workbook makes these calls throw, which skips the
                    // registration below.
                    pobjWorkbook.UnprotectSharing(objMissingValue);
                    pobjWorkbook.Unprotect(objMissingValue);

                    mblnIsServerDocument = false;
                    AddDocument(pobjWorkbook, false, false, pobjWorkbook.Path, null);
                    mobjDocuments[pobjWorkbook].StartTimerJob();
                }
                else
                {

                    // Reached while Open is running; Open registers the workbook itself after
                    // Workbooks.Open returns.
                    InitializeRibbonTab("FenroDor");
                }
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("OfficeApplication.cs -  mobjExcelApplication_WorkbookOpen " + ex.Message, Utility.LoggingLevel.Critical);
            }
        }
        #endregion
        #endregion





        public override bool ContainsDocument(OfficeDocument pobjDocument)
        {
            // A document of another type becomes null through the as cast and is reported as not
            // contained.
            return mobjDocuments.ContainsValue(pobjDocument as ExcelDocument);
        }

        public override void AddFirstDocument()
        {
            if (mobjExcelApplication.Workbooks.Count > 0)
            {
                // Excel's Workbooks collection is 1-based, so index 1 is the first open workbook;
                // it is registered as a local document with its timer.
                AddDocument(mobjExcelApplication.Workbooks[1], false, false, mobjExcelApplication.Workbooks[1].Path, null);
                mobjDocuments[mobjExcelApplication.Workbooks[1]].StartTimerJob();
            }
        }

        #region Public Properties
        public override OfficeConnectUI.MSOffice.OfficeDocument CurrentDocument
        {
            get
            {
                // Null when Excel has no active workbook or the active one is not tracked.
                if (mobjExcelApplication.ActiveWorkbook != null && mobjDocuments.ContainsKey(mobjExcelApplication.ActiveWorkbook))
                    return mobjDocuments[mobjExcelApplication.ActiveWorkbook];
                else
                    return null;
            }
        }

        public override OfficeConnectUI.MSOffice.OfficeApplication Application
        {
            get { return this; }
        }

        public Microsoft.Office.Interop.Excel.Application ExcelApplicationObject
        {
            get { return mobjExcelApplication; }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Opens a server file in Excel, registers it as a server document and records it in the
        /// recent-file list. Both shared flags are reset in finally on every path, including the
        /// early return for a duplicate name.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties)
        {
            object missing = System.Reflection.Missing.Value;
            object True = true;
            object False = false;
            int lintMergeFlag = 0;
            int lintTaskPane = 0;

            // The current document's pane state is read before opening, so the pane can be shown
            // again on the new workbook after a merge.
            if (CurrentDocument != null)
            {
                if (CurrentDocument.mblnTaskPaneOpenOnMerge)
                {
                    lintTaskPane = 1;
                }
            }

            try
            {
                if (mobjDocuments != null)
                {
                    // The name is the text after the last backslash, e.g. "C:\Temp\Budget.xlsx"
                    // gives "Budget.xlsx"; with no backslash, LastIndexOf returns -1 and the whole
                    // string is used.
                    string fileName = pstrFileURL.Trim().Substring(pstrFileURL.Trim().LastIndexOf('\\') + 1);

                    // For a merge reopen or a recent-list reopen, any tracked workbook with the
                    // same name is dropped first so the duplicate check below does not reject the
                    // file.
                    if ((CurrentDocument != null && CurrentDocument.mblnExcelOpenMerge) || mblnIsFileFromRecentList == true)
                    {
                        if (CurrentDocument != null && CurrentDocument.mblnExcelOpenMerge)
                        {
                            lintMergeFlag = 1;
                        }
                        if (mblnIsFileFromRecentList == false)
                        {
                            CurrentDocument.mobjCustomTaskPane.Visible = false;
                        }

                        Microsoft.Office.Interop.Excel.Workbook workBook = null;
                        foreach (Microsoft.Office.Interop.Excel.Workbook loWorkBook in mobjDocuments.Keys)
                        {
                            // Reading Name on a workbook whose Excel object is no longer valid
                            // throws; such entries are skipped.
                            try
                            {
                                if (fileName.Trim().ToUpper() == loWorkBook.Name.Trim().ToUpper())
                                {
                                    workBook = loWorkBook;
                                }
                            }
                            catch (Exception)
                            { }
                        }

                        if (workBook != null)
                        {
                            mobjDocuments.Remove(workBook);
                        }
                    }

                    // Names are compared trimmed and case-insensitive; a match shows the same-name
                    // error and stops the open.
                    foreach (Microsoft.Office.Interop.Excel.Workbook loWorkBook in mobjDocuments.Keys)
                    {
                        try
                        {
                            if (fileName.Trim().ToUpper() == loWorkBook.Name.Trim().ToUpper())
                            {
                                ErrorMessageWindow objErrorMessageWindow = new ErrorMessageWindow();
                                Utility.Helper.CreateModalDialog(objErrorMessageWindow);
                                objErrorMessageWindow.ShowInTaskbar = false;
                                objErrorMessageWindow.ErrorMessage = "The document with the name '" + loWorkBook.Name + "' is already open. You cannot open two documents with the same name, even if the documents are in different folders. To open the document either close the document that's currently open, or rename one of the documents.";
                                objErrorMessageWindow.SetImageProperty("ERROR");
                                objErrorMessageWindow.Title = "Error";
                                objErrorMessageWindow.ShowDialog();

                                return;
                            }
                        }
                        catch (Exception)
                        { }
                    }

                }

                // Both flags are set before Workbooks.Open because the WorkbookOpen event fires
                // during that call. They make it skip the recent-list path and local registration
                // and only select the ribbon tab.
                mblnIsServerDocument = true;

                mblnIsOpenCalled = true;
                // ReadOnly is passed as false, so the file opens for editing.
                Microsoft.Office.Interop.Excel.Workbook loDocument = mobjExcelApplication.Workbooks.Open(pstrFileURL, missing, False, missing, missing, missing, False, missing, missing, missing, missing, True, missing, missing, missing);

                mblnIsOpenCalled = false;

                loDocument.Activate();
                // mblnIsServerDocument is still true here, so AddDocument also fills the task
                // pane.
                AddDocument(loDocument, true, mblnIsFileFromRecentList, pstrFileURL, pobjProperties);

                if (mobjDocuments.ContainsKey(loDocument))
                {
                    // The recent list is chosen by document type and receives the file name twice,
                    // as given.
                    Utility.RecentFileList loRecentFileList = new Utility.RecentFileList(CurrentDocument.GetDocumentType());
                    loRecentFileList.AddRecentFiles(pobjProperties.ID, pobjProperties.FileName,
                        pobjProperties.LocalFileURL, pobjProperties.ShortURL, pobjProperties.VersionNo,
                        pobjProperties.LastFolderID, pobjProperties.objSite.Name, pobjProperties.LastFolderPath,
                        pobjProperties.LastModifiedBy, pobjProperties.LastModifiedOn, pobjProperties.Description, pobjProperties.FileName, pobjProperties.UpdatedAt);
                    // A normal open starts the co-author session; a merge reopen or an
                    // overwrite-local action only resumes the timer, or creates it if none exists.
                    if (Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == false && lintMergeFlag == 0)
                    {
                        mobjDocuments[loDocument].StartCoAuthorSession(false);
                    }
                    else
                    {
                        if (mobjDocuments[loDocument].mobjTimer != null)
                        {
                            mobjDocuments[loDocument].mobjTimer.Start();
                        }
                        else
                        {
                            mobjDocuments[loDocument].StartTimerJob();
                        }
                    }
                    // Shows the pane again and expands the document information section after a
                    // merge reopen.
                    if (lintTaskPane == 1)
                    {
                        mobjDocuments[loDocument].mobjCustomTaskPane.Visible = true;
                        mobjDocuments[loDocument].UC_ExpanderControl.StartResizeTimerJob();
                        mobjDocuments[loDocument].UC_ExpanderControl.ExpDocumentInformation.IsExpanded = true;
                    }
                }

                if (mobjDocuments.Count > 0)
                {
                    Microsoft.Office.Interop.Excel.Workbook errorWorkBook = null;
                    // Each tracked workbook's name is logged; a workbook whose Name throws is
                    // removed, only the last one found per call.
                    foreach (Microsoft.Office.Interop.Excel.Workbook workBook in mobjDocuments.Keys)
                    {
                        try
                        {
                            if (workBook.Name.Trim() != string.Empty)
                            {
                                Utility.Helper.WriteToLogFile(workBook.Name.Trim() + " Is Open", Utility.LoggingLevel.Verbose);

                            }
                        }
                        catch (Exception)
                        {
                            errorWorkBook = workBook;
                        }
                    }
                    if (errorWorkBook != null)
                    {
                        mobjDocuments.Remove(errorWorkBook);
                    }
                }
                CurrentRibbon.InvalidateControl("tglbtnSocial");
                CurrentRibbon.InvalidateControl("btnCoAuther");
                CurrentRibbon.InvalidateControl("menuUpdate");
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
            catch (Exception ex)
            {
                // A file-format error is shown to the user as well as logged; other errors are
                // only logged.
                if (ex.Message.Trim().Contains("because the file format or file extension is not valid."))
                {
                    System.Windows.MessageBox.Show(ex.Message, "Microsoft Excel", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                Utility.Helper.WriteToLogFile("OfficeApplication.cs -ExcelApplication - Open() -" + ex.Message, Utility.LoggingLevel.Critical);
            }
            finally
            {
                // Resetting both flags makes later Excel events treat new or opened workbooks as
                // local again.
                mblnIsOpenCalled = false;
                mblnIsServerDocument = false;
            }
        }

        /// <summary>
        /// This function is responsible for Adding Document
        /// </summary>
        /// <param name="pobjDocument">Contains the Excel Workbook Object</param>
        public void AddDocument(Microsoft.Office.Interop.Excel.Workbook pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties)
        {
            // Dictionary.Add throws if the workbook is already tracked.
            ExcelDocument loDocument = new ExcelDocument(pobjDocument, pblnIsServerDocument, pblnIsFileFromRecentList, pstrFilePath, pobjProperties, this);
            mobjDocuments.Add(pobjDocument, loDocument);
            // The shared mblnIsServerDocument flag, not the parameter, decides whether task-pane
            // data is filled, so this happens only while Open is running.
            if (mblnIsServerDocument)
            {
                FillTaskPaneData(loDocument);
            }
        }
        public void RemoveDocument(Microsoft.Office.Interop.Excel.Workbook pobjDocument)
        {
            // Hides the pane only for a tracked workbook; removing an untracked one is a no-op.
            if (mobjDocuments.Keys.Contains(pobjDocument))
            {
                mobjDocuments[pobjDocument].mobjCustomTaskPane.Visible = false;
            }
            mobjDocuments.Remove(pobjDocument);

            // The ribbon is refreshed only when at most one document remains tracked.
            if (mobjDocuments.Count <= 1)
            {
                CurrentRibbon.InvalidateControl("tglbtnSocial");
                CurrentRibbon.InvalidateControl("btnCoAuther");
                CurrentRibbon.InvalidateControl("menuUpdate");
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }
        #endregion
    }
}
