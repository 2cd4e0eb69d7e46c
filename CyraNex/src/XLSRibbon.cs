/*
 * Connects Excel's ribbon to the online document service: Office calls the public callbacks here
 * for the ribbon XML, images, labels and enabled or pressed state, and for button clicks. Most
 * controls are enabled only when a site is configured and the static online-mode and network flags
 * allow it. Server checks for updates, merge and overwrite run on thread-pool threads through
 * delegate BeginInvoke, then return to the UI thread through the Dispatcher captured at click
 * time. Saving online stores its target in fields and runs a BackgroundWorker behind a modal
 * progress window, which shows any upload error when it closes. Handlers call ExitEditMode first
 * and invalidate the controls whose state they changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.Office.Core;
using OfficeConnectUI;
using ErrorMessageWindow = OfficeConnectUI.ErrorMessageWindow;
using System.Threading;
using Utility;
using CyraNex.Properties;
using MSOffice = OfficeConnectUI.MSOffice;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using WelleRen;


namespace CyraNex
{
    /// <summary>
    /// Excel Ribbon Class
    /// </summary>
    [ComVisible(true)]
    public class XLSRibbon: Office.IRibbonExtensibility
    {
        #region Global Variable Declaration
        //Reference to the current ribbon for selective invalidation.
        private Office.IRibbonUI mobjCurrentRibbon;

        /// <summary>
        /// Host add-in that supplies the Excel Application and the shared office application
        /// object; the parameterless constructor leaves it null, and nearly every callback
        /// dereferences it.
        /// </summary>
        private ThisAddIn thisAddIn;

        // The global variables for Save Publish and Open File Dialog box.
        private Setting mobjSetting = new Setting();
        /// <summary>
        /// Dialogs are created again on every click, so these fields only hold the last instance,
        /// which the click handler reads after ShowDialog returns.
        /// </summary>
        private SavePublishFile mobjSavePublishFile;
        private OpenFile mobjOpenFile;
        private SaveAs mobjSaveAs;
        private TaskPaneWindow mobjTaskPaneWindow;
        /// <summary>
        /// Set by GetNewCookies once a site exists. GetEnabled for btnSettings checks it so that
        /// the background login and the automatic update check start only until it becomes true.
        /// </summary>
        private bool mblnIsLoginCalled = false;
        /// <summary>
        /// Set by btnSaveAs_Click just before SaveDocument; SaveFileToCloud reads it to pick the
        /// progress window title and resets it to false.
        /// </summary>
        private bool mblnSaveAsClicked;
        /// <summary>
        /// Receives the document's error DataSet when an upload finishes with one; otherwise it
        /// keeps its previous value.
        /// </summary>
        public DataSet mdsUploadError;
        
        private ProgressBarWindow mobjProgressBarWindow;
        private ErrorMessageWindow mobjErrorMessageWindow;
        /// <summary>
        /// Set by btnMerge_Click and read on the worker thread in DownLoadAndMerge to mark the
        /// document as merged from the ribbon.
        /// </summary>
        private bool mblnIsMergeClick;
        /// <summary>
        /// Used by btnOnLineOffLine_Click to read and write the settings file; CheckforUpdateAuto
        /// reads and writes it through locals of its own.
        /// </summary>
        private Serializer mobjSerializer;
        private SettingsConfig mobjSettingsConfig;
        /// <summary>
        /// Runs the upload for the current save; BtnCancel_Click and the completion handlers reach
        /// it through this field.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;
        /// <summary>
        /// Save target stored by SaveDocument, because the DoWork handler takes no arguments and
        /// reads these fields instead.
        /// </summary>
        private string mstrFolderID;
        private string mstrFilename;
        private Site mobjSite;
        // The global variables for MainWindow and current Document.
        private MainWindow mobjMainWindow = new MainWindow();
        /// <summary>
        /// Document being uploaded; set by SaveDocument and used by DoWork, completion and
        /// CloseProgressbar.
        /// </summary>
        private MSOffice.OfficeDocument mobjCurrentDocument;
        #endregion

        #region Constructor

        /// <summary>
        /// To create a new instance of Ribbon class.
        /// </summary>
        public XLSRibbon()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Ribbon class.
        /// </summary>
        public XLSRibbon(ThisAddIn pobjThisAddIn)
        {
            // Only this constructor gives the callbacks a host to work with.
            thisAddIn = pobjThisAddIn;
        }

        #endregion

        #region Get Ribbon XML

        /// <summary>
        /// To get the ribbon XML.
        /// </summary>
        /// <param name="ribbonID"></param>
        /// <returns></returns>
        public string GetCustomUI(string ribbonID)
        {
            // Every ribbon ID gets the same embedded XML; the name is matched case-insensitively
            // by GetResourceText, and a missing resource yields null.
            return GetResourceText("CyraNex.XLSRibbon.xml");
        }

        #endregion

        #region Ribbon Methods

        /// <summary>
        /// Ribbon_Load
        /// </summary>
        /// <param name="ribbonUI"></param>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            // Records the Office version for the helper and keeps the ribbon UI object so later
            // handlers can invalidate controls.
            try
            {
                // Version text such as "14.0" is split on '.', and its first part "14" is kept as
                // the major version.
                string strOfficeMajorVersion = thisAddIn.Application.Version;
                string[] strVersion = strOfficeMajorVersion.Split('.');
                strOfficeMajorVersion = strVersion[0];

                // Major 14 maps to "Office 2010" and 12 to "Office 2007"; any other major leaves
                // the helper's value unchanged. Non-numeric text makes Convert throw, the catch
                // below logs it, and the ribbon reference is then never stored.
                if (Convert.ToInt32(strOfficeMajorVersion) == 14)
                {
                    Utility.Helper.mstrOfficeVersion = "Office 2010";
                }
                else if (Convert.ToInt32(strOfficeMajorVersion) == 12)
                {
                    Utility.Helper.mstrOfficeVersion = "Office 2007";
                }
              
                Helper.WriteToLogFile("XLSRibbon.cs-  ribbonLoaded : Start", LoggingLevel.Stage);
                // Stored here and on the add-in, because InvalidateControl calls need the
                // IRibbonUI that Office passes only to this load callback.
                mobjCurrentRibbon = ribbonUI;
                thisAddIn.mobjCurrentRibbon = mobjCurrentRibbon;
                // OfficeApplication invalidates controls through its own CurrentRibbon; ThisAddIn_Startup
                // hands it over instead when the ribbon loads before the office application exists.
                if (thisAddIn.mobjOfficeApplication != null) thisAddIn.mobjOfficeApplication.CurrentRibbon = ribbonUI;
                Helper.WriteToLogFile("XLSRibbon.cs-  ribbonLoaded : End", LoggingLevel.Stage);
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  ribbonLoaded " + e.Message + ": :" + e.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads the settings file. When automatic checks are on and the helper judges a check due
        /// from the stored last time, it runs the update check and writes the current time back.
        /// </summary>
        private void CheckforUpdateAuto()
        {
            try
            {
                Serializer lobjSerializer = new Serializer();
                SettingsConfig lobjSettingsConfig = null;
                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if ((lobjSettingsConfig != null) && (lobjSettingsConfig.MOCSettings.CheckForUpdates == true))
                {
                    // The helper alone decides, from the stored timestamp, whether enough time has
                    // passed; a false result skips the check and leaves the file untouched.
                    bool lblnIsCheckDue = Helper.CheckForUpdates24Hours(lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime);
                    if (lblnIsCheckDue == true)
                    {
                        Setting lobjSetting = new Setting();
                        lobjSetting.CheckForUpdate("CHECKFORUPGRADE_AUTO");
                        // The new time is saved only after CheckForUpdate returns. If that call
                        // throws, the catch below skips the save, and the next call tries again.
                        lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime = System.DateTime.Now;
                        lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, Helper.GetSettingsConfigFile());
                    }

                }

            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  CheckforUpdates24houes " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Logs in to the first configured site only and stores the returned session as cookies;
        /// GetEnabled runs it on a thread-pool thread. Exceptions are logged and leave
        /// mblnIsLoginCalled false.
        /// </summary>
        public void GetNewCookies()
        {
            FenroDorSites lobjFenroDorSites = null;
            List<Site> llstSites = new List<Site>();
            Connector lobjConnector;
            string lstrSessionId = String.Empty;
            try
            {
                lobjFenroDorSites = new FenroDorSites();
                llstSites = lobjFenroDorSites.FillSiteCombo();
                if (llstSites.Count > 0)
                {
                    // Only index 0 of the site list is used; other configured sites are not
                    // authenticated here.
                    lobjConnector = new Connector(llstSites[0].URL.Trim());
                    // The two timestamps bracket the Authenticate call so the log records how long
                    // the login request took.
                    DateTime ldtAuthenticateStartTime = DateTime.Now;
                    lobjConnector.Authenticate(llstSites[0].URL.Trim() + "/api/login.json", llstSites[0].UserID, llstSites[0].Password, out lstrSessionId);
                    DateTime ldtAuthenticateEndTime = DateTime.Now;
                    Helper.WriteToLogFile("Difference for getting the Response From Authenticate API  Time-Difference : " + (ldtAuthenticateEndTime - ldtAuthenticateStartTime).ToString(), LoggingLevel.Stage);
                    // Cookies are stored only for a non-empty session id, but the flag below is
                    // set whenever a site exists, so a failed login is not retried by GetEnabled.
                    if (lstrSessionId != string.Empty)
                    {
                        lobjFenroDorSites.AddCookies(llstSites[0], lstrSessionId);
                    }
                    mblnIsLoginCalled = true;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DisableRibbon " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Scans every manifest resource name with a case-insensitive ordinal compare and returns
        /// the first match read to the end; with no match the loop ends and null is returned.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            //Complex code which fetches the XML file stored in embedded resources.
            Assembly objAssembly = Assembly.GetExecutingAssembly();
            string[] resourceNames = objAssembly.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; i++)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader =
                           new StreamReader(objAssembly.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }

            return null;
        }



        #endregion

        #region Ribbon Button Handlers

        /// <summary>
        /// Get Visible.
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool GetVisible(Office.IRibbonControl control)
        {
            // A control is visible only when its Tag equals this exact, case-sensitive string; any
            // other tag or no tag hides it.
            if (control.Tag == "FenroDor")
                return true;
            else
                return false;
        }

        /// <summary>
        /// GetImage
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public Bitmap GetImage(Office.IRibbonControl control)
        {
            try
            {
                // Maps each control ID to an embedded bitmap; btnSaveAsDraft and btnSaveAs share
                // the same image.
                switch (control.Id)
                {
                    case "btnSaveAsDraft":
                        return Resources.save_asa;

                    case "grpDocument":
                        return Resources.document;

                    case "grpCollaborate":
                        return Resources.collaborate;

                    case "grpOthers":
                        return Resources.others;

                    case "btnSaveLocal":
                        return Resources.save_local1;

                    case "btnSaveandPublish":
                        return Resources.save_online1;

                    case "btnSaveAs":
                        return Resources.save_asa;

                    case "btnOpen":
                        return Resources.open1;

                    case "menuShare":
                        return Resources.share;

                    case "btnCoAuther":
                        return Resources.co_author1;

                    case "menuUpdate":
                        return Resources.update1;

                    case "tglbtnSocial":
                        return Resources.social1;

                    case "btnSettings":
                        return Resources.settings1;

                    case "btnHelp":
                        return Resources.help1;

                    case "btnFileUpdates":
                        return Resources.check_updates;

                    case "btnMerge":
                        return Resources.merge;

                    case "btnOverwrite":
                        return Resources.overwrite;

                    // With no network the status menu always shows the offline image, whatever the
                    // mode; with a network the online mode flag picks the image.
                    case "menuOnLineOffLine":
                        if (MSOffice.OfficeApplication.mblnIsNetworkAvailable == false)
                        {
                            return Resources.offline1;
                        }

                        else
                        {
                            if (MSOffice.OfficeApplication.mblnIsOnlineMode == true)
                            {
                                return Resources.online1;
                            }
                            else
                            {
                                return Resources.offline1;
                            }

                        }

                    // This button ignores the network flag and follows only the mode flag, for
                    // example mode true gives the check_updates image.
                    case "btnOnLineOffLine":
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true)
                        {
                            return Resources.check_updates;
                        }
                        else
                            return Resources.go_offline;

                    // An unknown ID returns null, and Office then shows the control without a
                    // custom image.
                    default:
                        return null;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  GetImage " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// GetEnabled
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool GetEnabled(Office.IRibbonControl control)
        {
            try
            {
                // Makes sure a current document object exists before the cases below, several of
                // which read CurrentDocument; a failure here is only logged.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument == null)
                {
                    thisAddIn.mobjOfficeApplication.AddFirstDocument();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile(ex.Message, LoggingLevel.Error);
            }

            // True when at least one site is configured, because DisableRibbon returns false then.
            // The site list is read again on every GetEnabled call.
            bool lblnEnableRibbon = !DisableRibbon();
            try
            {
                switch (control.Id)
                {
                    case "btnSaveAsDraft":
                        return lblnEnableRibbon;

                    case "btnSaveLocal":
                        // Saving locally also needs at least one open workbook; with none the
                        // button is disabled even when sites exist.
                        if (thisAddIn.Application.Workbooks.Count > 0)
                            return lblnEnableRibbon;
                        else
                            return false;

                    case "btnSaveandPublish":
                        // Online save needs online mode, an available network and a current
                        // document, as well as a configured site.
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                            return lblnEnableRibbon;
                        else
                            return false;

                    case "btnSaveAs":
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                            return lblnEnableRibbon;
                        else
                            return false;

                    case "btnOpen":
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true)
                            return lblnEnableRibbon;
                        else
                            return false;

                    case "menuShare":
                        return lblnEnableRibbon;

                    case "btnCoAuther":
                        // Co-author also needs the current document to come from the server. In
                        // every other case the shared task pane is hidden, so it cannot stay open
                        // while the button is disabled; a null CurrentDocument makes that cast
                        // throw, and the catch returns false.
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument == true && lblnEnableRibbon == true)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Visible = false;
                            return false;
                        }

                    case "menuUpdate":
                        // Same conditions as co-author, but nothing is hidden when they fail.
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument == true && lblnEnableRibbon == true)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }


                    case "tglbtnSocial":
                        // Same test as co-author; a failure also hides the task pane that both
                        // toggles share.
                        if (MSOffice.OfficeApplication.mblnIsOnlineMode == true && MSOffice.OfficeApplication.mblnIsNetworkAvailable == true && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument == true && lblnEnableRibbon == true)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Visible = false;
                            return false;
                        }
                    case "btnFileUpdates":
                        return lblnEnableRibbon;

                    case "btnMerge":
                        return lblnEnableRibbon;

                    case "btnOverwrite":
                        return lblnEnableRibbon;

                    case "btnSettings":
                        // Settings is always enabled, with or without a network. With a network,
                        // the first evaluation before a login has run starts GetNewCookies on a
                        // pool thread and runs the automatic update check on this thread.
                        if (MSOffice.OfficeApplication.mblnIsNetworkAvailable == false)
                        {
                            return true;
                        }
                        else
                        {
                            if (mblnIsLoginCalled == false)
                            {
                                // BeginInvoke on the delegate queues GetNewCookies on the thread
                                // pool, so the ribbon refresh does not wait for the login request.
                                GetNewCookiesDelegate lobjGetNewCookiesDelegate = new GetNewCookiesDelegate(GetNewCookies);
                                lobjGetNewCookiesDelegate.BeginInvoke(null, null);
                                CheckforUpdateAuto();
                            }
                            return true;

                        }

                    case "menuOnLineOffLine":
                        return lblnEnableRibbon;

                    case "btnOnLineOffLine":
                        return lblnEnableRibbon;


                    // Controls not listed here are disabled.
                    default:
                        return false;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  GetEnabled " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns true, meaning controls are disabled, when no site is configured or the site list
        /// cannot be read; returns false when one or more sites exist.
        /// </summary>
        public bool DisableRibbon()
        {

            FenroDorSites lobjFenroDorSites = null;
            List<Site> llstSites = new List<Site>();
            try
            {
                lobjFenroDorSites = new FenroDorSites();
                llstSites = lobjFenroDorSites.FillSiteCombo();
                if (llstSites.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  DisableRibbon " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
                return true;
            }
        }
        /// <summary>
        /// GetPressed
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public bool GetPressed(Office.IRibbonControl control)
        {
            // Pressed state comes from per-document flags, so after another workbook becomes
            // current, invalidating the toggle shows that workbook's state.
            switch (control.Id)
            {
                case "btnCoAuther":
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive)
                    {
                        return true;
                    }
                    else
                        return false;


                case "tglbtnSocial":
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
            }
            return false;
        }

        /// <summary>
        /// btnCoAuther_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        public void btnCoAuther_Click(Office.IRibbonControl control, bool pressed)
        {
            try
            {
                // Each click handler starts with ExitEditMode before it touches workbook or pane
                // state.
                ExitEditMode();
                // Both flags follow the toggle, so GetPressed reports the new state when the
                // control is redrawn.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = pressed;
                ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Visible = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsTaskPaneVisible = pressed;
                ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Width = 300;
                // Tells the shared task pane it was opened from co-author, selects its first tab
                // and expands the co-author section.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "COAUTHOR";
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.CoauthorExpander.IsExpanded = true;
                // Co-author and social share one pane, so opening one clears the other's flags and
                // the social toggle is redrawn as not pressed.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = false;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnCoAuther_Click " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Invalidated again in finally so the social toggle is redrawn even when a line
                // above throws.
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
        }

        /// <summary>
        /// btnOnLineOffLine_Click
        /// </summary>
        /// <param name="control"></param>
        public void btnOnLineOffLine_Click(Office.IRibbonControl control)
        {
            // Reads settings on each click; this handler has no catch, so a read failure reaches
            // Office.
            mobjSerializer = new Serializer();
            mobjSettingsConfig = mobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
            // Without a network the mode is forced offline and an error message is shown. With a
            // network the mode flips, for example true becomes false, and the settings value
            // follows it.
            if (MSOffice.OfficeApplication.mblnIsNetworkAvailable == false)
            {
                MSOffice.OfficeApplication.mblnIsOnlineMode = false;
                MangoRequestWrapper.mblnIsOnlineMode = false;
                mobjSettingsConfig.MOCSettings.ExcelOnlineOffLine = false;
                mobjSettingsConfig.MOCSettings.ExcelNoNetWorkState = "OnLine";
                ConnectorHelper.ShowMessage("Please check network connection.", "Network Error", "OK", "Error", null);

            }
            else
            {
                MSOffice.OfficeApplication.mblnIsOnlineMode = !MSOffice.OfficeApplication.mblnIsOnlineMode;
                // The request wrapper keeps its own static copy of the mode, so both flags are set
                // to the same value.
                MangoRequestWrapper.mblnIsOnlineMode = MSOffice.OfficeApplication.mblnIsOnlineMode;
                mobjSettingsConfig.MOCSettings.ExcelOnlineOffLine = MSOffice.OfficeApplication.mblnIsOnlineMode;

            }
            // Lets the office application update for the new mode before the settings file is
            // written.
            thisAddIn.mobjOfficeApplication.UpdateOnNetworkAvailability(MSOffice.OfficeApplication.mblnIsNetworkAvailable);
            mobjSerializer.SaveSettingsConfig(mobjSettingsConfig, Helper.GetSettingsConfigFile());
        }

        /// <summary>
        /// GetBtnOnlineLabel
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public string GetBtnOnlineLabel(Office.IRibbonControl control)
        {
            string lstrLabel = String.Empty;
            try
            {
                switch (control.Id)
                {
                    case "btnOnLineOffLine":
                        {
                            // Label is "Go Online" when either flag is false; for example, online
                            // mode with no network still offers "Go Online".
                            if ((MSOffice.OfficeApplication.mblnIsOnlineMode == false) || (MSOffice.OfficeApplication.mblnIsNetworkAvailable == false))
                            {
                                lstrLabel = "Go Online";
                            }
                            else
                                lstrLabel = "Go Offline";
                            return lstrLabel;
                        }

                    case "menuOnLineOffLine":
                        {
                            // The status menu shows "Offline" under the same condition and
                            // "Online" only when both flags are true.
                            if ((MSOffice.OfficeApplication.mblnIsOnlineMode == false) || (MSOffice.OfficeApplication.mblnIsNetworkAvailable == false))
                            {
                                lstrLabel = "Offline";
                            }
                            else
                                lstrLabel = "Online";
                            return lstrLabel;
                        }
                }
                // IDs other than the two buttons get an empty label.
                return String.Empty;
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("ExcelRibbon.cs-  GetBtnOnlineLabel " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
                return String.Empty;
            }


        }

        /// <summary>
        /// btnFileUpdates_Click
        /// </summary>
        /// <param name="control"></param>
        public void btnFileUpdates_Click(Office.IRibbonControl control)
        {
            try
            {
                ExitEditMode();
                FileUpdates();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs- btnFileUpdates_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("XLSRibbon.cs- btnFileUpdates_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        #region FileUpdates
        /// <summary>
        /// Captures the current document and this thread's Dispatcher here on the UI thread, then
        /// runs UpdatesAvailable on a thread-pool thread through BeginInvoke.
        /// </summary>
        private void FileUpdates()
        {
            TwoArgumentDelegate lobjUpdatesAvailableDelegate = new TwoArgumentDelegate(UpdatesAvailable);
            lobjUpdatesAvailableDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        private void UpdatesAvailable(MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            bool lblnUpdatesAvailable;
            string lstrErrorResponse = string.Empty;
            // Server query on the worker thread; the document fills the ref string when the
            // request fails.
            lblnUpdatesAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            // Sends the result back to the captured Dispatcher so DocumentUpdates runs on the UI
            // thread that owns the workbook and its windows.
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new DocumentUpdatesDelegate(DocumentUpdates), pobjOfficeDocument, lblnUpdatesAvailable, lstrErrorResponse);
        }

        private void DocumentUpdates(MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse)
        {
            // A non-empty error response skips the update step; nothing else is done here.
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable);
            }
        }
        #endregion

        /// <summary>
        /// btnHelp_Click
        /// </summary>
        /// <param name="control"></param>
        public void btnHelp_Click(Office.IRibbonControl control)
        {
            try
            {
                ExitEditMode();
                // Help reuses the Setting dialog with its help flag set, and the dialog is always
                // a new instance.
                mobjSetting = new Setting();
                Helper.CreateModalDialog(mobjSetting);
                mobjSetting.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                mobjSetting.ShowInTaskbar = false;
                mobjSetting.mblnIsHelpClick = true;
                mobjSetting.ShowDialog();
                // Invalidate the online, offline button of ribbon tab based on setting saved information.
                mobjCurrentRibbon.InvalidateControl("btnSettings");
                // The whole ribbon is invalidated, because settings can change mode and sites that
                // many GetEnabled and label callbacks depend on.
                mobjCurrentRibbon.Invalidate();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnHelp_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// btnMerge_Click
        /// </summary>
        /// <param name="control"></param>
        public void btnMerge_Click(Office.IRibbonControl control)
        {
            try
            {
                ExitEditMode();
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs- btnMerge_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("XLSRibbon.cs- btnMerge_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        #region Merge
        private void Merge()
        {
            // The merge timer job is started on the UI thread before the background check begins.
            DoWorkDelegate lobjMergeAvailableDelegate = new DoWorkDelegate(DownLoadAndMerge);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            lobjMergeAvailableDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        private void DownLoadAndMerge(MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            // Server check on a pool thread; this overload returns only a bool, and its result is
            // stored on the document.
            pobjOfficeDocument.mblnIsMergeAvailable = pobjOfficeDocument.UpdatesAvailable();
            if (mblnIsMergeClick)
            {
                // The ribbon flag stays set while DownloadAndMerge runs on the UI thread, and
                // MergeLocalCopy clears it right after.
                pobjOfficeDocument.mblnIsRibbonMergeClick = true;
            }
            // Posts MergeLocalCopy to the UI thread with the document as its only argument.
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new MergeLocalCopyDelegate(MergeLocalCopy), pobjOfficeDocument);
        }

        private void MergeLocalCopy(MSOffice.OfficeDocument pobjOfficeDocument)
        {
            pobjOfficeDocument.DownloadAndMerge(false, false);
            pobjOfficeDocument.mblnIsRibbonMergeClick = false;
        }
        #endregion

        /// <summary>
        /// btnOpen_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        public void btnOpen_Click(Office.IRibbonControl control, bool pressed)
        {
            try
            {
                ExitEditMode();
                // Static Connector flag and start time mark the open as coming from the ribbon and
                // let later log lines measure how long it takes.
                Connector.mblnIsOpenClicked = true;
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Stage);
                Connector.mdtStart = DateTime.Now;
                Helper.WriteToLogFile("Start Time Of Open Ribbon Button Clicked Time : " + Connector.mdtStart.ToString(), LoggingLevel.Stage);
                // Wait cursor shows while the open dialog is being built; ShowDialog then blocks
                // until the user closes it.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                Helper.CreateModalDialog(mobjOpenFile);
                mobjOpenFile.ShowInTaskbar = false;
                mobjOpenFile.ShowDialog();
                // After the dialog closes, the Open button and the add-in's tab are refreshed for
                // whatever document is now current.
                mobjCurrentRibbon.InvalidateControl("btnOpen");
                thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnOpen_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }

        }

        /// <summary>
        /// ExitEditMode
        /// </summary>
        public void ExitEditMode()
        {
            try
            {
                // Makes Excel visible, activates the active cell and calls FindNext with all
                // criteria missing. Any COM failure, such as having no active cell, is logged and
                // swallowed so the calling handler still goes on.
                object SearchRange = System.Reflection.Missing.Value;
                thisAddIn.Application.Visible = true;
                thisAddIn.Application.ActiveCell.Activate();
                thisAddIn.Application.ActiveCell.FindNext(SearchRange);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  ExitEditMode " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// btnOverwrite_Click
        /// </summary>
        /// <param name="control"></param>
        public void btnOverwrite_Click(Office.IRibbonControl control)
        {
            try
            {
                ExitEditMode();
                Overwrite();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs- btnOverwrite_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("XLSRibbon.cs- btnOverwrite_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        #region Overwrite
        /// <summary>
        /// Same pattern as FileUpdates: document and UI Dispatcher are captured here, the server
        /// check runs on a pool thread, and the result returns to OverWriteLocalCopyFile.
        /// </summary>
        private void Overwrite()
        {
            try
            {
                DoWorkDelegate lobjOverwriteLocalDelegate = new DoWorkDelegate(OverwriteLocal);
                lobjOverwriteLocalDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs- Overwrite " + ex.Message, LoggingLevel.Error);
            }
        }

        private void OverwriteLocal(MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            string lstrErrorResponse = string.Empty;
            // The update flag and any error text are computed off the UI thread and passed to the
            // Dispatcher as arguments.
            bool lblnUpdatesAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new OverWriteLocalFileDelegate(OverWriteLocalCopyFile), pobjOfficeDocument, lblnUpdatesAvailable, lstrErrorResponse);
        }

        private void OverWriteLocalCopyFile(MSOffice.OfficeDocument pobjOfficeDocument, bool pblnIsUpdate, string pstrErrorResponse)
        {
            // The overwrite runs only when the check reported no error; otherwise it is skipped
            // here.
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.OverwriteLocal(pblnIsUpdate);
            }
        }
        #endregion

        /// <summary>
        /// btnSaveandPublish_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="ispressed"></param>
        public void btnSaveandPublish_Click(Office.IRibbonControl control, bool ispressed)
        {
            // Folder, name and site start empty or null and are filled either from the save dialog
            // or from the server document's stored properties.
            string lstrFolderID = string.Empty;
            string lstrFileName = string.Empty;
            Site lobjSite = null;
            try
            {
                ExitEditMode();
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    // A server document the user may not edit is refused with a message before any
                    // flag is set.
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && !thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage("You are not authorized to save the file");
                        return;
                    }
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    // The current name is taken from the active workbook first; after the save it
                    // is replaced with the chosen file name.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActiveWorkbook.Name;
                    // Created in both branches; the server branch never shows it but still passes
                    // its Dispatcher to SaveDocument.
                    mobjSavePublishFile = new SavePublishFile();
                    if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        mobjSavePublishFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                        mobjSavePublishFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                        Helper.CreateModalDialog(mobjSavePublishFile);
                        mobjSavePublishFile.ShowInTaskbar = false;
                        mobjSavePublishFile.ShowDialog();
                        // Values are read even when the dialog was cancelled; the mblnIsClosed
                        // check below then stops the save.
                        lstrFolderID = mobjSavePublishFile.mstrFolderID;
                        lstrFileName = mobjSavePublishFile.mstrFileName;
                        lobjSite = mobjSavePublishFile.mobjSite;
                        // The upload goes ahead only when the dialog set mblnIsClosed; otherwise
                        // the handler returns, and finally still refreshes the button.
                        if (!mobjSavePublishFile.mblnIsClosed)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // A server document is saved again under its stored name and site, with an
                        // empty folder id and no dialog shown.
                        lstrFolderID = string.Empty;
                        lstrFileName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.FileName.Trim();
                        lobjSite = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite;
                    }
                    // Blocks until the progress window closes, because SaveFileToCloud ends with
                    // ShowDialog.
                    SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, lstrFolderID, lstrFileName, lobjSite, mobjSavePublishFile.Dispatcher);
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = lstrFileName;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnSaveandPublish_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // The save button is refreshed on every path, including the early returns above.
                mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
            }
        }

        private void SaveDocument(MSOffice.OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjCurrentDispatcher)
        {
            // The target is stored in fields because the worker's DoWork handler reads it from
            // there; a second save would overwrite these before the first finished.
            mobjCurrentDocument = pobjCurrentDocument;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFileName;
            mobjSite = pobjSite;
            SaveFileToCloud();
        }

        private void SaveFileToCloud()
        {
            // A Windows Forms context is installed on this UI thread so the BackgroundWorker,
            // which captures the current context when started, raises ProgressChanged and
            // RunWorkerCompleted here.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            // Marks the document as being saved; CloseProgressbar clears it when the worker
            // completes.
            mobjCurrentDocument.mblnIsSavingDocument = true;
            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += lobjBackgroundWorker_RunWorkerCompleted;
            mobjBackgroundWorker.ProgressChanged += lobjBackgroundWorker_ProgressChanged;
            // The worker is started before the window is shown. Its completion is posted through
            // the context installed above and runs once ShowDialog's message loop is pumping,
            // where CloseProgressbar closes the window.
            mobjBackgroundWorker.RunWorkerAsync();
            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.ShowInTaskbar = false;
            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            // Save As gives a "Saving" title with the quoted file name and resets the flag; a
            // plain online save gets the helper's message.
            if (mblnSaveAsClicked)
            {
                mobjProgressBarWindow.Title = "Saving ";
                mobjProgressBarWindow.ProgressBarFileName.Text = "Saving " + '"' + mstrFilename + '"' + ".";
                mblnSaveAsClicked = false;
            }
            else
            {
                mobjProgressBarWindow.Title = "Save Online";
                mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            }
            // Modal wait: returns once CloseProgressbar or the cancel button closes the window.
            mobjProgressBarWindow.ShowDialog();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets CancellationPending on the worker; the upload stops only if
            // Save checks it. Closing the window here ends ShowDialog right away.
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int lintProgressPercentage;
            // UserState carries an array of file sizes when the uploader supplies one; any other
            // object gives null here.
            long[] llngFileSizes = e.UserState as long[];
            lintProgressPercentage = e.ProgressPercentage;
            // The percentage and sizes are shown in the progress window by the shared office
            // helper.
            MSOffice.OfficeApplication.SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintProgressPercentage, llngFileSizes);
        }

        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the upload, including after a cancel. It closes the
            // window and shows any error, then keeps the error set, logs an exception of the
            // worker, or, when Save succeeded, refreshes the controls that depend on server state.
            CloseProgressbar();
            if (mobjCurrentDocument.dsError != null)
            {
                // With an error the social, co-author and update controls are not refreshed.
                mdsUploadError = mobjCurrentDocument.dsError;
            }
            else if (e.Error != null)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  lobjBackgroundWorker_RunWorkerCompleted " + e.Error.Message + ": :" + e.Error.StackTrace, LoggingLevel.Error);
            }
            else if ((bool)e.Result)
            {
                mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
                mobjCurrentRibbon.InvalidateControl("btnCoAuther");
                mobjCurrentRibbon.InvalidateControl("btnFileUpdates");
            }
        }

        private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread; the worker is passed by ref so Save can report progress and
            // see cancellation through it. Save's result goes to the completion.
            e.Result = mobjCurrentDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }

        private delegate void CloseProgressbarWindowDelegate();
        /// <summary>
        /// Closes the progress window and clears the saving flag. When the current document holds
        /// an error whose first UploadError row has a status other than "200", or that has no
        /// UploadError row, an error window is shown.
        /// </summary>
        private void CloseProgressbar()
        {
            mobjProgressBarWindow.Close();
            mobjCurrentDocument.mblnIsSavingDocument = false;
            // The status comes from row 0 of the "UploadError" table of the current document's
            // error set; an error set without such a row counts as a failure too.
            DataSet lobjError = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError;
            string lstrStatus = lobjError != null && lobjError.Tables["UploadError"] != null && lobjError.Tables["UploadError"].Rows.Count > 0 ? Convert.ToString(lobjError.Tables["UploadError"].Rows[0]["status"]) : string.Empty;
            if ((lobjError != null) && (lstrStatus != "200"))
            {
                mobjErrorMessageWindow = new ErrorMessageWindow();
                Helper.CreateModalDialog(mobjErrorMessageWindow);
                mobjErrorMessageWindow.ShowInTaskbar = false;
                // Status "409" shows the merge variant of the error window and wires its merge
                // button; any other status shows the plain error image.
                if (lstrStatus == "409")
                {
                    mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                    mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                }
                else
                {
                    mobjErrorMessageWindow.SetImageProperty("ERROR");
                }
                // The message comes from the "info" column of the first row when the table has
                // rows, else a fixed upload-error text is used.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables.Count > 0 && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"] != null && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                {
                    mobjErrorMessageWindow.ErrorMessage = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();

                }
                else
                {
                    mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                }
                
                mobjErrorMessageWindow.Title = "Error";
                mobjErrorMessageWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Handles the merge button in the upload error window: clears the error set and closes the
        /// window, then downloads and merges, restarts the merge timer job and reinitialises the
        /// ribbon tab.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;
                mobjErrorMessageWindow.Close();
            }
            // Called with the second argument true, unlike MergeLocalCopy's false, false.
            thisAddIn.mobjOfficeApplication.CurrentDocument.DownloadAndMerge(false, true);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        /// <summary>
        /// btnSaveAs_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="ispressed"></param>
        public void btnSaveAs_Click(Office.IRibbonControl control, bool ispressed)
        {
            try
            {
                // Save As always shows its dialog, even for server documents, and then saves
                // online under the chosen folder, name and site.
                ExitEditMode();
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActiveWorkbook.Name;
                    mobjSaveAs = new SaveAs();
                    mobjSaveAs.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    mobjSaveAs.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    Helper.CreateModalDialog(mobjSaveAs);
                    mobjSaveAs.ShowInTaskbar = false;
                    mobjSaveAs.ShowDialog();
                    // The button is refreshed whether or not the dialog was confirmed.
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    if (mobjSaveAs.mblnIsClosed)
                    {
                        // Set right before SaveDocument so SaveFileToCloud gives the progress
                        // window the Save As title.
                        mblnSaveAsClicked = true;
                        SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, mobjSaveAs.mstrFolderID, mobjSaveAs.mstrFileName, mobjSaveAs.mobjSite, mobjSaveAs.Dispatcher);
                        thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = mobjSaveAs.mstrFileName;
                    }
                    else
                    {
                        // Cancelled: no Save clears the flag, so later saves are uploaded again.
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                    }
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnSaveAs_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// btnSaveLocal_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="ispressed"></param>

        public void btnSaveLocal_Click(Office.IRibbonControl control, bool ispressed)
        {
            // Wait cursor is set before any work and reset to the arrow in finally.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Dialog lobjSaveAsDialog = null;
            ErrorMessageWindow objWindow = null;
            try
            {
                ExitEditMode();
                // A server document is saved in place with Excel's Save, and an information window
                // then shows where the local copy is.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                {
                    // Both flags are raised only around the Save call and lowered right after, also
                    // when it throws, so only a save started here runs with them set.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                    try
                    {
                        thisAddIn.Application.ActiveWorkbook.Save();
                    }
                    finally
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                        thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;
                    }
                    objWindow = new ErrorMessageWindow();
                    // The message quotes the document name and the active workbook's folder path.
                    objWindow.ErrorMessage = "\"" + thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName + "\"" + " has been saved locally to your FenroDor for Office folder: " + "\"" + thisAddIn.Application.ActiveWorkbook.Path.ToString().Trim() + "\"" + ".";
                    objWindow.SetImageProperty("INFO");
                    Helper.CreateModalDialog(objWindow);
                    objWindow.ShowInTaskbar = false;
                    objWindow.Title = "Save Local";
                    objWindow.ShowDialog();
                }
                else
                {
                    // An empty Path means the workbook has never been saved, so Excel's Save As
                    // dialog is shown instead of saving in place.
                    if (thisAddIn.Application.ActiveWorkbook.Path == string.Empty)
                    {
                        lobjSaveAsDialog = thisAddIn.Application.Dialogs[XlBuiltInDialog.xlDialogSaveAs];
                        // Dialog.Show takes thirty optional arguments, all filled with Missing, so
                        // the dialog opens with Excel's defaults.
                        lobjSaveAsDialog.Show(System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    }
                    else
                    {
                        thisAddIn.Application.ActiveWorkbook.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnSaveLocal_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // The button and then the whole ribbon are refreshed on every path, including
                // after an exception.
                mobjCurrentRibbon.InvalidateControl("btnSaveLocal");
                mobjCurrentRibbon.Invalidate();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// btnSettings_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="ispressed"></param>

        public void btnSettings_Click(Office.IRibbonControl control, bool ispressed)
        {
            try
            {
                ExitEditMode();
                // A new Setting dialog is shown modally; whatever it saves is picked up by the
                // full ribbon invalidate below.
                mobjSetting = new Setting();
                Helper.CreateModalDialog(mobjSetting);
                mobjSetting.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                mobjSetting.ShowInTaskbar = false;
                mobjSetting.ShowDialog();
                // Invalidate the online, offline button of ribbon tab based on setting saved information.
                mobjCurrentRibbon.InvalidateControl("btnSettings");
                mobjCurrentRibbon.Invalidate();
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  btnSettings_Click " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// tglbtnSocial_Click
        /// </summary>
        /// <param name="control"></param>
        /// <param name="pressed"></param>
        public void tglbtnSocial_Click(Office.IRibbonControl control, bool pressed)
        {
            // Mirror of btnCoAuther_Click for the social panel: it shows the shared task pane at
            // width 300 and expands the document information section.
            try
            {
                ExitEditMode();
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = pressed;
                ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Visible = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsTaskPaneVisible = pressed;
                ((Microsoft.Office.Tools.CustomTaskPane)(thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane)).Width = 300;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "SOCIAL";
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.DocumentInformationExpander.IsExpanded = true;
                // Opening the social panel clears the co-author flags, so the co-author toggle is
                // redrawn as not pressed.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = false;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
                mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
            catch (Exception objException)
            {
                Helper.WriteToLogFile("XLSRibbon.cs-  tglbtnSocial_Click " + objException.Message + ": :" + objException.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Invalidated again in finally so the co-author toggle is redrawn even when a line
                // above throws.
                mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
        }
        #endregion

        #region Delegate

        /// <summary>
        /// Signature used to marshal a document, update flag and error text to the UI thread;
        /// DocumentUpdatesDelegate below has the same shape.
        /// </summary>
        private delegate void OverWriteLocalFileDelegate(MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        private delegate void DocumentUpdatesDelegate(MSOffice.OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);

        /// <summary>
        /// Signature for background jobs that get the document and the UI Dispatcher; BeginInvoke
        /// on it runs the target on the thread pool.
        /// </summary>
        private delegate void DoWorkDelegate(MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);

        /// <summary>
        /// Takes one document argument and is used only to post MergeLocalCopy to the UI thread.
        /// </summary>
        private delegate void MergeLocalCopyDelegate(MSOffice.OfficeDocument pobjOfficeDocument);
        private delegate void TwoArgumentDelegate(MSOffice.OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void UploadFileDelegate(MSOffice.OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjDispatcher);
        /// <summary>
        /// Parameterless delegate that lets GetEnabled start GetNewCookies with BeginInvoke.
        /// </summary>
        private delegate void GetNewCookiesDelegate();
        #endregion
    }
}
