/*
 * Tracks the documents of one Word application object and drives the add-in's ribbon, save, close
 * and co-author behaviour from Word's events. Each Word document is wrapped in a WordDocument and
 * kept in a map, which every handler uses to look the wrapper up. Documents opened through Open
 * are server documents: saving uploads them, and closing shows a custom prompt that can cancel the
 * close when the upload fails. Documents Word creates or opens by itself are added as local
 * documents with a timer job. Open sets two shared flags around its Documents.Open call, and the
 * DocumentOpen handler reads them to tell whether Open started the open.
 */
#region ======================= USING DIRECTIVES =======================
using System;
using System.Collections.Generic;
using Microsoft.Office;
using Microsoft.Office.Interop.Word;
using WelleRen;
using System.Windows.Input;
using System.Windows.Controls;
using Utility;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
#endregion

namespace OfficeConnectUI.MSOffice
{
    public class WordApplication : OfficeApplication
    {
        #region ======================= PRIVATE VARIABLES =======================

        /// <summary>
        /// The Word application whose events are subscribed in the constructor;
        /// WordApplicationObject exposes it, and Open and AddFirstDocument call into it.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application mobjWordApplication = null;
        /// <summary>
        /// Maps each Word document object, as Word passes it to event handlers, to its wrapper.
        /// Lookups use the indexer, so a document that was never added makes that lookup throw.
        /// </summary>
        public Dictionary<Document, WordDocument> mobjDocuments;
        /// <summary>
        /// Set only by the save handler so that the merge button handler can close the same error
        /// dialog.
        /// </summary>
        ErrorMessageWindow mobjErrorMessageWindow = null;
        #endregion
        /// <summary>
        /// Subscribes six Word application events, so the handlers below run for as long as this
        /// Word application raises events.
        /// </summary>
        public WordApplication(Microsoft.Office.Interop.Word.Application pobjWordApplication)
        {
            mobjWordApplication = pobjWordApplication;
            mobjApplicationType = ApplicationType.Word;
            mobjDocuments = new Dictionary<Document, WordDocument>();
            mobjWordApplication.WindowActivate += mobjWordApplication_WindowActivate;
            mobjWordApplication.WindowDeactivate += mobjWordApplication_WindowDeactivate;
            mobjWordApplication.DocumentBeforeClose += mobjWordApplication_DocumentBeforeClose;
            mobjWordApplication.DocumentBeforeSave += mobjWordApplicationObject_DocumentBeforeSave;
            mobjWordApplication.NewDocument += mobjAppEvents_NewDocument;
            mobjWordApplication.DocumentOpen += mobjWordApplication_DocumentOpen;
        }
        #region ======================= PRIVATE METHODS  =======================
        /// <summary>
        /// Public despite the region name; called when the network or online state may have
        /// changed. Documents without a timer are skipped. For the others, being offline or without
        /// network ends the co-author session and closes any open co-author popups, and being
        /// online with network starts a session again.
        /// </summary>
        public override void UpdateTimerStatus()
        {
            foreach (KeyValuePair<Document, WordDocument> kvp in mobjDocuments)
            {
                if (kvp.Value.mobjTimer != null)
                {
                    if ((!mblnIsNetworkAvailable || !mblnIsOnlineMode))
                    {
                        kvp.Value.EndCoAuthorSession();
                        if (kvp.Value.mobjOpenedCo_AuthorPopup != null)
                        {
                            // The popup reference is cleared after closing so that a later pass
                            // does not close the same window twice.
                            kvp.Value.mobjOpenedCo_AuthorPopup.Close();
                            kvp.Value.mobjOpenedCo_AuthorPopup = null;
                        }
                        if (kvp.Value.mobjEditStartedCo_AuthorPopup != null)
                        {
                            kvp.Value.mobjEditStartedCo_AuthorPopup.Close();
                            kvp.Value.mobjEditStartedCo_AuthorPopup = null;
                        }
                    }
                    else
                    {
                        // Runs on every call while online, including for documents whose session
                        // is already running.
                        kvp.Value.StartCoAuthorSession(false);
                    }
                }
            }
        }
        #endregion
        #region ======================= EVENT HANDLERS =======================
        /// <summary>
        /// Refreshes the ribbon when a tracked document's window gains focus, so its controls query
        /// their state again for that document. Untracked documents only refresh btnSaveLocal, and
        /// nothing is refreshed while no document is tracked.
        /// </summary>
        private void mobjWordApplication_WindowActivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
        {
            if (mobjDocuments.Count > 0)
            {
                if (mobjDocuments.ContainsKey(Doc))
                {
                    if (mobjDocuments[Doc].mblnIsServerDocument == false)
                    {
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                    else
                    {
                        CurrentRibbon.InvalidateControl("tglbtnSocial");
                        CurrentRibbon.InvalidateControl("btnCoAuther");
                        CurrentRibbon.InvalidateControl("menuUpdate");
                        CurrentRibbon.InvalidateControl("btnSaveandPublish");
                        CurrentRibbon.InvalidateControl("btnSaveAs");
                    }
                }
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }
        /// <summary>
        /// Refreshes the same ribbon controls when a window loses focus, but only while the active
        /// Word document is tracked, because CurrentDocument returns null otherwise.
        /// </summary>
        public void mobjWordApplication_WindowDeactivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
        {
            if (CurrentDocument != null)
            {
                CurrentRibbon.InvalidateControl("tglbtnSocial");
                CurrentRibbon.InvalidateControl("btnCoAuther");
                CurrentRibbon.InvalidateControl("menuUpdate");
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
            }
        }
        /// <summary>
        /// Acts only on server documents with unsaved changes; local documents close under Word's
        /// normal handling. A document that is not in the map makes the lookup throw, and the catch
        /// logs the exception and lets the close go ahead.
        /// </summary>
        public void mobjWordApplication_DocumentBeforeClose([In] Microsoft.Office.Interop.Word.Document pobjWordDocument, ref bool pblnCancel)
        {
            string lstrFilePath = string.Empty;
            string lstrFileExt = string.Empty;
            string lstrFileName = string.Empty;

            try
            {
                // The task pane is hidden before any prompt, even if the close is cancelled later.
                if (mobjDocuments[pobjWordDocument].mblnIsServerDocument)
                {
                    mobjDocuments[pobjWordDocument].mobjCustomTaskPane.Visible = false;
                    if (!pobjWordDocument.Saved)
                    {
                        OnCloseMessageWindow lobjOnCloseMessageWindow = new OnCloseMessageWindow();
                        // Marking the document as saved keeps Word from showing its own save
                        // prompt after the custom dialog. Every path that cancels the close sets
                        // it back to false, so the changes still count as unsaved.
                        pobjWordDocument.Saved = true;
                        bool lblnSaveAsUI = false;
                        bool lCancel = false;
                        lobjOnCloseMessageWindow.txtErrorMessage.Text = "Do you want to save the changes you made to '" + mobjDocuments[pobjWordDocument].mobjProperties.FileName + "'?";
                        lobjOnCloseMessageWindow.ShowDialog();
                        if (lobjOnCloseMessageWindow.mstrStatus == "Save")
                        {
                            // The save handler is called directly instead of through Word's save.
                            // dsError is cleared first, so a non-null value after the call comes
                            // only from this upload.
                            mblnIsSaveClick = true;
                            mobjDocuments[pobjWordDocument].dsError = null;
                            mobjWordApplicationObject_DocumentBeforeSave(pobjWordDocument, ref lblnSaveAsUI, ref lCancel);
                            // The upload failed: the document stays open with its changes.
                            if (mobjDocuments[pobjWordDocument].dsError != null && Convert.ToString(mobjDocuments[pobjWordDocument].dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
                            {
                                pobjWordDocument.Saved = false;
                                pblnCancel = true;
                            }
                        }
                        else if (lobjOnCloseMessageWindow.mstrStatus == "DontSave")
                        {
                        }
                        else
                        {
                            // Any other dialog result, such as closing the prompt, is treated as
                            // cancel: the close is stopped and the changes stay unsaved.
                            pobjWordDocument.Saved = false;
                            pblnCancel = true;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplication_DocumentBeforeClose " + ex.Message, LoggingLevel.Error);
            }
        }

        #region Save
        /// <summary>
        /// The worker and the document field are shared with the save handler and the merge
        /// handler. mobjDocument always refers to the document handled by the most recent save
        /// event.
        /// </summary>
        BackgroundWorker mobjBackgroundWorker = null;
        WelleRen.ProgressBarWindow mobjProgressBarWindow = null;
        private string mstrFolderID;
        private string mstrFilename;
        private Site mobjSite;
        WordDocument mobjDocument;
        /// <summary>
        /// Starts the upload of mobjDocument on a background worker, then blocks on the modal
        /// progress window. ShowDialog returns once the window closes, either when the worker
        /// completes or when Cancel is clicked.
        /// </summary>
        private void SaveFileToCloud()
        {
            // A WindowsForms synchronization context is installed on this thread so the worker's
            // progress and completion events run back on this thread while the dialog pumps
            // messages.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

            mobjDocument.mblnIsSavingDocument = true;

            mobjProgressBarWindow = new WelleRen.ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;

            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(mobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(mobjBackgroundWorker_ProgressChanged);
            // The worker starts before the dialog is shown, so a fast upload can finish while the
            // window is still being set up.
            mobjBackgroundWorker.RunWorkerAsync();

            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.Title = "Save Online";
            mobjProgressBarWindow.ShowInTaskbar = false;
            mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";            
            mobjProgressBarWindow.ShowDialog();
        }
        /// <summary>
        /// Requests cancellation and closes the window. The worker stops only if Save checks for a
        /// pending cancellation on the worker it receives.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }
        private void mobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintProgressValue;
            // UserState is expected to carry a long array of progress values; if it holds anything
            // else, the cast gives null and that null is passed on.
            long[] llngProgressValue = e.UserState as long[];

            lintProgressValue = Convert.ToInt32(e.ProgressPercentage.ToString());
            SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintProgressValue, llngProgressValue);

        }
        /// <summary>
        /// Closes the progress window, which releases ShowDialog in SaveFileToCloud, and clears the
        /// document's saving flag.
        /// </summary>
        private void mobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            mobjProgressBarWindow.Close();
            mobjDocument.mblnIsSavingDocument = false;
        }
        void mobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker is passed by reference so Save can report progress and check for
            // cancellation through it.
            mobjDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }
        private void SaveFile(string pstrFolderID, string pstrFilename, Utility.Site pobjSite, System.Windows.Threading.Dispatcher pobjDispacher)
        {
            mobjDocument.mblnIsSavingDocument = true;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFilename;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }
        #endregion

        /// <summary>
        /// Handles Word's save of a server document by uploading it, online and synchronously, on
        /// the calling thread. pblnCancel is never set, so Word's own save goes ahead either way.
        /// Settings are read from the settings file on every save.
        /// </summary>
        public void mobjWordApplicationObject_DocumentBeforeSave([In] Microsoft.Office.Interop.Word.Document pobjWordDocument, ref bool pblnSaveAsUI, [In, Out] ref bool pblnCancel)
        {
            try
            {
                SettingsConfig settingsconfig = null;
                Serializer objSerializer = new Serializer();
                settingsconfig = objSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());

                // Stored in the shared field so the merge button handler can act on this document
                // later.
                mobjDocument = mobjDocuments[pobjWordDocument];

                if (mobjDocument.mblnIsServerDocument)
                {
                    if (mblnIsNetworkAvailable && mblnIsOnlineMode)
                    {
                        // Skipped when the save came from the ribbon's save button, which is
                        // expected to handle the upload itself.
                        if (mobjDocument.mblnIsSaveRibbonClicked == false)
                        {
                            if (settingsconfig.MOCSettings.SaveToCloud)
                            {
                                if (mobjDocument.mobjProperties != null)
                                {
                                    // A fresh worker is created only because Save takes one by
                                    // reference; no work is started on it here.
                                    mobjBackgroundWorker = new BackgroundWorker();
                                    mblnIsSaveClick = false;
                                    mobjDocument.mblnIsSavingDocument = true;
                                    mobjDocument.Save(string.Empty, mobjDocument.mobjProperties.FileName, mobjDocument.mobjProperties.objSite, ref mobjBackgroundWorker);
                                    if (mobjDocument.dsError != null)
                                    {
                                        // A status other than "200" shows an error dialog. "409"
                                        // adds a merge option that downloads and merges the server
                                        // copy.
                                        if (Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) != "200")
                                        {
                                            mobjErrorMessageWindow = new ErrorMessageWindow();
                                            Helper.CreateModalDialog(mobjErrorMessageWindow);
                                            mobjErrorMessageWindow.ShowInTaskbar = false;
                                            if (Convert.ToString(mobjDocument.dsError.Tables["UploadError"].Rows[0]["status"]) == "409")
                                            {
                                                mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                                                mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                                            }
                                            else
                                            {
                                                mobjErrorMessageWindow.SetImageProperty("ERROR");
                                            }
                                            // The message comes from the first UploadError row
                                            // when that table has rows, and a generic text is used
                                            // otherwise.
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
                            // course not saved to cloud then add in recently opened
                            else
                            {
                                // When saving to the cloud is turned off, the save only records
                                // the document in the recent-file list, so it can be matched back
                                // to its site when it is reopened.
                                RecentFileList objRecentcourselist = new RecentFileList(mobjDocument.GetDocumentType());

                                objRecentcourselist.AddRecentFiles(mobjDocument.mobjProperties.ID, mobjDocument.mobjProperties.FileName, mobjDocument.mobjProperties.LocalFileURL, mobjDocument.mobjProperties.ShortURL, mobjDocument.mobjProperties.VersionNo, mobjDocument.mobjProperties.LastFolderID, mobjDocument.mobjProperties.objSite.Name, mobjDocument.mobjProperties.LastFolderPath, mobjDocument.mobjProperties.LastModifiedBy, mobjDocument.mobjProperties.LastModifiedOn, mobjDocument.mobjProperties.Description, mobjDocument.mobjProperties.FileName, mobjDocument.mobjProperties.UpdatedAt);
                            }


                        }
                    }
                    else
                    {
                        // Offline or without network, the user is warned that the save stays
                        // local, unless the local save button started it.
                        if (settingsconfig.MOCSettings.SaveToCloud && !mblnIsSaveLocalClicked)
                        {
                            ConnectorHelper.ShowMessage(Helper.GetOfflineMessage(pobjWordDocument.Name, ((Microsoft.Office.Interop.Word._Document)pobjWordDocument).Path), "Offline Mode", "OK", "Exclamation");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjWordApplicationObject_DocumentBeforeSave " + ex.Message, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Closes the error dialog and merges the server version into mobjDocument. The merge runs
        /// even if no error dialog is currently tracked.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                mobjDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            mobjDocument.DownloadAndMerge(false, true);
        }
        
        /// <summary>
        /// Documents created while no server open is in progress are tracked as local documents
        /// with a timer job. The ribbon refresh in finally runs even if adding fails.
        /// </summary>
        private void mobjAppEvents_NewDocument(Microsoft.Office.Interop.Word.Document pobjWordDoc)
        {
            try
            {
                if (!mblnIsServerDocument)
                {
                    AddDocument(pobjWordDoc, false, false, pobjWordDoc.Path, null);
                    mobjDocuments[pobjWordDoc].StartTimerJob();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjAppEvents_NewDocument " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }
        /// <summary>
        /// Runs for every document Word opens, including the one opened inside Open, which is told
        /// apart by the shared flags.
        /// </summary>
        private void mobjWordApplication_DocumentOpen(Microsoft.Office.Interop.Word.Document pobjWordDoc)
        {

            try
            {
                // Outside Open, a file whose full path is in the Word recent-file list is reopened
                // as a server document when its site name matches a configured site. The match
                // ignores case and surrounding spaces, so " Main " matches "MAIN".
                if (!mblnIsOpenCalled)
                {
                    RecentFileList objFileList = new RecentFileList("Word");
                    RecentFile objFile = new RecentFile();
                    objFile = objFileList.GetRecentFile(pobjWordDoc.FullName);
                    if (objFile != null)
                    {
                        FenroDorSites objFenroDorSites = new FenroDorSites();
                        Site objCurrentSite = null;
                        foreach (Site objSite in objFenroDorSites.Sites)
                        {
                            if (objSite.Name.Trim().ToUpper() == objFile.SiteName.Trim().ToUpper())
                            {
                                objCurrentSite = objSite;
                                break;
                            }
                        }
                        if (objCurrentSite != null)
                        {
                            DocumentProperties objProperties = new DocumentProperties(objFile.ID, objFile.FileName, objFile.LocalFileURL, objFile.ShortURL, objFile.VersionNo, objFile.LastFolderID, objCurrentSite, objFile.LastFolderPath, objFile.LastModifiedBy, objFile.LastModifiedOn, objFile.Description, objFile.UpdatedAt);
                            mblnIsFileFromRecentList = true;
                            // Open is expected to add pobjWordDoc to the map; otherwise the
                            // indexer below throws and the catch logs it. The return skips the
                            // local-document branch, and finally still refreshes the ribbon.
                            Open(pobjWordDoc.FullName, objProperties);
                            mobjDocuments[pobjWordDoc].StartMergeTimerJob();
                            return;
                        }
                    }
                }
                // mblnIsServerDocument is true only while Open is running, so documents opened
                // that way are not added here as local documents; AddDocument in Open adds them as
                // server documents.
                if (!mblnIsServerDocument)
                {
                    AddDocument(pobjWordDoc, false, false, pobjWordDoc.Path, null);
                    mobjDocuments[pobjWordDoc].StartTimerJob();
                }
                else
                {
                    InitializeRibbonTab("FenroDor");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeApplication.cs -  mobjAppEvents_NewDocument " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                CurrentRibbon.InvalidateControl("btnSaveandPublish");
                CurrentRibbon.InvalidateControl("btnSaveAs");
                CurrentRibbon.InvalidateControl("btnSaveLocal");
            }
        }
        #endregion
        #region ======================= PROPERTIES  =======================
        /// <summary>
        /// Returns this instance, so callers holding the base type reach the Word-specific
        /// implementation.
        /// </summary>
        public override OfficeApplication Application
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns the wrapper for Word's active document, or null when that document is not
        /// tracked. Reading ActiveDocument throws when no document is open, and every exception
        /// here ends in a null result.
        /// </summary>
        public override OfficeDocument CurrentDocument
        {
            get
            {
                try
                {
                    if (mobjDocuments.ContainsKey(mobjWordApplication.ActiveDocument))
                    {
                        return mobjDocuments[mobjWordApplication.ActiveDocument];
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.Trim().ToUpper() == "THIS COMMAND IS NOT AVAILABLE BECAUSE NO DOCUMENT IS OPEN.")
                    {
                        return null;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        public Microsoft.Office.Interop.Word.Application WordApplicationObject
        {
            get
            {
                return mobjWordApplication;
            }
        }
        public long InitialTimeStamp
        {
            get;
            set;
        }
        #endregion
        #region ======================= PUBLIC METHODS =======================

        /// <summary>
        /// Opens a server file in Word and tracks it as a server document with the given
        /// properties. A recent-file reopen first drops any stale entry for the same path;
        /// otherwise a tracked document with the same full path shows an error and stops the open.
        /// Paths are compared after trimming and ignoring case.
        /// </summary>
        public override void Open(string pstrFileURL, DocumentProperties pobjProperties)
        {
            object lobjMissingValue = System.Reflection.Missing.Value;
            object lobjTrue = true;
            object lobjFalse = false;
            object lobjFileName = pstrFileURL;
            try
            {
                if (mobjDocuments != null)
                {
                    //Checking if any file is opened from recentfilelist then open same file
                    if (mblnIsFileFromRecentList == true)
                    {
                        Microsoft.Office.Interop.Word.Document lobjOldDocument = null;
                        // Per-document exceptions, such as reading FullName from a document that
                        // is gone, are ignored so that one bad entry does not stop the search.
                        foreach (Microsoft.Office.Interop.Word.Document lobjDocument in mobjDocuments.Keys)
                        {
                            try
                            {
                                if (pstrFileURL.Trim().ToUpper() == lobjDocument.FullName.Trim().ToUpper())
                                {
                                    lobjOldDocument = lobjDocument;
                                }
                            }
                            catch (Exception) { }
                        }
                        if (lobjOldDocument != null)
                        {
                            // The entry is removed only after the loop, because removing from the
                            // dictionary while enumerating its keys would make the enumeration
                            // throw.
                            mobjDocuments.Remove(lobjOldDocument);
                        }
                    }
                    foreach (Microsoft.Office.Interop.Word.Document lobjDocument in mobjDocuments.Keys)
                    {
                        try
                        {
                            if (pstrFileURL.Trim().ToUpper() == lobjDocument.FullName.Trim().ToUpper())
                            {
                                ErrorMessageWindow lobjMessageWindow = new ErrorMessageWindow();
                                Helper.CreateModalDialog(lobjMessageWindow);
                                lobjMessageWindow.ShowInTaskbar = false;
                                lobjMessageWindow.ErrorMessage = "The document with the name '" + lobjDocument.Name + "' is already open. You cannot open two documents with the same name from the same location. To open the document either close the document that's currently open, or change the location of the document.";
                                lobjMessageWindow.Title = "Error";
                                lobjMessageWindow.SetImageProperty("ERROR");
                                lobjMessageWindow.ShowDialog();
                                return;
                            }
                        }
                        catch (Exception) { }
                    }
                }
                // These flags are read by the DocumentOpen handler, which Word raises while
                // Documents.Open runs. Without them that handler would look the file up in the
                // recent-file list again or add it as a local document. finally resets both flags
                // on every path, including the early return.
                mblnIsServerDocument = true;
                mblnIsOpenCalled = true;
                // Opens the file read-write, leaves it out of Word's own recent-file list, and
                // makes it visible; the other arguments keep Word's defaults.
                Microsoft.Office.Interop.Word.Document lobjWordDocument = WordApplicationObject.Documents.Open(ref lobjFileName, ref lobjMissingValue, ref lobjFalse, ref lobjFalse, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjTrue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue, ref lobjMissingValue);
                AddDocument(lobjWordDocument, true, mblnIsFileFromRecentList, pstrFileURL, pobjProperties);
                // CurrentDocument is the wrapper of Word's active document, which is expected to
                // be the file just opened; otherwise the recent-file and co-author steps are
                // skipped.
                if (CurrentDocument != null)
                {
                    RecentFileList objRecentFileList = new RecentFileList(CurrentDocument.GetDocumentType());
                    objRecentFileList.AddRecentFiles(pobjProperties.ID, pobjProperties.FileName, pobjProperties.LocalFileURL, pobjProperties.ShortURL, pobjProperties.VersionNo, pobjProperties.LastFolderID, pobjProperties.objSite.Name, pobjProperties.LastFolderPath, pobjProperties.LastModifiedBy, pobjProperties.LastModifiedOn, pobjProperties.Description, pobjProperties.FileName, pobjProperties.UpdatedAt);
                    // After a normal open a co-author session starts. After an overwrite of the
                    // local version, the existing timer is resumed, or a timer job is started if
                    // the document has none.
                    if (Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                    {
                        CurrentDocument.StartCoAuthorSession(false);
                    }
                    else if (CurrentDocument.mobjTimer != null)
                    {
                        CurrentDocument.mobjTimer.Start();
                    }
                    else
                    {
                        CurrentDocument.StartTimerJob();
                    }
                }
                try
                {
                    lobjWordDocument.Application.Activate();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OfficeApplication.cs -  Open " + ex.Message, LoggingLevel.Error);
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
                // Two known Word open failures are shown to the user as warnings; every failure is
                // logged.
                if (ex.Message.Trim().Contains("Word cannot open the file because the file format does not match the file extension."))
                {
                    System.Windows.MessageBox.Show(ex.Message, "Microsoft Word", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (ex.Message.Trim().Contains("Word experienced an error trying to open the file."))
                {
                    System.Windows.MessageBox.Show(ex.Message, "Microsoft Word", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                Helper.WriteToLogFile("OfficeApplication.cs -  Open " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                mblnIsOpenCalled = false;
                mblnIsServerDocument = false;
            }
        }

        /// <summary>
        /// A document that is not a WordDocument becomes null through the cast, and since
        /// AddDocument never stores null values, the result for it is false.
        /// </summary>
        public override bool ContainsDocument(OfficeDocument pobjDocument)
        {
            return mobjDocuments.ContainsValue(pobjDocument as WordDocument);
        }

        /// <summary>
        /// Tracks Word's active document as a local document with a timer job when Word already has
        /// documents open; with none open, nothing happens.
        /// </summary>
        public override void AddFirstDocument()
        {
            if (mobjWordApplication.Documents.Count > 0)
            {
                AddDocument(mobjWordApplication.ActiveDocument, false, false, mobjWordApplication.ActiveDocument.Path, null);
                mobjDocuments[mobjWordApplication.ActiveDocument].StartTimerJob();
            }
        }

        /// <summary>
        /// Adds a wrapper once per Word document; a document already in the map is left unchanged.
        /// The task pane is filled only when the shared mblnIsServerDocument flag is set, not the
        /// parameter, and Open is the place that sets that flag. Exceptions are swallowed, so a
        /// failed add leaves the document untracked.
        /// </summary>
        public void AddDocument(Microsoft.Office.Interop.Word.Document pobjDocument, bool pblnIsServerDocument, bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties)
        {
            try
            {
                if (!mobjDocuments.ContainsKey(pobjDocument))
                {
                    WordDocument lobjWordDocument = new WordDocument(pobjDocument, pblnIsServerDocument, pblnIsFileFromRecentList, pstrFilePath, pobjProperties, this);

                    mobjDocuments.Add(pobjDocument, lobjWordDocument);
                    if (mblnIsServerDocument)
                    {

                        FillTaskPaneData(lobjWordDocument);
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Stops tracking a document. Removing a document that is not in the map has no effect.
        /// </summary>
        public void RemoveDocument(Microsoft.Office.Interop.Word.Document pobjDocument)
        {
            mobjDocuments.Remove(pobjDocument);
        }
        #endregion
    }
}
