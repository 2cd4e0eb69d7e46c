/*
 * Tracks PowerPoint presentations in a dictionary keyed by the presentation object, wrapping each
 * one in a PowerPointDocument, and reacts to the host's open, new, close, save and window events.
 * Open loads a server file after setting inherited flags that the PresentationOpen and
 * AfterPresentationOpen handlers read while the host opens it, and its finally block clears them
 * again. Files reopened from the recent list are matched to a configured site and tracked as
 * server documents. Saving a server document either calls the document's Save directly or runs it
 * on a BackgroundWorker behind a modal progress window. Upload errors open a window offering merge
 * or overwrite, and ribbon controls are invalidated whenever tracking or visibility changes.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using OfficeConnectUI.MSOffice;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Utility;

namespace OfficeConnectUI.MSOffice
{
    public class PowerPointApplication : OfficeApplication
    {
        #region "Declarations "

        public Microsoft.Office.Interop.PowerPoint.Application mobjPowerPointApplication;
        /// <summary>
        /// Maps each tracked presentation object to its PowerPointDocument wrapper; most handlers
        /// check this dictionary first and ignore presentations not in it.
        /// </summary>
        private Dictionary<Presentation, PowerPointDocument> mobjDocuments;
        private ErrorMessageWindow mobjErrorMessageWindow;

        /// <summary>
        /// Open sets this before the file is opened. AfterPresentationOpen reads it, marks the
        /// wrapper as a server document and clears it, and Open's finally block clears it as well.
        /// </summary>
        public bool mblnOpenedServerDoc;
        /// <summary>
        /// Holds the properties passed to Open so AfterPresentationOpen can attach them to a
        /// wrapper that has none; it is cleared together with mblnOpenedServerDoc.
        /// </summary>
        private DocumentProperties mobjPPTProperties;
        bool lblnIsServerDocSave = false;
        /// <summary>
        /// The wrapper whose save PresentationSave handled last. SaveFileToCloud, the worker
        /// handlers and the merge and overwrite buttons all act on it, so it must be set before any
        /// of them run.
        /// </summary>
        private PowerPointDocument mobjDocument;

        //For save online
        private WelleRen.ProgressBarWindow mobjProgressBarWindow;
        /// <summary>
        /// Recreated for each upload; DoWork hands it by reference to the document's Save.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Upload target for the background worker: SaveFile and PresentationSave fill these three
        /// fields before SaveFileToCloud starts the worker, and DoWork reads them.
        /// </summary>
        string mstrFolderID = string.Empty;
        string mstrFilename = string.Empty;
        Site mobjSite = null;
        #endregion
        /// <summary>
        /// Tracking starts empty; presentations enter the dictionary through these event handlers
        /// or through AddFirstDocument, Open and AddDocument.
        /// </summary>
        public PowerPointApplication(Microsoft.Office.Interop.PowerPoint.Application pobjPowerPointApplication)
        {
            mobjPowerPointApplication = pobjPowerPointApplication;
            mobjApplicationType = ApplicationType.PowerPoint;
            mobjDocuments = new Dictionary<Presentation, PowerPointDocument>();
            mobjPowerPointApplication.AfterPresentationOpen += mobjPowerPointApplication_AfterPresentationOpen;
            mobjPowerPointApplication.PresentationOpen += mobjPowerPointApplication_PresentationOpen;
            mobjPowerPointApplication.AfterNewPresentation += mobjPowerPointApplication_AfterNewPresentation;
            mobjPowerPointApplication.PresentationClose += mobjPowerPointApplication_PresentationClose;
            mobjPowerPointApplication.PresentationSave += mobjPowerPointApplication_PresentationSave;
            mobjPowerPointApplication.WindowActivate += mobjPowerPointApplication_WindowActivate;
            mobjPowerPointApplication.WindowDeactivate += mobjPowerPointApplication_WindowDeactivate;
        }
        #region "Methods "
        /// <summary>
        /// Runs after the host has opened a file and acts only on presentations already tracked.
        /// For a file opened through Open, it uses the one-shot mblnOpenedServerDoc flag and the
        /// stashed properties to mark the wrapper as a server document. For a file reopened from
        /// the recent list, it starts the merge timer and a co-author session unless a preview is
        /// being shown.
        /// </summary>
        private void mobjPowerPointApplication_AfterPresentationOpen(Presentation Pres)
        {
            try
            {
                if (mobjDocuments.ContainsKey(Pres))
                {
                    if (!mblnIsFileFromRecentList)
                    {
                        if (mblnOpenedServerDoc)
                        {
                            if (!mobjDocuments[Pres].mblnIsServerDocument)
                            {
                                mobjDocuments[Pres].mblnIsServerDocument = true;
                                // These ribbon controls depend on whether the active document is a
                                // server document, so they are asked to re-query their state.
                                CurrentRibbon.InvalidateControl("tglbtnSocial");
                                CurrentRibbon.InvalidateControl("btnCoAuther");
                                CurrentRibbon.InvalidateControl("menuUpdate");
                            }

                            if (mobjDocuments[Pres].mobjProperties == null)
                            {
                                mobjDocuments[Pres].mobjProperties = mobjPPTProperties;
                            }

                            // Both values serve a single open, so they are cleared once consumed
                            // and a later open does not inherit them.
                            mblnOpenedServerDoc = false;
                            mobjPPTProperties = null;
                        }
                    }
                    else
                    {
                        if (mobjDocuments[Pres].mblnIsServerDocument && !Helper.mblnIsPreviewDocument)
                        {
                            mobjDocuments[Pres].StartMergeTimerJob();
                            mobjDocuments[Pres].StartCoAuthorSession(false);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("mobjPowerPointApplication_AfterPresentationOpen " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                // The finally block runs even if the try block threw, so a recent-list server
                // document still gets its merge timer; on the normal path StartMergeTimerJob is
                // reached from both the try block and here.
                if (mblnIsFileFromRecentList)
                {
                    if (mobjDocuments.ContainsKey(Pres))
                    {
                        if (mobjDocuments[Pres].mblnIsServerDocument && !Helper.mblnIsPreviewDocument)
                        {
                            mobjDocuments[Pres].StartMergeTimerJob();
                        }
                    }
                }
            }
        }
       /// <summary>
       /// Reacts to a change in network or online mode. Only wrappers that already have a timer are
       /// touched: when the network is missing or online mode is off, their co-author session ends
       /// and any open co-author popups are closed and released; otherwise the session is started
       /// again.
       /// </summary>
       public override void UpdateTimerStatus()
        {
            foreach (KeyValuePair<Presentation, PowerPointDocument> loDocs in mobjDocuments)
            {            
                if (loDocs.Value.mobjTimer != null)
                {
                    if (!OfficeApplication.mblnIsNetworkAvailable || !OfficeApplication.mblnIsOnlineMode)
                    {
                        loDocs.Value.EndCoAuthorSession();
                        if (loDocs.Value.mobjOpenedCo_AuthorPopup != null)
                        {
                            loDocs.Value.mobjOpenedCo_AuthorPopup.Close();
                            // Clearing the reference after Close lets the next check see that no
                            // popup is open.
                            loDocs.Value.mobjOpenedCo_AuthorPopup = null;
                        }
                        if (loDocs.Value.mobjEditStartedCo_AuthorPopup != null)
                        {
                            loDocs.Value.mobjEditStartedCo_AuthorPopup.Close();
                            loDocs.Value.mobjEditStartedCo_AuthorPopup = null;
                        }
                    }
                    else
                    {
                        loDocs.Value.StartCoAuthorSession(false);
                    }
                }
            }
        }

        /// <summary>
        /// For a local document, hides its task pane and refreshes the ribbon controls tied to the
        /// active document. For a server document, the pane is hidden only when
        /// Helper.mblnIsPowerpoint2007 is set, and WindowActivate shows it again.
        /// </summary>
        private void mobjPowerPointApplication_WindowDeactivate(Presentation pobjPresentation, DocumentWindow Wn)
        {
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.Keys.Contains(pobjPresentation))
                {
                    if (!mobjDocuments[pobjPresentation].mblnIsServerDocument)
                    {
                        SetCustomTaskPaneVisibility(mobjDocuments[pobjPresentation].mobjCustomTaskPane, false);
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                    else
                    {
                        if (Helper.mblnIsPowerpoint2007)
                        {
                            // The flag is raised only for the duration of the
                            // SetCustomTaskPaneVisibility call; the statement after this branch
                            // clears it for local and server documents alike.
                            mobjDocuments[pobjPresentation].mblnIsClosedFromDeactivate = true;
                            SetCustomTaskPaneVisibility(mobjDocuments[pobjPresentation].mobjCustomTaskPane, false);
                        }
                    }
                    mobjDocuments[pobjPresentation].mblnIsClosedFromDeactivate = false;
                }
            }
        }

        /// <summary>
        /// Refreshes ribbon state for the window that gained focus. When
        /// Helper.mblnIsPowerpoint2007 is set, a server document's task pane is restored to its
        /// recorded visibility and InitializeRibbonTab is called with FenroDor, undoing what
        /// WindowDeactivate hid.
        /// </summary>
        private void mobjPowerPointApplication_WindowActivate(Presentation pobjPresentation, DocumentWindow Wn)
        {
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.ContainsKey(pobjPresentation))
                {
                    if (!mobjDocuments[pobjPresentation].mblnIsServerDocument)
                    {
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                    else
                    {
                        if (Helper.mblnIsPowerpoint2007)
                        {
                            SetCustomTaskPaneVisibility(mobjDocuments[pobjPresentation].mobjCustomTaskPane, mobjDocuments[pobjPresentation].mblnIsTaskPaneVisible);
                            InitializeRibbonTab("FenroDor");
                            CurrentRibbon.InvalidateControl("tglbtnSocial");
                            CurrentRibbon.InvalidateControl("btnCoAuther");
                            CurrentRibbon.InvalidateControl("menuUpdate");
                        }
                        else
                        {
                            CurrentRibbon.InvalidateControl("tglbtnSocial");
                            CurrentRibbon.InvalidateControl("btnCoAuther");
                            CurrentRibbon.InvalidateControl("menuUpdate");
                        }
                    }
                }
                // btnSaveLocal is refreshed whenever anything is tracked, even if the activated
                // presentation itself is not.
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }
        /// <summary>
        /// Handles the closing of tracked presentations. An unsaved server document gets this
        /// class's own save prompt; after that its co-author session ends, or only its timer stops
        /// during the overwrite-local ribbon action, and it leaves the dictionary. A local document
        /// stays tracked; only btnSaveLocal is refreshed and alerts are set back to all.
        /// </summary>
        public void mobjPowerPointApplication_PresentationClose([In] Presentation pobjPresentation)
        {
            try
            {
                if (mobjDocuments.ContainsKey(pobjPresentation))
                {
                    if (mobjDocuments[pobjPresentation].mblnIsServerDocument)
                    {
                        // The pane is hidden before any branch below, including the one in which
                        // the presentation stays tracked.
                        mobjDocuments[pobjPresentation].mobjCustomTaskPane.Visible = false;
                        if (pobjPresentation.Saved == MsoTriState.msoFalse)
                        {                      
                            OnCloseMessageWindow loWindow = new OnCloseMessageWindow();
                            // The presentation is marked saved before the prompt and set back to
                            // unsaved if the prompt ends with neither Save nor DontSave; the
                            // prompt's answer, not this flag, decides whether a save happens.
                            pobjPresentation.Saved = MsoTriState.msoTrue;
                            loWindow.txtErrorMessage.Text = "Do you want to save the changes you made to '" + mobjDocuments[pobjPresentation].mobjProperties.FileName + "'?";
                            loWindow.ShowDialog();
                            if (loWindow.mstrStatus == "Save")
                            {
                                // mblnIsSaveClick makes PresentationSave call the document's Save
                                // directly instead of showing the progress window, and
                                // PresentationSave resets it.
                                mblnIsSaveClick = true;
                                if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                                {
                                    mobjDocuments[pobjPresentation].EndCoAuthorSession();
                                }
                                else
                                {
                                    if (mobjDocuments[pobjPresentation].mobjTimer != null)
                                    {
                                        mobjDocuments[pobjPresentation].mobjTimer.Stop();
                                    }
                                }
                                // The save handler is called directly and before RemoveDocument,
                                // because its dictionary lookup needs the wrapper still tracked.
                                mobjPowerPointApplication_PresentationSave(pobjPresentation);
                                RemoveDocument(pobjPresentation);

                            }
                            else if (loWindow.mstrStatus == "DontSave")
                            {
                                if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                                {
                                    mobjDocuments[pobjPresentation].EndCoAuthorSession();
                                }
                                else
                                {
                                    if (mobjDocuments[pobjPresentation].mobjTimer != null)
                                    {
                                        mobjDocuments[pobjPresentation].mobjTimer.Stop();
                                    }
                                }
                                RemoveDocument(pobjPresentation);
                            }
                            else
                            {
                                // Any answer other than Save or DontSave keeps the presentation
                                // tracked and unsaved and turns the host's alerts off.
                                pobjPresentation.Saved = MsoTriState.msoFalse;
                                mobjPowerPointApplication.DisplayAlerts = PpAlertLevel.ppAlertsNone;
                            }
                        }
                        else
                        {
                            if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                            {

                                // Preview documents skip EndCoAuthorSession but are still removed
                                // below.
                                if (!Helper.mblnIsPreviewDocument)
                                {
                                    mobjDocuments[pobjPresentation].EndCoAuthorSession();
                                }
                            }
                            else
                            {
                                if (mobjDocuments[pobjPresentation].mobjTimer != null)
                                {
                                    mobjDocuments[pobjPresentation].mobjTimer.Stop();
                                }
                            }
                            RemoveDocument(pobjPresentation);
                        }
                    }
                    else
                    {
                        // Local documents are not removed from the dictionary on close.
                        CurrentRibbon.InvalidateControl("btnSaveLocal");
                        mobjPowerPointApplication.DisplayAlerts = PpAlertLevel.ppAlertsAll;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjPowerPointApplication_PresentationClose " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Stores the upload target in the fields shared with the worker, then runs the same
        /// progress-window upload that PresentationSave uses; mobjDocument must already point at
        /// the document to upload.
        /// </summary>
        private void SaveFile(string pstrFolderID, string pstrFilename, Site pobjSite)
        {
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFilename;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }

        /// <summary>
        /// Uploads mobjDocument on a BackgroundWorker while a modal progress window is shown. A
        /// WindowsFormsSynchronizationContext is installed on the calling thread first, because
        /// BackgroundWorker captures the current context at RunWorkerAsync and raises
        /// ProgressChanged and RunWorkerCompleted through it. ShowDialog then pumps messages, so
        /// those events reach this thread while the window is open.
        /// </summary>
        private void SaveFileToCloud()
        {
            // SynchronizationContext
            SynchronizationContext.SetSynchronizationContext(new
                System.Windows.Forms.WindowsFormsSynchronizationContext());

            // mblnIsSavingDocument stays true until RunWorkerCompleted, so PresentationSave
            // ignores further save events during the upload.
            mobjDocument.mblnIsSavingDocument = true;
            mobjProgressBarWindow = new WelleRen.ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += BtnCancel_Click;

            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += mobjBackgroundWorker_DoWork;
            mobjBackgroundWorker.RunWorkerCompleted += mobjBackgroundWorker_RunWorkerCompleted;
            mobjBackgroundWorker.ProgressChanged += mobjBackgroundWorker_ProgressChanged;
            // The worker starts before ShowDialog because ShowDialog blocks until
            // RunWorkerCompleted or the cancel button closes the window.
            mobjBackgroundWorker.RunWorkerAsync();

            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.Title = "Save Online";
            mobjProgressBarWindow.ShowInTaskbar = false;
            mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(this.mstrFilename);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            mobjProgressBarWindow.ShowDialog();
        }
        /// <summary>
        /// CancelAsync only sets CancellationPending on the worker; whether the upload stops
        /// depends on the document's Save, which receives the worker. Closing the window lets
        /// ShowDialog in SaveFileToCloud return.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintProgress;
            // UserState should carry a long array for the size display; any other object becomes
            // null through the as cast.
            long[] llngTransferredSize = e.UserState as long[];
            // The percentage is already an int, and the round trip through a string leaves it
            // unchanged.
            lintProgress = Convert.ToInt32(e.ProgressPercentage.ToString());

            SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintProgress, llngTransferredSize);
        }
        /// <summary>
        /// Runs on the thread that started the worker, whether the upload finished, failed or was
        /// cancelled, and clears the in-progress flag so later saves are handled again.
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mobjProgressBarWindow.Close();
            mobjDocument.mblnIsSavingDocument = false;
        }
        /// <summary>
        /// Runs on a pool thread and reads the target fields filled before the worker started; the
        /// worker goes to Save by reference so Save can use it.
        /// </summary>
        private void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            mobjDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }

        /// <summary>
        /// Uploads a server document when the host saves it. This needs the network to be
        /// available, online mode on, SaveToCloud enabled in the settings file, no ribbon save or
        /// upload already running, and properties on the document. When offline, it shows an
        /// offline notice instead. A failed upload, read from the UploadError table, opens an error
        /// window.
        /// </summary>
        public void mobjPowerPointApplication_PresentationSave(Presentation pobjPresentation)
        {
            try
            {
                Serializer loSerializer = new Serializer();
                SettingsConfig loSettings = null;
                loSettings = loSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                // A presentation missing from the dictionary makes this indexer throw
                // KeyNotFoundException, which the catch logs, and nothing is saved.
                mobjDocument = mobjDocuments[pobjPresentation];
                if (mobjDocument.mblnIsServerDocument)
                {
                    if (OfficeApplication.mblnIsNetworkAvailable && OfficeApplication.mblnIsOnlineMode)
                    {

                        if (!mobjDocument.mblnIsSaveRibbonClicked && !mobjDocument.mblnIsSavingDocument)
                        {
                            if (loSettings.MOCSettings.SaveToCloud)
                            {
                                if (mobjDocument.mobjProperties != null)
                                {
                                    // When set by the close prompt, the upload runs synchronously
                                    // on this thread with a fresh worker that reports no progress,
                                    // and no progress window is shown.
                                    if (mblnIsSaveClick)
                                    {
                                        mobjBackgroundWorker = new BackgroundWorker();
                                        mobjBackgroundWorker.WorkerReportsProgress = false;
                                        mblnIsSaveClick = false;
                                        mobjDocument.mblnIsSavingDocument = true;
                                        mobjDocument.Save(string.Empty, mobjDocument.mobjProperties.FileName, mobjDocument.mobjProperties.objSite, ref mobjBackgroundWorker);
                                    }
                                    else
                                    {
                                        // Otherwise the upload goes through SaveFileToCloud and
                                        // its progress window; the target fields are filled first
                                        // because DoWork reads them.
                                        mblnIsSaveClick = false;
                                        mobjDocument.mblnIsSavingDocument = true;

                                        mstrFolderID = string.Empty;
                                        mstrFilename = mobjDocument.mobjProperties.FileName;
                                        mobjSite = mobjDocument.mobjProperties.objSite;
                                        SaveFileToCloud();
                                    }

                                }

                                // The first row of the UploadError table decides the outcome:
                                // status "200" shows nothing, and any other status opens the error
                                // window unless a ribbon save is running. A missing or empty table
                                // makes this check throw, which ends in the catch.
                                if (mobjDocument.dsError != null && Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
                                {
                                    if (!mobjDocument.mblnIsSaveRibbonClicked)
                                    {
                                        mobjErrorMessageWindow = new ErrorMessageWindow();
                                        Helper.CreateModalDialog(mobjErrorMessageWindow);
                                        mobjErrorMessageWindow.ShowInTaskbar = false;
                                        // Status "409" adds an action to MergeButton: when
                                        // Helper.mblnIsPowerpoint2007 is set it calls the
                                        // overwrite handler, otherwise the merge handler; other
                                        // statuses show a plain error.
                                        if (Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) == "409")
                                        {
                                            if (Helper.mblnIsPowerpoint2007)
                                            {
                                                mobjErrorMessageWindow.SetImageProperty("ERROR-OVERWRITE-LOCAL");
                                                mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OverwriteButton_PreviewMouseLeftButtonDown);
                                            }
                                            else
                                            {
                                                mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                                                mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                                            }
                                        }
                                        else
                                        {
                                            mobjErrorMessageWindow.SetImageProperty("ERROR");
                                        }
                                        // The message comes from the info column of the first
                                        // UploadError row when the table has rows, and is a
                                        // generic text otherwise.
                                        if (mobjDocument.dsError.Tables.Count > 0 && mobjDocument.dsError.Tables["UploadError"] != null && mobjDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                                        {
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
                        }

                    }
                    else
                    {
                        // The offline notice is skipped when mblnIsSaveLocalClicked is set or
                        // cloud saving is off, and the message result is not read.
                        if (loSettings.MOCSettings.SaveToCloud && !mblnIsSaveLocalClicked)
                        {
                            ConnectorHelper.ShowMessage(Helper.GetOfflineMessage(pobjPresentation.Name, pobjPresentation.Path), "Offline Mode", "OK", "Exclamation", null);
                        }
                    }
                
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjPowerPointApplication_PresentationBeforeSave " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Clears the stored upload error so a later save does not report it again, closes the
        /// error window and calls OverwriteLocal(true). It acts on mobjDocument, the document of
        /// the save handled last.
        /// </summary>
        public void OverwriteButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                mobjDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            mobjDocument.OverwriteLocal(true);
        }
        /// <summary>
        /// Works like the overwrite handler but calls DownloadAndMerge(false, true) on
        /// mobjDocument; for each error window only one of the two handlers is attached to
        /// MergeButton.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                mobjDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            mobjDocument.DownloadAndMerge(false, true);
        }

        /// <summary>
        /// A presentation created while no server open is pending is tracked as a local document,
        /// with its Path as the file path, and its timer job is started. The inherited flag is
        /// cleared afterwards, so the next event starts from false.
        /// </summary>
        private void mobjPowerPointApplication_AfterNewPresentation(Presentation pobjPresentation)
        {

            try
            {
                if (!mblnIsServerDocument)
                {
                    AddDocument(pobjPresentation, false, false, pobjPresentation.Path, null);
                    mobjDocuments[pobjPresentation].StartTimerJob();

                }
                mblnIsServerDocument = false;
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - mobjPowerPointApplication_AfterNewPresentation() -" + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Raised while the host opens a file, before AfterPresentationOpen. When the open did not
        /// come from Open and is not a preview, the file's full name is looked up in the
        /// recent-file list kept for PowerPoint. A match whose site is still configured is tracked
        /// as a server document, with properties rebuilt from the recent entry; any other file is
        /// tracked as a local document with a timer job.
        /// </summary>
        private void mobjPowerPointApplication_PresentationOpen(Presentation pobjPresentation)
        {
            try
            {
                if (!mblnIsOpenCalled)
                {
                    if (!Helper.mblnIsPreviewDocument)
                    {
                        InitializeRibbonTab("Home");
                        RecentFileList loRecentFileList = new RecentFileList("PowerPoint");
                        RecentFile loRecentFile = new RecentFile();
                        loRecentFile = loRecentFileList.GetRecentFile(pobjPresentation.FullName);
                        if (loRecentFile != null)
                        {
                            FenroDorSites loSites = new FenroDorSites();
                            Site loSite = null;
                            foreach (Site loSiteItem in loSites.Sites)
                            {
                                // Site names match after trimming and upper-casing, so " Team "
                                // equals "TEAM", and the first match wins.
                                if (loSiteItem.Name.Trim().ToUpper() == loRecentFile.SiteName.Trim().ToUpper())
                                {
                                    loSite = loSiteItem;
                                    break;
                                }
                            }

                            if (loSite != null)
                            {
                                // Drops a stale entry with the same full name. This only acts if
                                // mblnIsFileFromRecentList is already set from an earlier
                                // recent-list open, because the flag is set just below.
                                ResetDocumentCollectionForFilesFromRecent(pobjPresentation.FullName.Trim());
                                DocumentProperties loProperties = new DocumentProperties(loRecentFile.ID, loRecentFile.FileName, loRecentFile.LocalFileURL, loRecentFile.ShortURL, loRecentFile.VersionNo, loRecentFile.LastFolderID, loSite, loRecentFile.LastFolderPath, loRecentFile.LastModifiedBy, loRecentFile.LastModifiedOn, loRecentFile.Description, loRecentFile.UpdatedAt);
                                mblnIsFileFromRecentList = true;
                                // Setting mblnIsServerDocument before AddDocument makes
                                // AddDocument fill the task pane, and makes the branch below call
                                // InitializeRibbonTab with FenroDor instead of adding a local
                                // document.
                                mblnIsServerDocument = true;
                                AddDocument(pobjPresentation, true, true, pobjPresentation.FullName, loProperties);
                            }
                        }
                    }
                }
                // While Open is running, mblnIsServerDocument is true here, so nothing is added;
                // Open adds the presentation itself after Presentations.Open returns.
                if (!mblnIsServerDocument)
                {
                    mblnIsServerDocument = false;
                    AddDocument(pobjPresentation, false, false, pobjPresentation.Path, null);
                    mobjDocuments[pobjPresentation].StartTimerJob();
                }
                else
                {
                    InitializeRibbonTab("FenroDor");
                }
                // Outside Open the flag is reset at once; inside Open, its finally block resets
                // it.
                if (!mblnIsOpenCalled)
                {
                    mblnIsServerDocument = false;
                }
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - mobjPowerPointApplication_PresentationOpen() -" + ex.Message, LoggingLevel.Error);
            }
        }


        /// <summary>
        /// A document of another type becomes null through the as cast and is reported as not
        /// contained.
        /// </summary>
        public override bool ContainsDocument(OfficeDocument pobjDocument)
        {
            return mobjDocuments.ContainsValue(pobjDocument as PowerPointDocument);
        }

        /// <summary>
        /// Tracks one already-open presentation as local. The collection is 1-based: with exactly
        /// two open, Presentations[2] is added; with one, or three or more, Presentations[1] is
        /// added.
        /// </summary>
        public override void AddFirstDocument()
        {
            if (mobjPowerPointApplication.Presentations.Count > 0)
            {

                if (mobjPowerPointApplication.Presentations.Count == 2)
                {
                    AddDocument(mobjPowerPointApplication.Presentations[2], false, false, mobjPowerPointApplication.Presentations[2].Path, null);
                }
                else
                {
                    AddDocument(mobjPowerPointApplication.Presentations[1], false, false, mobjPowerPointApplication.Presentations[1].Path, null);
                }
            }
        }

        /// <summary>
        /// Returns the wrapper of the active presentation, or null when that presentation is not
        /// tracked.
        /// </summary>
        public override OfficeDocument CurrentDocument
        {
            get
            {
                if (mobjDocuments.ContainsKey(mobjPowerPointApplication.ActivePresentation))
                {
                    return mobjDocuments[mobjPowerPointApplication.ActivePresentation];
                }
                else
                {
                    return null;
                }
            }
        }

        public override OfficeApplication Application
        {
            get
            {
                return this;
            }
        }

        public Microsoft.Office.Interop.PowerPoint.Application PowerPointObject
        {
            get
            {
                return mobjPowerPointApplication;
            }
        }

        /// <summary>
        /// Removes the tracked entry whose full name equals pstrFileURL after trimming and
        /// upper-casing both. Presentations whose FullName cannot be read are skipped, and removal
        /// waits until after the loop because changing the dictionary while its keys are enumerated
        /// throws.
        /// </summary>
        public void ResetDocumentCollectionForFilesFromRecent(string pstrFileURL)
        {
            if (mblnIsFileFromRecentList)
            {
                Presentation loPreviousPresentation = null;
                foreach (Presentation lobjPresentation in mobjDocuments.Keys)
                {
                    try
                    {
                        string lstrUrl = lobjPresentation.FullName;
                        if (pstrFileURL.Trim().ToUpper() == lstrUrl.Trim().ToUpper())
                        {
                            loPreviousPresentation = lobjPresentation;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
                // If several keys match, only the last one found is removed.
                if (loPreviousPresentation != null)
                {
                    mobjDocuments.Remove(loPreviousPresentation);
                }
            }
        }

        /// <summary>
        /// Opens a server file and tracks it with pobjProperties; a file whose full name is already
        /// tracked shows an error and stops. Otherwise inherited flags tell the open handlers that
        /// this open is in progress. The presentation is then added, written to the recent list and
        /// given a co-author session or timer; stale entries are pruned and ribbon controls
        /// refreshed. The finally block clears the flags on every exit.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties)
        {
            try
            {
                if (mobjDocuments != null)
                {
                    foreach (Presentation lobjPPT in mobjDocuments.Keys)
                    {
                        try
                        {
                            string lstrUrl = lobjPPT.FullName;
                            if (pstrFileURL.Trim().ToUpper() == lstrUrl.Trim().ToUpper())
                            {
                                // Full names are compared after trimming and upper-casing, and
                                // entries whose FullName throws are skipped.
                                ErrorMessageWindow loEMWindow = new ErrorMessageWindow();
                                Helper.CreateModalDialog(loEMWindow);
                                loEMWindow.ShowInTaskbar = false;
                                loEMWindow.ErrorMessage = "The document with the name '" + lobjPPT.Name + "' is already open. You cannot open two documents with the same name from the same location. To open the document either close the document that's currently open, or change the location of the document.";
                                loEMWindow.Title = "Error";
                                loEMWindow.SetImageProperty("ERROR");
                                loEMWindow.ShowDialog();
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }


                // These flags must be set before Presentations.Open, because the host raises
                // PresentationOpen and AfterPresentationOpen while it opens the file.
                mblnIsServerDocument = true;
                mblnIsOpenCalled = true;
                mblnOpenedServerDoc = true;
                mobjPPTProperties = pobjProperties;


                // The positional arguments are ReadOnly, Untitled and WithWindow, so the file
                // opens writable, under its own name and in a window.
                Presentation PPTObject = mobjPowerPointApplication.Presentations.Open(pstrFileURL, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
                PPTObject.Application.Activate();
                // Cleared before AddDocument while mblnIsServerDocument stays true, so AddDocument
                // still fills the task pane.
                mblnIsOpenCalled = false;
                AddDocument(PPTObject, true, mblnIsFileFromRecentList, pstrFileURL, pobjProperties);
                if (CurrentDocument != null)
                {
                    // The recent entry stores the fields that the PresentationOpen handler reads
                    // back when the file is reopened from the host, with the site saved by name.
                    RecentFileList loRecentFileList = new RecentFileList(CurrentDocument.GetDocumentType());
                    loRecentFileList.AddRecentFiles(pobjProperties.ID, pobjProperties.FileName, pobjProperties.LocalFileURL, pobjProperties.ShortURL, pobjProperties.VersionNo, pobjProperties.LastFolderID, pobjProperties.objSite.Name, pobjProperties.LastFolderPath, pobjProperties.LastModifiedBy, pobjProperties.LastModifiedOn, pobjProperties.Description, pobjProperties.FileName, pobjProperties.UpdatedAt);

                    // During the overwrite-local ribbon action no co-author session is started; an
                    // existing timer is resumed, or a timer job is started when there is none.
                    if (!Helper.mblnIsOverwriteLocalVersionRibbonClick)
                    {
                        CurrentDocument.StartCoAuthorSession(false);
                    }
                    else
                    {
                        if (CurrentDocument.mobjTimer != null)
                        {
                            CurrentDocument.mobjTimer.Start();
                        }
                        else
                        {
                            CurrentDocument.StartTimerJob();
                        }
                    }
                }
                // An entry whose Name cannot be read is treated as stale. Only the last stale
                // entry is removed per call, and only after the loop, so the key enumeration is
                // not modified.
                if (mobjDocuments.Count > 0)
                {
                    Presentation lobjPreviousPresentation = null;
                    foreach (Presentation lobjPPT in mobjDocuments.Keys)
                    {
                        try
                        {
                            string lstrName = lobjPPT.Name;
                            if (lstrName.Trim() != string.Empty)
                            {
                                Helper.WriteToLogFile(lstrName.Trim() + " Is Open", LoggingLevel.Info);
                            }
                        }
                        catch (Exception ex)
                        {
                            lobjPreviousPresentation = lobjPPT;
                        }
                    }
                    if (lobjPreviousPresentation != null)
                    {
                        mobjDocuments.Remove(lobjPreviousPresentation);
                    }
                }

                // The major version is the part before the first dot: "14.0" gives 14, which is
                // not below 14, so the flag is left as it was, while a smaller major number sets
                // it. This method only ever sets the flag to true.
                string lstrVersion = PPTObject.Application.Version.Split('.')[0];
                if (Convert.ToInt32(lstrVersion) < 14)
                {
                    Helper.mblnIsPowerpoint2007 = true;
                }
                CurrentRibbon.InvalidateControl("tglbtnSocial");
                CurrentRibbon.InvalidateControl("btnCoAuther");
                CurrentRibbon.InvalidateControl("menuUpdate");
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
                CurrentDocument.StartMergeTimerJob();

            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -PowerPointApplication - Open() -" + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                // These resets run on every exit, including errors and the duplicate-name return,
                // so later PresentationOpen and AfterNewPresentation events treat files as local
                // again.
                mblnIsServerDocument = false;
                mblnIsOpenCalled = false;
                mblnOpenedServerDoc = false;
            }
        }

        /// <summary>
        /// Ignores presentations already tracked. Task-pane data is filled according to the
        /// inherited mblnIsServerDocument flag, not pblnIsServerDocument, so callers that want it
        /// filled set that flag first, as Open and the recent-list path do.
        /// </summary>
        public void AddDocument(Presentation pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties)
        {
            if (!mobjDocuments.ContainsKey(pobjDocument))
            {
                PowerPointDocument loDocument = new PowerPointDocument(pobjDocument, pblnIsServerDocument, pblnIsFileFromRecentList, pstrFilePath, pobjProperties, this);
                mobjDocuments.Add(pobjDocument, loDocument);
                if (mblnIsServerDocument)
                {
                    FillTaskPaneData(loDocument);
                }

            }
        }

        /// <summary>
        /// Hides the wrapper's task pane before dropping it, and refreshes ribbon controls once one
        /// or no tracked presentations remain; presentations that are not tracked are ignored.
        /// </summary>
        public void RemoveDocument(Presentation pobjDocument)
        {
            if (mobjDocuments.ContainsKey(pobjDocument))
            {
                mobjDocuments[pobjDocument].mobjCustomTaskPane.Visible = false;
                mobjDocuments.Remove(pobjDocument);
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
        }

       
        #endregion
    }
}
