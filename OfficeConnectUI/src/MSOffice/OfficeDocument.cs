/*
 * Base of WordDocument, ExcelDocument and PowerPointDocument: one open Office document and, once
 * it is on the server, its DocumentProperties. It uploads the saved copy (a new file or a new
 * version), checks the server for a newer version, merges it in or overwrites the local copy with
 * it, runs the co-author session (start, poll every MOCSettings.CoAuthorCheckTimeSpan seconds and
 * show a Co_AuthorPopUp for what other users did, end), and points the side pane at the document.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using OfficeConnectUI.UserControls;
using Utility;
using WelleRen;

namespace OfficeConnectUI.MSOffice
{
    public abstract class OfficeDocument
    {
        #region Data members
        public OfficeApplication mobjApplication;
        public DocumentProperties mobjProperties;
        public string mstrFilePath;
        public string mstrLastFolderID;
        public string CurrentDocumentName { get; set; }

        public bool mblnIsServerDocument;
        public bool mblnIsFileFromRecentList;
        public bool mblnIsSaveRibbonClicked;
        public bool mblnIsSavingDocument;
        public bool mblnExcelOpenMerge;
        public bool mblnIsMerged;
        public bool mblnTaskPaneOpenOnMerge;
        public bool mblnIsClosedFromDeactivate;
        public bool mblnIsTaskPaneVisible;
        public bool mblnIsCoAuthorRibbonActive;
        public bool mblnIsCoAuthorRibbonClicked;
        public bool mblnIsSocialRibbonActive;
        public bool mblnIsSocialRibbonClicked;
        public bool mblnIsMergeAvailable;
        public bool mblnIsRibbonMergeClick;
        public bool mblnIspopup;
        public bool mblnCanEdit = true;
        public bool mblnNewDocument;

        public Microsoft.Office.Tools.CustomTaskPane mobjCustomTaskPane;
        public OfficeTaskPane mobjOfficeTaskPaneControl;
        public DispatcherTimer mobjTimer;
        /// <summary>
        /// Reply of the last upload, table "UploadError" with the columns status ("200" = saved)
        /// and info; null before any upload and after a cancelled one.
        /// </summary>
        public DataSet dsError;
        public Co_AuthorPopUp mobjOpenedCo_AuthorPopup;
        public Co_AuthorPopUp mobjEditStartedCo_AuthorPopup;
        public XPSDocumentViewer mobjXPSDocumentViewer;
        public OpenFile OpenFileControl;
        public SaveAs SaveAsControl;
        public SavePublishFile SavePublishFileControl;

        /// <summary>
        /// Poll position of the co-author session: the server's next_poll_time (Unix seconds).
        /// </summary>
        private string mstrCoAuthorTimeStamp = string.Empty;
        /// <summary>
        /// Server copy downloaded by OverwriteLocal, put in place of the local file by Reload.
        /// </summary>
        private string mstrLatestVersionFile = string.Empty;
        /// <summary>
        /// Dispatcher of the Office UI thread the document was made on; uploads run on a
        /// BackgroundWorker and hand their UI work back through it.
        /// </summary>
        private Dispatcher mobjDispatcher = Dispatcher.CurrentDispatcher;
        #endregion Data members

        #region Overridden by the documents
        public abstract bool Save(string pstrFolderID, string pstrFileName, Site pobjSite, ref BackgroundWorker pobjBackgroundWorker);

        public abstract void Close();

        /// <summary>
        /// PowerPoint's preview (Word and Excel override it): a copy of the local file is opened
        /// without a window, the server copy is merged into it with OfficeUtility.PPT.PreviewMerge
        /// and the result is saved as XPS to pstrTempXPS.
        /// </summary>
        public virtual bool Preview(object pobjFileToOpen, string pstrTempXPS)
        {
            string lstrPreviewCopy = string.Empty;
            try
            {
                if (mobjApplication.mobjApplicationType != ApplicationType.PowerPoint)
                {
                    return false;
                }
                Helper.mblnIsPreviewDocument = true;
                lstrPreviewCopy = Path.Combine(Path.GetDirectoryName(mobjProperties.LocalFileURL), Path.GetFileNameWithoutExtension(mobjProperties.FileName) + "_OnlyPreviewFile" + Path.GetExtension(mobjProperties.FileName));
                File.Copy(mobjProperties.LocalFileURL, lstrPreviewCopy, true);

                Presentation lobjPreview = ((PowerPointApplication)mobjApplication).PowerPointObject.Presentations.Open(lstrPreviewCopy, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);
                OfficeUtility.PPT.PreviewMerge(lobjPreview, pobjFileToOpen.ToString());
                // 33 = ppSaveAsXPS
                lobjPreview.SaveAs(pstrTempXPS, (PpSaveAsFileType)33, MsoTriState.msoFalse);
                lobjPreview.Close();

                File.Delete(pobjFileToOpen.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - Preview " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
                return false;
            }
            finally
            {
                try
                {
                    if (lstrPreviewCopy != string.Empty && File.Exists(lstrPreviewCopy))
                    {
                        File.Delete(lstrPreviewCopy);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// PowerPoint's merge (Word and Excel override it): OfficeUtility.PPT.Merge merges the
        /// downloaded server copy into the open presentation; review leaves the changes in review.
        /// </summary>
        public virtual bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            try
            {
                if (mobjApplication.mobjApplicationType != ApplicationType.PowerPoint)
                {
                    return false;
                }
                Presentation lobjPresentation = GetPresentation();
                if (lobjPresentation != null && OfficeUtility.PPT.Merge(lobjPresentation, pstrFileToMerge, pblnIsReview))
                {
                    mobjProperties.VersionNo = pintVersionNo.ToString();
                    UC_ExpanderControl.RefreshDocumentInformation();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - Merge " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Reload for the documents that can only take a new file by closing and opening it again
        /// (PowerPoint): the document is closed, the downloaded server copy put in place of the
        /// local file and the file opened again as the same server document.
        /// </summary>
        public virtual void Reload(int pintVersionNo)
        {
            try
            {
                Close();
                if (PutLatestVersionInPlace())
                {
                    mobjProperties.VersionNo = pintVersionNo.ToString();
                    mobjApplication.Open(mobjProperties.LocalFileURL, mobjProperties);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - Reload " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }
        #endregion Overridden by the documents

        #region Task pane
        /// <summary>
        /// The dashboard (document information and co-authors) of this document's side pane.
        /// </summary>
        public UC_Expander UC_ExpanderControl
        {
            get
            {
                return mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl;
            }
        }

        /// <summary>
        /// Points the side pane (TaskPaneWindow, its comments and its dashboard) at this document
        /// and follows the pane being closed by the user.
        /// </summary>
        protected void InitializeCustomTaskPane()
        {
            try
            {
                if (mobjOfficeTaskPaneControl != null)
                {
                    TaskPaneWindow lobjTaskPaneWindow = mobjOfficeTaskPaneControl.TaskPaneWindowControl;
                    lobjTaskPaneWindow.OfficeDoc = this;
                    lobjTaskPaneWindow.UserCommentsControl.OfficeDoc = this;
                    lobjTaskPaneWindow.UC_ExpanderControl.OfficeDoc = this;
                }
                if (mobjCustomTaskPane != null)
                {
                    mobjCustomTaskPane.VisibleChanged -= new EventHandler(mobjCustomTaskPane_VisibleChanged);
                    mobjCustomTaskPane.VisibleChanged += new EventHandler(mobjCustomTaskPane_VisibleChanged);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - InitializeCustomTaskPane " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// When the user closes the pane (not when a deactivate handler hides it for a while),
        /// the co-author and social toggles are released.
        /// </summary>
        private void mobjCustomTaskPane_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (!mobjCustomTaskPane.Visible && !mblnIsClosedFromDeactivate)
                {
                    mblnIsTaskPaneVisible = false;
                    mblnIsCoAuthorRibbonActive = false;
                    mblnIsCoAuthorRibbonClicked = false;
                    mblnIsSocialRibbonActive = false;
                    mblnIsSocialRibbonClicked = false;
                    if (mobjApplication.CurrentRibbon != null)
                    {
                        mobjApplication.CurrentRibbon.InvalidateControl("btnCoAuther");
                        mobjApplication.CurrentRibbon.InvalidateControl("tglbtnSocial");
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - mobjCustomTaskPane_VisibleChanged " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Fills the side pane for a server document: document information, co-authors and
        /// comments.
        /// </summary>
        public void FillTaskpaneData()
        {
            try
            {
                if (mblnIsServerDocument && mobjProperties != null && mobjOfficeTaskPaneControl != null)
                {
                    InitializeCustomTaskPane();
                    UC_ExpanderControl.RefreshDocumentInformation();
                    UC_ExpanderControl.SetCoAuthorDetails();
                    mobjOfficeTaskPaneControl.TaskPaneWindowControl.UserCommentsControl.CallFillCommentData();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - FillTaskpaneData " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }
        #endregion Task pane

        #region Upload
        /// <summary>
        /// Uploads the saved copy pstrLocalVersionPath under pstrFileName: as a new version of the
        /// server document when no folder is given, else as a new file in pstrFolderID. The reply
        /// goes to dsError; on "200" the document becomes (or stays) a server document with
        /// updated DocumentProperties and recent-list entry. Returns the reply's status.
        /// </summary>
        protected string UploadFile(string pstrFolderID, string pstrLocalVersionPath, string pstrFilePath, string pstrFileName, Site pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            string lstrStatus = string.Empty;
            string lstrResponse = string.Empty;
            dsError = null;
            try
            {
                Connector lobjConnector = new Connector(pobjSite.URL);
                bool lblnIsNewVersion = pstrFolderID.Trim() == string.Empty && mblnIsServerDocument && mobjProperties != null;
                if (lblnIsNewVersion)
                {
                    lstrResponse = lobjConnector.UploadFileNewVersion(pstrLocalVersionPath, mobjProperties.ID, mobjProperties.VersionNo, pstrFileName, pobjSite.Cookies, ref pobjBackgroundWorker);
                }
                else
                {
                    lstrResponse = lobjConnector.UploadFile(pstrLocalVersionPath, pstrFolderID, pstrFileName, pobjSite.Cookies, ref pobjBackgroundWorker);
                }
                Helper.WriteToLogFile("OfficeDocument.cs - UploadFile response : " + lstrResponse, LoggingLevel.Debug);

                if (pobjBackgroundWorker != null && pobjBackgroundWorker.CancellationPending)
                {
                    return lstrStatus;
                }

                try
                {
                    dsError = lobjConnector.GetDataSetFromJSON(lstrResponse, "UploadError");
                }
                catch (Exception)
                {
                    dsError = null;
                }
                if (dsError == null || dsError.Tables["UploadError"] == null || dsError.Tables["UploadError"].Rows.Count == 0 || !dsError.Tables["UploadError"].Columns.Contains("status"))
                {
                    // No readable reply (the wrapper returns "" or the error text): reported as a
                    // failed upload so the callers show it.
                    dsError = GetUploadErrorDataSet(lstrResponse.Trim() == string.Empty ? "Error in Uploading file!" : lstrResponse);
                }

                DataRow lobjReply = dsError.Tables["UploadError"].Rows[0];
                lstrStatus = Convert.ToString(lobjReply["status"]);
                if (lstrStatus == "200")
                {
                    string lstrFileID = lobjReply.Table.Columns.Contains("id") && Convert.ToString(lobjReply["id"]) != string.Empty ? Convert.ToString(lobjReply["id"]) : (lblnIsNewVersion ? mobjProperties.ID : string.Empty);
                    UpdateDocumentProperties(lobjConnector, lobjReply, lstrFileID, lblnIsNewVersion, pstrFolderID, pstrFilePath, pstrFileName, pobjSite);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - UploadFile " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
                if (dsError == null)
                {
                    dsError = GetUploadErrorDataSet("Error in Uploading file!");
                }
            }
            return lstrStatus;
        }

        protected DataSet GetUploadErrorDataSet(string pstrInfo)
        {
            DataSet lobjDataSet = new DataSet();
            DataTable lobjTable = lobjDataSet.Tables.Add("UploadError");
            lobjTable.Columns.Add("status");
            lobjTable.Columns.Add("info");
            lobjTable.Rows.Add(string.Empty, pstrInfo);
            return lobjDataSet;
        }

        /// <summary>
        /// After a successful upload: DocumentProperties from the server's file details (falling
        /// back on the upload reply), the recent list, and for a document that has just become a
        /// server document its co-author session, side pane and ribbon buttons.
        /// </summary>
        private void UpdateDocumentProperties(Connector pobjConnector, DataRow pobjReply, string pstrFileID, bool pblnIsNewVersion, string pstrFolderID, string pstrFilePath, string pstrFileName, Site pobjSite)
        {
            DataRow lobjFile = null;
            DocumentProperties lobjOldProperties = mblnIsServerDocument ? mobjProperties : null;
            if (pstrFileID != string.Empty)
            {
                DataSet lobjDetails = pobjConnector.GetFileDetails(pstrFileID, pobjSite.Cookies);
                if (lobjDetails != null && lobjDetails.Tables["File"] != null && lobjDetails.Tables["File"].Rows.Count > 0)
                {
                    lobjFile = lobjDetails.Tables["File"].Rows[0];
                }
            }

            if (!pblnIsNewVersion)
            {
                string lstrLastFolderPath = string.Empty;
                if (mobjProperties != null && mobjProperties.LastFolderID == pstrFolderID && mobjProperties.objSite != null && mobjProperties.objSite.Name == pobjSite.Name)
                {
                    lstrLastFolderPath = mobjProperties.LastFolderPath;
                }
                mobjProperties = new DocumentProperties(pstrFileID, pstrFileName, pstrFilePath, string.Empty, string.Empty, pstrFolderID, pobjSite, lstrLastFolderPath, pobjSite.UserName, DateTime.Now.ToString(), string.Empty, string.Empty);
            }
            mobjProperties.LocalFileURL = pstrFilePath;
            mobjProperties.FileName = pstrFileName;
            mobjProperties.VersionNo = GetValue(lobjFile, pobjReply, "version_no", mobjProperties.VersionNo);
            mobjProperties.ShortURL = GetValue(lobjFile, pobjReply, "short_url", mobjProperties.ShortURL);
            mobjProperties.Description = GetValue(lobjFile, pobjReply, "description", mobjProperties.Description);
            mobjProperties.UpdatedAt = GetValue(lobjFile, pobjReply, "updated_at", mobjProperties.UpdatedAt);
            mobjProperties.LastModifiedBy = pobjSite.UserName;
            mobjProperties.LastModifiedOn = DateTime.Now.ToString();
            mstrFilePath = pstrFilePath;
            CurrentDocumentName = pstrFileName;
            mblnIsServerDocument = true;

            AddToRecentList();

            mobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
            {
                try
                {
                    // A document closed meanwhile (Save from the close prompt) is left alone.
                    if (!mobjApplication.ContainsDocument(this))
                    {
                        return;
                    }
                    if (pblnIsNewVersion)
                    {
                        StartMergeTimerJob();
                        UC_ExpanderControl.RefreshDocumentInformation();
                    }
                    else
                    {
                        // A new server file: the session on the file it was saved from (if any)
                        // ends, the one on the new file starts.
                        if (lobjOldProperties != null)
                        {
                            Connector lobjConnector = new Connector(lobjOldProperties.objSite.URL, true);
                            lobjConnector.EndCoAuthor(lobjOldProperties.ID, lobjOldProperties.objSite.Cookies);
                        }
                        StartCoAuthorSession(false);
                        FillTaskpaneData();
                        if (mobjApplication.CurrentRibbon != null)
                        {
                            mobjApplication.CurrentRibbon.InvalidateControl("tglbtnSocial");
                            mobjApplication.CurrentRibbon.InvalidateControl("btnCoAuther");
                            mobjApplication.CurrentRibbon.InvalidateControl("menuUpdate");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OfficeDocument.cs - UpdateDocumentProperties " + ex.Message, LoggingLevel.Error);
                }
            }));
        }

        private static string GetValue(DataRow pobjFile, DataRow pobjReply, string pstrColumn, string pstrDefault)
        {
            if (pobjFile != null && pobjFile.Table.Columns.Contains(pstrColumn) && Convert.ToString(pobjFile[pstrColumn]) != string.Empty)
            {
                return Convert.ToString(pobjFile[pstrColumn]);
            }
            if (pobjReply != null && pobjReply.Table.Columns.Contains(pstrColumn) && Convert.ToString(pobjReply[pstrColumn]) != string.Empty)
            {
                return Convert.ToString(pobjReply[pstrColumn]);
            }
            return pstrDefault;
        }
        #endregion Upload

        #region Updates, merge and overwrite
        public bool UpdatesAvailable()
        {
            string lstrErrorResponse = string.Empty;
            return UpdatesAvailable(ref lstrErrorResponse);
        }

        /// <summary>
        /// True when the server's version of the file (GetFileDetails) is newer than the local
        /// one. Runs on a thread-pool thread; pstrErrorResponse gets "Network Error" when the
        /// server could not be asked, else "".
        /// </summary>
        public bool UpdatesAvailable(ref string pstrErrorResponse)
        {
            pstrErrorResponse = string.Empty;
            try
            {
                if (mobjProperties == null || mobjProperties.objSite == null)
                {
                    return false;
                }
                Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
                DataSet lobjDetails = lobjConnector.GetFileDetails(mobjProperties.ID, mobjProperties.objSite.Cookies, ref pstrErrorResponse);
                if (lobjDetails != null && lobjDetails.Tables["File"] != null && lobjDetails.Tables["File"].Rows.Count > 0)
                {
                    int lintServerVersion = Convert.ToInt32(lobjDetails.Tables["File"].Rows[0]["version_no"]);
                    int lintLocalVersion = Convert.ToInt32(mobjProperties.VersionNo);
                    return lintServerVersion > lintLocalVersion;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - UpdatesAvailable " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Answer of the ribbon's update check: the NotificationWindow (overwrite, preview, merge,
        /// merge and review, ignore) when the server has a newer version, else a message.
        /// </summary>
        public void DocumentUpdates(bool pblnUpdatesAvailable)
        {
            try
            {
                if (pblnUpdatesAvailable)
                {
                    NotificationWindow lobjNotificationWindow = new NotificationWindow();
                    lobjNotificationWindow.OfficeDoc = this;
                    lobjNotificationWindow.OfficeApplication = mobjApplication;
                    Helper.CreateModalDialog(lobjNotificationWindow);
                    lobjNotificationWindow.ShowInTaskbar = false;
                    lobjNotificationWindow.Title = "Updates Available";
                    lobjNotificationWindow.txtNotificationMessage.Text = "A newer version of '" + mobjProperties.FileName + "' is available on the server. You can overwrite your local copy with it, preview the changes, or merge them into your copy.";
                    if (mobjApplication.mobjApplicationType == ApplicationType.PowerPoint && Helper.mblnIsPowerpoint2007)
                    {
                        lobjNotificationWindow.btnMerge.Visibility = Visibility.Collapsed;
                        lobjNotificationWindow.btnMergeandPreview.Visibility = Visibility.Collapsed;
                    }
                    lobjNotificationWindow.ShowDialog();
                }
                else
                {
                    ShowInfoMessage("There are no updates available for '" + mobjProperties.FileName + "'.", "Check for Updates");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - DocumentUpdates " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Downloads the server's latest version and merges it into the document (review: the
        /// changes stay tracked). pblnIsUpdateKnown is true when the caller already knows there is
        /// something to merge (conflict dialog, notification, preview); otherwise the merge runs
        /// only when mblnIsMergeAvailable says so (the ribbon's check, or a publish seen by the
        /// co-author poll).
        /// </summary>
        public void DownloadAndMerge(bool pblnIsReview, bool pblnIsUpdateKnown)
        {
            string lstrLatestFile = string.Empty;
            try
            {
                if (!pblnIsUpdateKnown && !mblnIsMergeAvailable)
                {
                    ShowInfoMessage("There are no updates available for '" + mobjProperties.FileName + "'.", "Merge");
                    return;
                }

                int lintVersionNo = DownloadLatestVersion(out lstrLatestFile);
                if (lstrLatestFile == string.Empty)
                {
                    ShowErrorMessage("The latest version of '" + mobjProperties.FileName + "' could not be downloaded.");
                    return;
                }

                if (Merge(lstrLatestFile, pblnIsReview, lintVersionNo))
                {
                    mblnIsMergeAvailable = false;
                    AddToRecentList();
                }
                else
                {
                    ShowErrorMessage("The latest version of '" + mobjProperties.FileName + "' could not be merged.");
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - DownloadAndMerge " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                try
                {
                    if (lstrLatestFile != string.Empty && File.Exists(lstrLatestFile))
                    {
                        File.Delete(lstrLatestFile);
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Replaces the local copy by the server's latest version (local changes are dropped):
        /// download, put the file in place, Reload. Without updates it only says so.
        /// </summary>
        public void OverwriteLocal(bool pblnIsUpdate)
        {
            if (!pblnIsUpdate)
            {
                ShowInfoMessage("There are no updates available for '" + mobjProperties.FileName + "'.", "Overwrite Local Version");
                return;
            }
            try
            {
                Helper.mblnIsOverwriteLocalVersionRibbonClick = true;
                if (mobjTimer != null)
                {
                    mobjTimer.Stop();
                }

                int lintVersionNo = DownloadLatestVersion(out mstrLatestVersionFile);
                if (mstrLatestVersionFile == string.Empty)
                {
                    ShowErrorMessage("The latest version of '" + mobjProperties.FileName + "' could not be downloaded.");
                    return;
                }

                // Word reloads the file in place; the others close it first and copy again.
                PutLatestVersionInPlace();
                Reload(lintVersionNo);
                mblnIsMergeAvailable = false;

                AddToRecentList();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - OverwriteLocal " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                Helper.mblnIsOverwriteLocalVersionRibbonClick = false;
                try
                {
                    if (mstrLatestVersionFile != string.Empty && File.Exists(mstrLatestVersionFile))
                    {
                        File.Delete(mstrLatestVersionFile);
                    }
                    mstrLatestVersionFile = string.Empty;

                    // A document reopened by Reload is a new OfficeDocument with its own timer.
                    if (mobjApplication.CurrentDocument == this)
                    {
                        StartMergeTimerJob();
                        UC_ExpanderControl.RefreshDocumentInformation();
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("OfficeDocument.cs - OverwriteLocal " + ex.Message, LoggingLevel.Error);
                }
            }
        }

        /// <summary>
        /// Downloads the server's latest version next to the local file (as name_MergeFile.ext);
        /// returns its version number, pstrLatestFile "" when the download failed.
        /// </summary>
        private int DownloadLatestVersion(out string pstrLatestFile)
        {
            Connector lobjConnector = new Connector(mobjProperties.objSite.URL);
            lobjConnector.objSite = mobjProperties.objSite;
            lobjConnector.strParentFolderID = mobjProperties.LastFolderID;
            return lobjConnector.DownloadLatestVersion(mobjProperties.ShortURL, mobjProperties.FileName, mobjProperties.objSite.Cookies, out pstrLatestFile);
        }

        /// <summary>
        /// Puts this server document at the top of its program's recent list.
        /// </summary>
        private void AddToRecentList()
        {
            RecentFileList lobjRecentFileList = new RecentFileList(GetDocumentType());
            lobjRecentFileList.AddRecentFiles(mobjProperties.ID, mobjProperties.FileName, mobjProperties.LocalFileURL, mobjProperties.ShortURL, mobjProperties.VersionNo, mobjProperties.LastFolderID, mobjProperties.objSite.Name, mobjProperties.LastFolderPath, mobjProperties.LastModifiedBy, mobjProperties.LastModifiedOn, mobjProperties.Description, mobjProperties.FileName, mobjProperties.UpdatedAt);
        }

        /// <summary>
        /// Copies the downloaded latest version over the local file; false while the file is
        /// still held open.
        /// </summary>
        private bool PutLatestVersionInPlace()
        {
            try
            {
                if (mstrLatestVersionFile == string.Empty || !File.Exists(mstrLatestVersionFile))
                {
                    return false;
                }
                File.Copy(mstrLatestVersionFile, mobjProperties.LocalFileURL, true);
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - PutLatestVersionInPlace " + ex.Message, LoggingLevel.Debug);
                return false;
            }
        }

        /// <summary>
        /// The open presentation of this PowerPoint document (found by its file), else the
        /// active one.
        /// </summary>
        private Presentation GetPresentation()
        {
            Microsoft.Office.Interop.PowerPoint.Application lobjPowerPoint = ((PowerPointApplication)mobjApplication).PowerPointObject;
            string lstrPath = mobjProperties != null ? mobjProperties.LocalFileURL : mstrFilePath;
            for (int lintIndex = 1; lintIndex <= lobjPowerPoint.Presentations.Count; lintIndex++)
            {
                Presentation lobjPresentation = lobjPowerPoint.Presentations[lintIndex];
                if (lstrPath != null && lobjPresentation.FullName.Trim().ToUpper() == lstrPath.Trim().ToUpper())
                {
                    return lobjPresentation;
                }
            }
            return lobjPowerPoint.ActivePresentation;
        }
        #endregion Updates, merge and overwrite

        #region Co-author session
        /// <summary>
        /// Tells the server this user is editing the file (coauthor_start), takes the poll
        /// position from its reply and starts polling. pblnIsTimerRequest is handed to the
        /// Connector (true: no error dialogs).
        /// </summary>
        public void StartCoAuthorSession(bool pblnIsTimerRequest)
        {
            try
            {
                if (mblnIsServerDocument && mobjProperties != null && mobjProperties.objSite != null && OfficeApplication.mblnIsNetworkAvailable && OfficeApplication.mblnIsOnlineMode)
                {
                    string lstrTimeStamp;
                    Connector lobjConnector = new Connector(mobjProperties.objSite.URL, pblnIsTimerRequest);
                    lobjConnector.StartCoAuthor(mobjProperties.objSite.URL, mobjProperties.ID, mobjProperties.objSite.Cookies, out lstrTimeStamp);
                    mstrCoAuthorTimeStamp = lstrTimeStamp != null && lstrTimeStamp.Trim() != string.Empty ? lstrTimeStamp : GetUnixTime();
                    StartTimerJob();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - StartCoAuthorSession " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Stops polling and tells the server this user has stopped editing (coauthor_end).
        /// </summary>
        public void EndCoAuthorSession()
        {
            try
            {
                if (mobjTimer != null)
                {
                    mobjTimer.Stop();
                }
                if (mblnIsServerDocument && mobjProperties != null && mobjProperties.objSite != null)
                {
                    Connector lobjConnector = new Connector(mobjProperties.objSite.URL, true);
                    lobjConnector.EndCoAuthor(mobjProperties.ID, mobjProperties.objSite.Cookies);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - EndCoAuthorSession " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// (Re)starts the poll timer with the interval currently set in the settings
        /// (MOCSettings.CoAuthorCheckTimeSpan, seconds).
        /// </summary>
        public void StartTimerJob()
        {
            try
            {
                Serializer lobjSerializer = new Serializer();
                SettingsConfig lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (mobjTimer == null)
                {
                    mobjTimer = new DispatcherTimer();
                    mobjTimer.Tick += new EventHandler(mobjTimer_Tick);
                }
                mobjTimer.Stop();
                mobjTimer.Interval = TimeSpan.FromSeconds(lobjSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan);
                mobjTimer.Start();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - StartTimerJob " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Restarts polling from now after a merge, an overwrite or an open from the server: what
        /// was published before is in the local copy already.
        /// </summary>
        public void StartMergeTimerJob()
        {
            try
            {
                mstrCoAuthorTimeStamp = GetUnixTime();
                StartTimerJob();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - StartMergeTimerJob " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// One poll: check_coauthor_status since the last poll position, then a pop-up for what
        /// other users did (started editing; published a new version).
        /// </summary>
        private void mobjTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!mblnIsServerDocument || mobjProperties == null || mobjProperties.objSite == null || !OfficeApplication.mblnIsNetworkAvailable || !OfficeApplication.mblnIsOnlineMode)
                {
                    return;
                }
                if (mstrCoAuthorTimeStamp == string.Empty)
                {
                    mstrCoAuthorTimeStamp = GetUnixTime();
                    return;
                }
                string lstrNextTimeStamp;
                Connector lobjConnector = new Connector(mobjProperties.objSite.URL, true);
                DataSet lobjStatus = lobjConnector.CoAuthorCheckStatus(mobjProperties.objSite.URL, mobjProperties.ID, mstrCoAuthorTimeStamp, mobjProperties.objSite.Cookies, out lstrNextTimeStamp);
                if (lstrNextTimeStamp != null && lstrNextTimeStamp != string.Empty)
                {
                    mstrCoAuthorTimeStamp = lstrNextTimeStamp;
                }
                if (lobjStatus != null)
                {
                    ShowCoAuthorUpdates(lobjStatus);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - mobjTimer_Tick " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads the events of a check_coauthor_status reply (rows with the columns action and
        /// name): EDIT_STARTED and EDIT_PUBLISHED each give a
        /// pop-up, the last one of each kind; a new version also makes a merge available.
        /// </summary>
        private void ShowCoAuthorUpdates(DataSet pobjStatus)
        {
            string lstrStartedBy = null;
            string lstrPublishedBy = null;
            foreach (DataTable lobjTable in pobjStatus.Tables)
            {
                if (!lobjTable.Columns.Contains("action"))
                {
                    continue;
                }
                foreach (DataRow lobjRow in lobjTable.Rows)
                {
                    string lstrAction = Convert.ToString(lobjRow["action"]).Trim().ToUpper();
                    string lstrName = lobjTable.Columns.Contains("name") ? Convert.ToString(lobjRow["name"]) : string.Empty;
                    if (lstrAction == Constants.EDIT_STARTED)
                    {
                        lstrStartedBy = lstrName;
                    }
                    else if (lstrAction == Constants.EDIT_PUBLISH)
                    {
                        lstrPublishedBy = lstrName;
                    }
                }
            }

            if (lstrStartedBy != null)
            {
                if (mobjEditStartedCo_AuthorPopup != null)
                {
                    mobjEditStartedCo_AuthorPopup.Close();
                }
                mobjEditStartedCo_AuthorPopup = ShowCoAuthorPopUp(Constants.EDIT_STARTED, lstrStartedBy, "'" + lstrStartedBy + "' has started editing '" + mobjProperties.FileName + "'.");
            }
            if (lstrPublishedBy != null)
            {
                mblnIsMergeAvailable = true;
                if (mobjOpenedCo_AuthorPopup != null)
                {
                    mobjOpenedCo_AuthorPopup.Close();
                }
                mobjOpenedCo_AuthorPopup = ShowCoAuthorPopUp(Constants.EDIT_PUBLISH, lstrPublishedBy, "'" + lstrPublishedBy + "' has published a new version of '" + mobjProperties.FileName + "'.");
            }
        }

        private Co_AuthorPopUp ShowCoAuthorPopUp(string pstrOperation, string pstrCoauthorName, string pstrMessage)
        {
            Co_AuthorPopUp lobjPopUp = new Co_AuthorPopUp();
            lobjPopUp.OfficeDoc = this;
            lobjPopUp.OfficeApplication = mobjApplication;
            lobjPopUp.Operation = pstrOperation;
            lobjPopUp.CoauthorName = pstrCoauthorName;
            lobjPopUp.FileName = mobjProperties.FileName;
            lobjPopUp.txtMessage.Text = pstrMessage;
            if (pstrOperation == Constants.EDIT_STARTED)
            {
                // Nothing to merge yet: the pop-up only informs and closes by itself.
                lobjPopUp.grvPreviewReview.Visibility = Visibility.Collapsed;
            }
            else if (mobjApplication.mobjApplicationType == ApplicationType.PowerPoint && Helper.mblnIsPowerpoint2007)
            {
                lobjPopUp.txtMerge.Visibility = Visibility.Collapsed;
                lobjPopUp.txtMergeReview.Visibility = Visibility.Collapsed;
            }
            lobjPopUp.Show();
            lobjPopUp.StartCloseTimerJob();
            return lobjPopUp;
        }

        private static string GetUnixTime()
        {
            return Convert.ToString((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds);
        }
        #endregion Co-author session

        #region Messages and flags
        /// <summary>
        /// "Word", "Excel" or "PowerPoint": the recent-list key of the document's program.
        /// </summary>
        public string GetDocumentType()
        {
            return mobjApplication.mobjApplicationType.ToString();
        }

        public void ShowErrorMessage(string pstrMessage)
        {
            ShowMessage(pstrMessage, "Error", "ERROR");
        }

        private void ShowInfoMessage(string pstrMessage, string pstrTitle)
        {
            ShowMessage(pstrMessage, pstrTitle, "INFO");
        }

        private void ShowMessage(string pstrMessage, string pstrTitle, string pstrImage)
        {
            try
            {
                ErrorMessageWindow lobjErrorMessageWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(lobjErrorMessageWindow);
                lobjErrorMessageWindow.ShowInTaskbar = false;
                lobjErrorMessageWindow.ErrorMessage = pstrMessage;
                lobjErrorMessageWindow.SetImageProperty(pstrImage);
                lobjErrorMessageWindow.Title = pstrTitle;
                lobjErrorMessageWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("OfficeDocument.cs - ShowMessage " + ex.Message, LoggingLevel.Error);
            }
        }
        #endregion Messages and flags
    }
}
