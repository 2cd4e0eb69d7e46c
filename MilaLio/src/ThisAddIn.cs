/*
 * Attaches a hidden side pane to Word document windows and, on a new document, waits half a second
 * before asking the shared office application object to add its first document and reopen a server
 * document. That document's properties come from a one-time startup XML file in the application
 * data folder, which is deleted after reading. When that file is absent and exactly one document
 * is open, they come instead from a recent-files entry matched to a known site by name. Panes are
 * marked by a single-space title so they can be found and removed later. At shutdown the
 * connector's site dictionary is written out with SharpSerializer. mobjOfficeApplication must be
 * non-null before any pane is added or the timer fires.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Windows;
using System.Xml;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Polenter.Serialization;
using WelleRen;
using Utility;
using OfficeConnectUI.MSOffice;
using OfficeConnectUI;

using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using Tools = Microsoft.Office.Tools;
using DocumentProperties = OfficeConnectUI.DocumentProperties;
using System.Windows.Forms;
using System.Xml.Serialization;




namespace MilaLio
{
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn
    {

        /// <summary>
        /// Holds the most recently created or inspected pane. AddCRMTaskPane,
        /// Application_DocumentChange and both removal loops overwrite it, so its value carries no
        /// lasting meaning between calls.
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPane moCustomTaskPane;
        /// <summary>
        /// Set once panes have been shown through AddAllCRMTaskPanes and cleared when
        /// RemoveAllCRMTaskPanes removes them. When Word uses a single taskbar entry, it stops a
        /// second pane being added to the active document.
        /// </summary>
        public bool isDisplayed = false;
        public bool showCRMTaskpane = false;
        public OfficeApplication mobjOfficeApplication;
        IRibbonExtensibility mobjRibbon;
        public IRibbonUI mobjCurrentRibbon;
        Serializer mobjSerializer;
        SettingsConfig mobjSettingsConfig;
        /// <summary>
        /// Created anew by each InitializeDocument call, and it fires only once because its tick
        /// handler stops it first.
        /// </summary>
        System.Windows.Forms.Timer mobjTimer;

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            mobjRibbon = new WordRibbon(this);
            return mobjRibbon;
        }
        /// <summary>
        /// Reads the buffer size from the settings file and applies it to both the download and
        /// upload packet sizes, e.g. 4096 sets both to 4096, while 0 sets both to 10240. Any
        /// failure, such as a missing file or a non-numeric value, is swallowed and leaves both
        /// constants unchanged.
        /// </summary>
        private void SetDownloadUploadBufferSize()
        {

            try
            {
                mobjSerializer = new Serializer();
                mobjSettingsConfig = mobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (Convert.ToInt32(mobjSettingsConfig.MOCSettings.BufferSize) != 0)
                {
                    Constants.DOWNLOAD_PACKET_SIZE = Convert.ToInt32(mobjSettingsConfig.MOCSettings.BufferSize);
                    Constants.UPLOAD_PACKET_SIZE = Convert.ToInt32(mobjSettingsConfig.MOCSettings.BufferSize);
                }
                else
                {
                    Constants.DOWNLOAD_PACKET_SIZE = 10240;
                    Constants.UPLOAD_PACKET_SIZE = 10240;
                }
            }
            catch (Exception)
            {

            }
        }


        #region Word Events

        /// <summary>
        /// Runs on every document change, but builds a pane only while at least one document exists
        /// and the office application is not inside its own Open call. The pane is attached to the
        /// active window, not to a particular document.
        /// </summary>
        private void Application_DocumentChange()
        {
            try
            {
                if (Application.Documents.Count > 0)
                {
                    if (mobjOfficeApplication != null)
                    {
                        if (!mobjOfficeApplication.mblnIsOpenCalled)
                        {
                            OfficeTaskPane loOfficeCT = new OfficeTaskPane();
                            // The single-space title is the marker RemoveAllCRMTaskPanes uses to
                            // recognise panes made by this class.
                            moCustomTaskPane = this.CustomTaskPanes.Add(loOfficeCT, " ", Application.ActiveWindow);
                            moCustomTaskPane.Visible = false;
                            // The office application is pointed at the newest pane, so from then
                            // on it works with this one and not with earlier panes.
                            mobjOfficeApplication.mobjOfficeTaskPane = loOfficeCT;
                            mobjOfficeApplication.mobjCustomTaskPane = moCustomTaskPane;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("Word-ThisAddin-  Application_DocumentChange " + ex.Message, LoggingLevel.Error);
            }
        }


        /// <summary>
        /// A new document always starts the delayed first-document and server-open sequence, but a
        /// pane is added here only when Word shows each window as its own taskbar entry.
        /// </summary>
        private void ThisAddIn_NewDocument(Word.Document Doc)
        {
            InitializeDocument();
            if (Application.ShowWindowsInTaskbar)
            {
                AddCRMTaskPane(Doc);

            }
        }
        /// <summary>
        /// Panes whose window has gone are cleared first, so closed documents do not keep panes
        /// when a pane is added for the opened one.
        /// </summary>
        private void Application_DocumentOpen(Microsoft.Office.Interop.Word.Document Doc)
        {
            RemoveOrphanedTaskPanes();
            if (Application.ShowWindowsInTaskbar)
            {
                AddCRMTaskPane(Doc);
            }

        }


        public void ShowAccount()
        {
            AddAllCRMTaskPanes();
        }

        public void HideAccount()
        {
            RemoveAllCRMTaskPanes();
        }

        /// <summary>
        /// With one taskbar entry per window, every open document gets a pane. Otherwise only the
        /// active document gets one, and only while isDisplayed is false. When no document is open
        /// nothing happens and isDisplayed stays unchanged.
        /// </summary>
        public void AddAllCRMTaskPanes()
        {
            if (Globals.ThisAddIn.Application.Documents.Count > 0)
            {
                if (Application.ShowWindowsInTaskbar)
                {
                    foreach (Word.Document doc in Application.Documents)
                    {
                        AddCRMTaskPane(doc);
                    }
                }
                else
                {
                    if (!isDisplayed)
                    {
                        AddCRMTaskPane(Application.ActiveDocument);
                    }
                }
                isDisplayed = true;
            }

        }

        /// <summary>
        /// Builds a hidden pane tied to the document's active window and makes it the office
        /// application's current pane and pane factory. Throws if mobjOfficeApplication is null.
        /// </summary>
        public void AddCRMTaskPane(Microsoft.Office.Interop.Word.Document doc)
        {
            OfficeTaskPane loOfficeCT = new OfficeTaskPane();
            moCustomTaskPane = this.CustomTaskPanes.Add(loOfficeCT, " ", doc.ActiveWindow);
            moCustomTaskPane.Visible = false;
            mobjOfficeApplication.mobjOfficeTaskPane = loOfficeCT;
            mobjOfficeApplication.mobjCustomTaskPane = moCustomTaskPane;
        }

        public void RemoveAllCRMTaskPanes()
        {
            // Walks from the last index down so that RemoveAt does not shift the indexes still to
            // be visited; e.g. with three panes it checks indexes 2, 1 and 0.
            for (int loCounter = this.CustomTaskPanes.Count; loCounter > 0; loCounter--)
            {
                moCustomTaskPane = this.CustomTaskPanes[loCounter - 1];
                // Only panes titled with a single space, as created in this class, are removed,
                // and all other panes stay.
                if (moCustomTaskPane.Title == " ")
                {
                    this.CustomTaskPanes.RemoveAt(loCounter - 1);

                }
            }
            isDisplayed = false;
        }
        /// <summary>
        /// Removes panes whose window is null, again working from the last index down. Any
        /// exception ends the loop early and is only logged.
        /// </summary>
        private void RemoveOrphanedTaskPanes()
        {
            try
            {
                for (int loCounter = this.CustomTaskPanes.Count; loCounter > 0; loCounter--)
                {
                    moCustomTaskPane = this.CustomTaskPanes[loCounter - 1];
                    if (moCustomTaskPane.Window == null)
                    {
                        this.CustomTaskPanes.Remove(moCustomTaskPane);
                    }
                }
            }
            catch (Exception)
            {
                Helper.WriteToLogFile("WordlThisAddin- RemoveOrphanedTaskPanes() : Start", LoggingLevel.Debug);
            }
        }


        #endregion

        #region ..... Word Methods .....
        /// <summary>
        /// Defers the startup work by 500 ms through a Windows Forms timer, so it runs later on the
        /// UI thread rather than inside the NewDocument event.
        /// </summary>
        private void InitializeDocument()
        {
            Helper.WriteToLogFile("WordlThisAddin- InitializeDocument() : Start", LoggingLevel.Debug);
            mobjTimer = new System.Windows.Forms.Timer();
            mobjTimer.Interval = 500;
            mobjTimer.Tick += new EventHandler(mobjTimer_Tick);
            mobjTimer.Start();
            Helper.WriteToLogFile("WordlThisAddin- InitializeDocument() : End", LoggingLevel.Debug);
        }

        void mobjTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the ticking timer first makes this a one-shot tick, even when the work below
            // throws or a later document has since replaced mobjTimer.
            ((System.Windows.Forms.Timer)sender).Stop();
            try
            {
                Helper.WriteToLogFile("WordlThisAddin- mobjTimer_Tick : Start", LoggingLevel.Debug);
                // Runs before OpenAsServerDoc; if it throws, the server open is skipped and the
                // error is only logged.
                mobjOfficeApplication.AddFirstDocument();
                OpenAsServerDoc();

            }

            catch (Exception loEx)
            {
                Helper.WriteToLogFile("WordlThisAddin- mobjTimer_Tick " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Looks for saved properties in a file named after the application type, e.g. a type value
        /// of Word gives Word_StartupProps.xml in the application data folder. If properties are
        /// found, either there or in the recent list, it opens the local file with them and starts
        /// the current document's merge timer job. Errors are logged at debug level only.
        /// </summary>
        private void OpenAsServerDoc()
        {
            try
            {

                Helper.WriteToLogFile("WordlThisAddin- OpenAsServerDoc : " + this.mobjOfficeApplication.mobjApplicationType, LoggingLevel.Debug);
                DocumentProperties loDocumentProperties =
                     ReadDocumentProperties(
                     Helper.GetBelveTecApplicationDataPath() + "\\" + this.mobjOfficeApplication.mobjApplicationType + "_StartupProps.xml");

                if (loDocumentProperties != null)
                {
                    Helper.WriteToLogFile("Connect.cs- OpenAsServerDoc :" + loDocumentProperties +
                        " is not null ", LoggingLevel.Debug);

                    mobjOfficeApplication.Open(loDocumentProperties.LocalFileURL, loDocumentProperties);
                    // Open may leave no current document, so the merge job is started only when
                    // one exists.
                    if (mobjOfficeApplication.CurrentDocument != null)
                    {
                        mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
                    }
                }
                else
                {
                    Helper.WriteToLogFile("Connect.cs- OpenAsServerDoc :" + loDocumentProperties + " is null",
                         LoggingLevel.Debug);
                }
                Helper.WriteToLogFile("WordlThisAddin- OpenAsServerDoc : End",
                                     LoggingLevel.Debug);
            }

            catch (Exception loEx)
            {
                Helper.WriteToLogFile("WordlThisAddin- OpenAsServerDoc " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Debug);
            }
        }

        /// <summary>
        /// Returns properties read from the XML file when that file exists. Otherwise, and only
        /// when exactly one document is open, it rebuilds them from the recent-files entry for the
        /// active document's full path, provided the entry's site name matches a known site. It
        /// returns null in every other case and on any exception.
        /// </summary>
        public DocumentProperties ReadDocumentProperties(string pstrFileName)
        {
            DocumentProperties loDocumentProperties = null;
            FileStream fs = null;
            XmlReader reader = null;

            try
            {


                XmlSerializer loXMLSerializer = new XmlSerializer(typeof(DocumentProperties));
                XmlSerializerNamespaces loNameSpace = new XmlSerializerNamespaces();

                if (File.Exists(pstrFileName))
                {

                    Helper.WriteToLogFile("Connect.cs- ReadDocumentProperties :" + pstrFileName + " File Exists ", LoggingLevel.Debug);

                    // Opened with ReadWrite sharing so that a process already writing the file
                    // does not block this read.
                    fs = new FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    // DTD processing is prohibited and no resolver is set, so deserializing the
                    // file cannot pull in external entities.
                    reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    loDocumentProperties = (DocumentProperties)loXMLSerializer.Deserialize(reader);
                }
                else if (this.Application.Documents.Count == 1)//Scenario: Open From Recent List
                {
                    RecentFileList loRecentFileList = new RecentFileList("Word");
                    RecentFile loRecentFile = loRecentFileList.GetRecentFile(this.Application.ActiveDocument.FullName);
                    if (loRecentFile != null)
                    {
                        FenroDorSites loSites = new FenroDorSites();
                        Site loActiveSite = null;
                        // Site names are compared with surrounding spaces trimmed and case
                        // ignored, e.g. " Team " matches "TEAM", and the first match wins.
                        foreach (Site loSite in loSites.Sites)
                        {
                            if (loSite.Name.Trim().ToUpper() == loRecentFile.SiteName.Trim().ToUpper())
                            {
                                loActiveSite = loSite;
                                break;
                            }
                        }

                        if (loActiveSite != null)
                        {
                            loDocumentProperties = new DocumentProperties(loRecentFile.ID, loRecentFile.FileName, loRecentFile.LocalFileURL,
                                                           loRecentFile.ShortURL, loRecentFile.VersionNo, loRecentFile.LastFolderID,
                                                           loActiveSite, loRecentFile.LastFolderPath, loRecentFile.LastModifiedBy,
                                                           loRecentFile.LastModifiedOn, loRecentFile.Description, loRecentFile.UpdatedAt);
                            // Tells the office application that this document came from the recent
                            // list rather than from the startup file.
                            this.mobjOfficeApplication.mblnIsFileFromRecentList = true;
                        }
                    }
                }
                else
                {
                    Helper.WriteToLogFile(pstrFileName + " File does not exists : " + this.mobjOfficeApplication.mobjApplicationType,
                                           LoggingLevel.Debug);
                    loDocumentProperties = null;
                }
                return loDocumentProperties;
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("WordlThisAddin-  ReadDocumentProperties " + loEx.Message, LoggingLevel.Debug);
                Helper.WriteToLogFile("WordlThisAddin-  ReadDocumentProperties " + loEx.StackTrace, LoggingLevel.Debug);
                return null;
            }
            finally
            {
                // Only the file-read path sets fs, so the startup file is deleted once it has been
                // read, even when deserializing failed, which makes it a one-time handoff. The
                // recent-list path deletes nothing.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                    reader.Close();
                    File.Delete(pstrFileName);
                }


            }

        }
        /// <summary>
        /// Subscribes the document handlers above, then creates the Word office application for this
        /// add-in's Word and hands it the ribbon if that loaded first. It then applies the buffer size
        /// and the online/offline mode that btnOnLineOffLine_Click saved, and reads back the site
        /// dictionary that ThisAddIn_Shutdown wrote. A failure is logged and startup continues.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            try
            {
                Helper.WriteToLogFile("WordlThisAddin-  ThisAddIn_Startup : Start", LoggingLevel.Debug);
                // Subscribed before the office application subscribes its own handlers, so a pane
                // made for a new or opened document exists when it registers that document.
                ((Word.ApplicationEvents4_Event)this.Application).DocumentChange += new Word.ApplicationEvents4_DocumentChangeEventHandler(Application_DocumentChange);
                ((Word.ApplicationEvents4_Event)this.Application).NewDocument += new Word.ApplicationEvents4_NewDocumentEventHandler(ThisAddIn_NewDocument);
                ((Word.ApplicationEvents4_Event)this.Application).DocumentOpen += new Word.ApplicationEvents4_DocumentOpenEventHandler(Application_DocumentOpen);
                mobjOfficeApplication = new WordApplication(this.Application);
                mobjOfficeApplication.CurrentRibbon = mobjCurrentRibbon;
                // Registers the document Word already holds and opens a handed-over server document.
                InitializeDocument();
                // SetDownloadUploadBufferSize leaves the settings it read in mobjSettingsConfig.
                SetDownloadUploadBufferSize();
                OfficeApplication.mblnIsOnlineMode = mobjSettingsConfig.MOCSettings.WordOnlineOffLine;
                MangoRequestWrapper.mblnIsOnlineMode = OfficeApplication.mblnIsOnlineMode;
                string lstrSerFile = Helper.GetWordSitesDictionaryConfigFile();
                if (File.Exists(lstrSerFile))
                {
                    Connector.mSiteDictionary = (Dictionary<string, Dictionary<string, string>>)new SharpSerializer(true).Deserialize(lstrSerFile);
                }
                Helper.WriteToLogFile("WordlThisAddin-  ThisAddIn_Startup : End", LoggingLevel.Debug);
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("WordlThisAddin-  ThisAddIn_Startup " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Writes the connector's site dictionary to the Word sites file. A failure is logged and
        /// shutdown continues.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            FenroDorSites loSites = new FenroDorSites();
            Polenter.Serialization.SharpSerializer lobjSharpSerializer = new SharpSerializer(true);
            string lstrSerFile = string.Empty;
            try
            {
                lstrSerFile = Helper.GetWordSitesDictionaryConfigFile();
                lobjSharpSerializer.Serialize(Connector.mSiteDictionary, lstrSerFile);
                Helper.WriteToLogFile("WordlThisAddin-  OnDisconnection : Start", LoggingLevel.Debug);
            }
            catch (Exception loEx)
            {
                Helper.WriteToLogFile("WordlThisAddin-  OnDisconnection " + loEx.Message + ": :" + loEx.StackTrace, LoggingLevel.Error);
            }

        }
        #endregion

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(this.ThisAddIn_Shutdown);
        }


        #endregion
    }
}
