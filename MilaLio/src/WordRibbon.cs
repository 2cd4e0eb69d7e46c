/*
 * Drives the Word ribbon for the add-in. Office first takes the ribbon XML from GetCustomUI and
 * then calls Ribbon_Load. After that it keeps calling GetVisible, GetImage, GetEnabled, GetPressed
 * and GetBtnOnlineLabel, which read the static online and network flags on OfficeApplication and
 * the current OfficeDocument reached through ThisAddIn. Click handlers open modal dialogs or
 * change document flags, then call InvalidateControl so Office asks those callbacks again. Update,
 * merge and overwrite checks run on thread-pool delegates and send their results back through the
 * Dispatcher taken on the clicking thread. Online saves store their arguments in fields, upload on
 * a BackgroundWorker and block on a modal progress window until the upload finishes and closes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using WelleRen;
using MilaLio.Properties;
using OfficeConnectUI;
using ErrorMessageWindow = OfficeConnectUI.ErrorMessageWindow;
using OfficeConnectUI.MSOffice;
using Utility;

namespace MilaLio
{
	/// <summary>
	/// Office finds the callbacks named in the ribbon XML by late binding through COM, so this
	/// class and its public callback methods must stay COM visible and public.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WordRibbon : IRibbonExtensibility
    {
        #region Private/Protected/Internal Variables
        /// <summary>
        /// Replaced by a new Setting each time Settings or Help is clicked; the instance made here
        /// is only the starting value.
        /// </summary>
        private Setting mobjSetting = new Setting();
        /// <summary>
        /// Set in Ribbon_Load and shared with ThisAddIn; every InvalidateControl call in this class
        /// depends on it having been set first.
        /// </summary>
        private IRibbonUI mobjCurrentRibbon;
        /// <summary>
        /// Set only by the constructor that takes the add-in; nearly every callback goes through it
        /// to reach Word's Application and the add-in's OfficeApplication.
        /// </summary>
        private ThisAddIn thisAddIn;
        /// <summary>
        /// Kept as a field so the chosen folder, file name, site and close flag can be read after
        /// ShowDialog returns.
        /// </summary>
        private SavePublishFile mobjSavePublishFile;
        private OpenFile mobjOpenFile;
        private SaveAs mobjSaveAs;
        private MainWindow mobjMainWindow = new MainWindow();
        private TaskPaneWindow mobjTaskPaneWindow;
        /// <summary>
        /// Becomes true only inside GetNewCookies once a site has been found; while it is false,
        /// each enabled query for btnSettings starts another background login and update check.
        /// </summary>
        private bool mblnIsLoginCalled;
        /// <summary>
        /// Set by btnSaveAs_Click just before SaveDocument, then read and cleared in
        /// SaveFileToCloud to pick the progress window's title, so the next plain publish shows
        /// "Save Online" again.
        /// </summary>
        private bool mblnSaveAsClicked;
        /// <summary>
        /// Holds the document's upload error dataset after an upload completes with errors; left
        /// unchanged when an upload succeeds.
        /// </summary>
        public DataSet mdsUploadError = null;
        private ProgressBarWindow mobjProgressBarWindow = null;
        /// <summary>
        /// Kept as a field so MergeButton_PreviewMouseLeftButtonDown can close the same window
        /// whose Merge button raised it.
        /// </summary>
        private ErrorMessageWindow mobjErrorMessageWindow;
        /// <summary>
        /// Set by btnMerge_Click; DownLoadAndMerge reads it to mark the document's merge as started
        /// from the ribbon.
        /// </summary>
        private bool mblnIsMergeClick;
        /// <summary>
        /// Field copies reused by btnOnLineOffLine_Click, which reads the settings config, changes
        /// the online flags and writes it back.
        /// </summary>
        private Serializer mobjSerializer;
        private SettingsConfig mobjSettingsConfig;
        #endregion Private/Protected/Internal Variables

        #region Constructor
        /// <summary>
        /// Leaves thisAddIn null, so callbacks that reach the add-in cannot run on an instance
        /// built this way.
        /// </summary>
        public WordRibbon()
        {
        }

        /// <summary>
        /// Keeps the add-in whose Word Application and OfficeApplication every callback below works
        /// through.
        /// </summary>
        public WordRibbon(ThisAddIn pobjThisAddIn)
        {
            this.thisAddIn = pobjThisAddIn;
        }
        #endregion Constructor

        #region IRibbonExtensibility Members

        /// <summary>
        /// Returns the same embedded XML whatever ribbonID Office passes, so every ribbon that asks
        /// gets this layout; the result is null if the resource cannot be found.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("MilaLio.WordRibbon.xml");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs the automatic update check at most once per reminder interval: it reads the
        /// settings file and goes on only if CheckForUpdates is on and Helper reports the interval
        /// since LastCheckForUpdateTime has passed. A missing config (null) does nothing, and any
        /// exception is only logged.
        /// </summary>
        private void CheckforUpdateAuto()
        {
            try
            {
                // These are locals, not the fields btnOnLineOffLine_Click reuses, so this check never
                // touches the config that the click reads.
                Serializer lobjSerializer = new Serializer();
                SettingsConfig lobjSettingsConfig = null;
                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (lobjSettingsConfig != null && lobjSettingsConfig.MOCSettings.CheckForUpdates)
                {
                    bool lblnIsReminderDue = Helper.CheckForUpdates24Hours(lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime);
                    if (lblnIsReminderDue)
                    {
                        Setting lobjSetting = new Setting();
                        lobjSetting.CheckForUpdate("CHECKFORUPGRADE_AUTO");
                        // The time is stamped only after the check has run and is saved at once,
                        // so a failure in CheckForUpdate leaves the old time and the check stays
                        // due.
                        lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime = System.DateTime.Now;
                        lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, Helper.GetSettingsConfigFile());
                    }
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  CheckforUpdates24houes " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        #region CallBacks
        #region Life Cycle Callbacks
        /// <summary>
        /// This calls when Custom Ribbon is Loaded So creating CustomTaskpane for this Ribbon
        /// </summary>
        /// <param name="ribbonUI">to retrieve Ribbon UI instance that lets us refreshes the ribbon </param>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            // Any exception is logged and swallowed; if it happens before the ribbon is stored,
            // mobjCurrentRibbon stays unset.
            try
            {
                string lstrApplicationVersion = string.Empty;
                //Getting version from Office Application
                string lstrVersion = this.thisAddIn.Application.Version;
                // Keeps the major part of Word's version string, e.g. "14.0" gives "14", which
                // sets "Office 2010"; majors other than 14 and 12 leave Helper.mstrOfficeVersion
                // unchanged.
                lstrApplicationVersion = lstrVersion.Split('.')[0];
                if (Convert.ToInt32(lstrApplicationVersion) == 14)
                {
                    Helper.mstrOfficeVersion = "Office 2010";
                }
                else if (Convert.ToInt32(lstrApplicationVersion) == 12)
                {
                    Helper.mstrOfficeVersion = "Office 2007";
                }
                Helper.WriteToLogFile("WordRibbon.cs-  ribbonLoaded : Start", LoggingLevel.Info);
                // The IRibbonUI is stored here and also handed to ThisAddIn so both can invalidate
                // controls and make Office requery their callbacks.
                this.mobjCurrentRibbon = ribbonUI;
                this.thisAddIn.mobjCurrentRibbon = this.mobjCurrentRibbon;
                // OfficeApplication invalidates controls through its own CurrentRibbon; ThisAddIn_Startup
                // hands it over instead when the ribbon loads before the office application exists.
                if (this.thisAddIn.mobjOfficeApplication != null) this.thisAddIn.mobjOfficeApplication.CurrentRibbon = ribbonUI;
                Helper.WriteToLogFile("WordRibbon.cs-  ribbonLoaded : End", LoggingLevel.Info);
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  ribbonLoaded " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }
        /// <summary>
        /// Scans the assembly's manifest resource names and reads the first one that matches,
        /// ignoring case, to its end as text; returns null when no name matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                // Ordinal comparison ignoring case, so "milalio.wordribbon.xml" would match the
                // requested name as well.
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (System.IO.StreamReader resourceReader = new System.IO.StreamReader(
                        asm.GetManifestResourceStream(resourceNames[i])))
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

        #region Visiblity CallBacks

        /// <summary>
        /// This is the Visible callback  of Ribbon for exentions attribute
        /// </summary>
        /// <param name="control">to check the visibility control for </param>
        /// <returns> True or False</returns>
        public bool GetVisible(IRibbonControl control)
        {
            // Tag is a string, so == compares its value: only controls whose Tag is exactly
            // "FenroDor", case included, are shown, and all others, including those without a Tag,
            // are hidden.
            if (control.Tag == "FenroDor")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Image Callback
        /// <summary>
        /// Sets the Image to control
        /// </summary>
        /// <param name="control">to set the image to particular control</param>
        /// <returns>Image</returns>
        public Bitmap GetImage(IRibbonControl control)
        {
            try
            {
                // Maps each control Id to its embedded bitmap; an unknown Id returns null, so
                // Office shows no custom image for it.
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

                    // With no network the menu always shows the offline icon whatever the mode
                    // flag says; only with a network does the online mode flag choose between the
                    // two icons.
                    case "menuOnLineOffLine":
                        if (OfficeApplication.mblnIsNetworkAvailable == false)
                        {
                            return Resources.offline1;
                        }
                        else
                        {
                            if (OfficeApplication.mblnIsOnlineMode)
                            {
                                return Resources.online1;
                            }
                            else
                            {
                                return Resources.offline1;
                            }
                        }

                    // In online mode this returns the go-offline icon; in offline mode the break
                    // leaves the switch and the method returns the check_updates bitmap below.
                    case "btnOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode)
                        {
                            return Resources.go_offline;
                        }
                        else
                        {
                            break;
                        }

                    default:
                        return null;
                }
                // Reached only through the break for btnOnLineOffLine while not in online mode;
                // every other case returns inside the switch.
                return Resources.check_updates;
            }
            catch (Exception lobjEx)
            {
                // Any failure while loading a resource is logged and the control gets no image
                // rather than the error reaching Office.
                Helper.WriteToLogFile("WordRibbon.cs-  GetImage " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
                return null;
            }
        }
        #endregion

        #region Enabled Callbacks

        /// <summary>
        /// This sets the controls Enabled  attribute
        /// </summary>
        /// <param name="control">the control to set the enabled property</param>
        /// <returns>True or False</returns>
        public bool GetEnabled(IRibbonControl control)
        {
            // True when at least one site profile exists, meaning the
            // controls may be enabled. DisableRibbon rereads the site list on every GetEnabled
            // call.
            bool lblnEnableRibbon = !this.DisableRibbon();
            try
            {
                switch (control.Id)
                {
                    case "btnSaveAsDraft":
                        return lblnEnableRibbon;

                    case "btnSaveLocal":
                        // Saving locally needs an open document; with none open the button is
                        // disabled even when a profile exists.
                        if (this.thisAddIn.Application.Documents.Count > 0)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }

                    case "btnSaveandPublish":
                        // Publishing needs online mode, an available network and an open document,
                        // and then also a site profile through lblnEnableRibbon.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && this.thisAddIn.Application.Documents.Count > 0)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }

                    case "btnSaveAs":
                        // Save As to the server has the same conditions as Save Online.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && this.thisAddIn.Application.Documents.Count > 0)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }

                    case "btnOpen":
                        // Opening server files needs online mode and a network but no open
                        // document.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }
                    case "menuShare":
                        return lblnEnableRibbon;

                    case "btnCoAuther":
                        // Co-authoring is enabled only for a server document while online with a
                        // network and a profile; when any condition fails, this branch also hides
                        // the document's task pane, so a requery can close the pane.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && this.thisAddIn.mobjOfficeApplication.CurrentDocument != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Visible = false;
                            return false;
                        }
                    case "menuUpdate":
                        // Same conditions as co-authoring, but a disabled update menu does not
                        // touch the task pane.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && this.thisAddIn.mobjOfficeApplication.CurrentDocument != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            return false;
                        }

                    case "tglbtnSocial":
                        // Same conditions as co-authoring, and a disabled Social button also hides
                        // the document's task pane.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && this.thisAddIn.mobjOfficeApplication.CurrentDocument != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Visible = false;
                            return false;
                        }
                    case "btnFileUpdates":
                        return lblnEnableRibbon;

                    case "btnMerge":
                        return lblnEnableRibbon;

                    case "btnOverwrite":
                        return lblnEnableRibbon;
                       
                    case "btnSettings":
                        // Settings is always enabled; with no network it returns at once and
                        // starts no login.
                        if (!(OfficeApplication.mblnIsNetworkAvailable))
                        {
                            return true;
                        }

                        // While no login has completed, each enabled query for this button starts
                        // GetNewCookies in the background and runs the automatic update check
                        // synchronously before returning true.
                        if (!mblnIsLoginCalled)
                        {
                            GetNewCookiesDelegate lobjNewCookiesDelegate = new GetNewCookiesDelegate(GetNewCookies);
                            // BeginInvoke runs GetNewCookies on a thread-pool thread, so Office's
                            // enabled query does not wait for the login request.
                            lobjNewCookiesDelegate.BeginInvoke(null, null);

                            CheckforUpdateAuto();
                        }

                        return true;

                    case "menuOnLineOffLine":
                        return lblnEnableRibbon;

                    case "btnOnLineOffLine":
                        return lblnEnableRibbon;

                    // Any control Id not listed here is reported as disabled.
                    default:
                        return false;
                }
            }
            catch (Exception lobjEx)
            {
                // An exception in any case is logged and reported as disabled, so a control whose
                // check failed cannot be clicked.
                Helper.WriteToLogFile("WordRibbon.cs-  GetEnabled " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Disable the ribbon if no profiles found in config file
        /// </summary>
        /// <returns>True if no profile found</returns>
        public bool DisableRibbon()
        {
            // Returns true, meaning profile-dependent controls are disabled, when FillSiteCombo
            // yields no sites or when reading them throws; false only when at least one site
            // exists.
            FenroDorSites lobjFenroDorSites = null;
            List<Site> lobjSiteCombo = new List<Site>();
            try
            {
                lobjFenroDorSites = new FenroDorSites();
                lobjSiteCombo = lobjFenroDorSites.FillSiteCombo();
                if (lobjSiteCombo.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  DisableRibbon " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
                return true;
            }
        }
        #endregion Enabled Callbacks

        #region Pressed Callback

        /// <summary>
        /// This Callback to set the Pressed  status of rib
        /// </summary>
        /// <param name="control"> required Ribbon Control</param>
        /// <returns> True if control is pressed else false</returns>
        public bool GetPressed(IRibbonControl control)
        {
            // Reports the toggle state from the current document's flags, so switching documents
            // shows each document's own pane state; with no current document both toggles are
            // shown unpressed.
            switch (control.Id)
            {
                case "btnCoAuther":
                    if (this.thisAddIn.mobjOfficeApplication.CurrentDocument != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                case "tglbtnSocial":
                    if (this.thisAddIn.mobjOfficeApplication.CurrentDocument != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                default:
                    return false;
            }
        }
        #endregion Pressed Callback

        /// <summary>
        /// Gets the latest cookies for FenroDor before ribbon is active.
        /// </summary>
        public void GetNewCookies()
        {
            // Signs in to the first configured site only, using its URL plus "/api/login.json" and
            // the stored user ID and password, and saves a non-empty response as that site's
            // cookies. It does nothing when no site exists and logs any exception.
            FenroDorSites lobjFenroDorSites = null;
            List<Site> lobjSiteCombo = new List<Site>();
            Connector lobjConnector;
            string lstrResponse = string.Empty;
            try
            {
                lobjFenroDorSites = new FenroDorSites();
                lobjSiteCombo = lobjFenroDorSites.FillSiteCombo();
                if (lobjSiteCombo.Count > 0)
                {
                    lobjConnector = new Connector(lobjSiteCombo[0].URL.Trim());
                    // The times before and after Authenticate are taken only to log how long the
                    // login call took.
                    DateTime ldtStartTime = DateTime.Now;
                    lobjConnector.Authenticate(lobjSiteCombo[0].URL.Trim() + "/api/login.json", lobjSiteCombo[0].UserID, lobjSiteCombo[0].Password, out lstrResponse);
                    DateTime ldtEndTime = DateTime.Now;
                    Helper.WriteToLogFile("Difference for getting the Response From Authenticate API  Time-Difference : " + (ldtEndTime - ldtStartTime).ToString(), LoggingLevel.Info);
                    // An empty response leaves the stored cookies as they were.
                    if (lstrResponse != string.Empty)
                    {
                        lobjFenroDorSites.AddCookies(lobjSiteCombo[0], lstrResponse);
                    }

                    // Set once a site exists and Authenticate returned, whether or not a response
                    // came back; an exception before this leaves it false, so the next Settings
                    // enabled query tries again.
                    mblnIsLoginCalled = true;
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DisableRibbon " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        #region Click Call backs

        /// <summary>
        ///  To Hide/UnHide the Left Ribbon control (CustomTaskpane)
        /// </summary>
        /// <param name="control">required ribbon control</param>
        /// <param name="pressed">pressed state of ribbon</param>
        public void btnCoAuther_Click(IRibbonControl control, bool pressed)
        {
            // Uses the toggle's pressed state for both the document's co-author flag and the
            // pane's visibility. It sets the pane width, selects the first dashboard tab, expands
            // the co-author section and clears the social flag so only one toggle shows as
            // pressed.
            try
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Visible = pressed;
                // The pane is set to a width of 300 on every click, so any width the user dragged
                // it to is lost.
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Width = 300;
                // RibbonClick tells the task-pane expander control which ribbon button opened it.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "COAUTHOR";
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.CoauthorExpander.IsExpanded = true;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
                // Refreshing the Ribbon
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnCoAuther_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Repeated in finally so the Social toggle is refreshed even if changing the pane
                // threw part way through.
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
        }

        /// <summary>
        /// Rereads the settings config on every click. Without a network it forces offline mode in
        /// both static flags, stores WordOnlineOffLine false and WordNoNetWorkState "OnLine", and
        /// shows an error. With a network it flips online mode. Either way it tells
        /// OfficeApplication the network state and then saves the config.
        /// </summary>
        public void btnOnLineOffLine_Click(IRibbonControl control)
        {
            mobjSerializer = new Serializer();
            mobjSettingsConfig = mobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
            if (OfficeApplication.mblnIsNetworkAvailable == false)
            {
                OfficeApplication.mblnIsOnlineMode = false;
                MangoRequestWrapper.mblnIsOnlineMode = false;
                mobjSettingsConfig.MOCSettings.WordOnlineOffLine = false;
                mobjSettingsConfig.MOCSettings.WordNoNetWorkState = "OnLine";
                ConnectorHelper.ShowMessage("Please check network connection.", "Network Error", "OK", "Error", null);
            }
            else
            {
                // Toggles the mode, e.g. true becomes false, and copies the new value into
                // MangoRequestWrapper and the config so all three agree.
                OfficeApplication.mblnIsOnlineMode = !OfficeApplication.mblnIsOnlineMode;
                MangoRequestWrapper.mblnIsOnlineMode = OfficeApplication.mblnIsOnlineMode;
                mobjSettingsConfig.MOCSettings.WordOnlineOffLine = OfficeApplication.mblnIsOnlineMode;
            }
            // OfficeApplication is updated before the config is saved, so the add-in reacts to the
            // new mode even if writing the file fails.
            thisAddIn.mobjOfficeApplication.UpdateOnNetworkAvailability(OfficeApplication.mblnIsNetworkAvailable);
            mobjSerializer.SaveSettingsConfig(mobjSettingsConfig, Helper.GetSettingsConfigFile());
        }

        #region GetLabel Callbacks

        /// <summary>
        /// This Callback to set the GetBtnOnlineLabel
        /// </summary>
        /// <param name="control"> required Ribbon Control</param>
        /// <returns>label</returns>
        public string GetBtnOnlineLabel(IRibbonControl control)
        {
            // Online labels appear only when online mode is on and a network is available; if
            // either flag is false the button reads "Go Online" and the menu "Offline", e.g. mode
            // true with no network still shows "Go Online".
            string lstrHeading = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "btnOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode == false || OfficeApplication.mblnIsNetworkAvailable == false)
                        {
                            lstrHeading = "Go Online";
                        }
                        else
                        {
                            lstrHeading = "Go Offline";
                        }

                        return lstrHeading;

                    case "menuOnLineOffLine":
                        if (OfficeApplication.mblnIsOnlineMode == false || OfficeApplication.mblnIsNetworkAvailable == false)
                        {
                            lstrHeading = "Offline";
                        }
                        else
                        {
                            lstrHeading = "Online";
                        }

                        return lstrHeading;

                    default:
                        return string.Empty;
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  GetBtnOnlineLabel " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
                return string.Empty;
            }
        }
        #endregion GetLabel Callbacks

        public void btnFileUpdates_Click(IRibbonControl control)
        {
            try
            {
                // Returns as soon as the background check starts; the result is handled later on
                // the dispatcher thread.
                FileUpdates();
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs- btnFileUpdates_Click " + lobjEx.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("WordRibbon.cs- btnFileUpdates_Click " + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Takes the current document and Dispatcher.CurrentDispatcher on the clicking thread, so
        /// the result goes back to this thread and to the document that was current at click time,
        /// even if the user switches documents meanwhile.
        /// </summary>
        private void FileUpdates()
        {
            TwoArgumentDelegate lobjTwoArgumentDelegate = new TwoArgumentDelegate(UpdatesAvailable);
            lobjTwoArgumentDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread: it asks the server whether the document has updates, then
        /// posts the answer and any error text to the captured dispatcher instead of touching the
        /// document's UI here.
        /// </summary>
        private void UpdatesAvailable(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            bool lblnIsUpdate;
            string lstrErrorResponse = string.Empty;
            lblnIsUpdate = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new DocumentUpdatesDelegate(DocumentUpdates), pobjOfficeDocument, lblnIsUpdate, lstrErrorResponse);
        }

        /// <summary>
        /// Runs on the dispatcher thread; a non-empty error response means the check failed, so
        /// nothing is shown or changed.
        /// </summary>
        private void DocumentUpdates(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse)
        {
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable);
            }
        }

        /// <summary>
        /// Opens the same Setting dialog as Settings but with mblnIsHelpClick set. After the modal
        /// dialog closes, the whole ribbon is invalidated because settings may change the site list
        /// that drives GetEnabled. Exceptions here are logged.
        /// </summary>
        public void btnHelp_Click(IRibbonControl control)
        {
            try
            {
                this.mobjSetting = new Setting();
                Helper.CreateModalDialog(this.mobjSetting);
                mobjSetting.objOfficeApplication = this.thisAddIn.mobjOfficeApplication;
                this.mobjSetting.ShowInTaskbar = false;
                this.mobjSetting.mblnIsHelpClick = true;
                this.mobjSetting.ShowDialog();
                this.mobjCurrentRibbon.InvalidateControl("btnSettings");
                this.mobjCurrentRibbon.Invalidate();
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnHelp_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        public void btnMerge_Click(IRibbonControl control)
        {
            try
            {
                // Set before Merge so DownLoadAndMerge, running later on another thread, marks
                // this merge as started from the ribbon.
                mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs- btnMerge_Click " + lobjEx.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("WordRibbon.cs- btnMerge_Click " + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Starts the document's merge timer job on the clicking thread, then runs the server check
        /// in the background with the current dispatcher and document captured for the result.
        /// </summary>
        private void Merge()
        {
            //  Update timer
            DoWorkDelegate lobjMergeDelegate = new DoWorkDelegate(DownLoadAndMerge);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            lobjMergeDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread: it records whether the server has a newer version in
        /// mblnIsMergeAvailable and sets the ribbon-merge flag, then posts MergeLocalCopy to the
        /// captured dispatcher so the download and merge run on that thread.
        /// </summary>
        private void DownLoadAndMerge(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            pobjOfficeDocument.mblnIsMergeAvailable = pobjOfficeDocument.UpdatesAvailable();
            if (mblnIsMergeClick)
            {
                pobjOfficeDocument.mblnIsRibbonMergeClick = true;
            }
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new MergeLocalCopyDelegate(MergeLocalCopy), pobjOfficeDocument);
        }

        /// <summary>
        /// Runs on the dispatcher thread; the ribbon-merge flag is cleared after DownloadAndMerge
        /// returns so later merges from elsewhere are not taken as ribbon clicks.
        /// </summary>
        private void MergeLocalCopy(OfficeDocument pobjOfficeDocument)
        {
            pobjOfficeDocument.DownloadAndMerge(false, false);
            pobjOfficeDocument.mblnIsRibbonMergeClick = false;
        }

        public void btnOpen_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                // The static flag and start time on Connector mark the start of an open operation
                // so later logs can measure the time from this click.
                Connector.mblnIsOpenClicked = true;
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Info);
                Connector.mdtStart = DateTime.Now;
                Helper.WriteToLogFile("Start Time Of Open Ribbon Button Clicked Time : " + Connector.mdtStart.ToString(), LoggingLevel.Info);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                this.mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = this.thisAddIn.mobjOfficeApplication;
                Helper.CreateModalDialog(this.mobjOpenFile);
                this.mobjOpenFile.ShowInTaskbar = false;
                // ShowDialog blocks until the user closes OpenFile; the button is refreshed
                // afterwards.
                this.mobjOpenFile.ShowDialog();
                this.mobjCurrentRibbon.InvalidateControl("btnOpen");
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnOpen_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        public void btnOverwrite_Click(IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs- btnOverwrite_Click " + lobjEx.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("WordRibbon.cs- btnOverwrite_Click " + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs OverwriteLocal on the thread pool with the current document and this thread's
        /// dispatcher; only a failure to start the delegate is caught here.
        /// </summary>
        private void Overwrite()
        {
            try
            {
                DoWorkDelegate lobjOverwriteDelegate = new DoWorkDelegate(OverwriteLocal);
                lobjOverwriteDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs- Overwrite " + lobjEx.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread: it checks the server for a newer version and posts the
        /// answer and any error text back to the captured dispatcher.
        /// </summary>
        private void OverwriteLocal(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            bool lblnIsUpdate;
            string lstrErrorMessage = string.Empty;
            lblnIsUpdate = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorMessage);

            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new OverWriteLocalFileDelegate(OverWriteLocalCopyFile), pobjOfficeDocument, lblnIsUpdate, lstrErrorMessage);
        }

        /// <summary>
        /// Runs on the dispatcher thread and overwrites the local copy only when the check gave no
        /// error; pblnIsUpdate tells OverwriteLocal whether a newer server version exists.
        /// </summary>
        private void OverWriteLocalCopyFile(OfficeDocument pobjOfficeDocument, bool pblnIsUpdate, string pstrErrorResponse)
        {
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.OverwriteLocal(pblnIsUpdate);
            }
        }

        /// <summary>
        /// Picks one of three paths. A server document is saved in place with flags marking a
        /// ribbon local save, then an info window shows its folder. A document never saved, with an
        /// empty Path, opens Word's Save As dialog. Any other document is simply saved.
        /// </summary>
        public void btnSaveLocal_Click(IRibbonControl control, bool ispressed)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            Dialog lobjWordDialog = null;
            ErrorMessageWindow lobjErrorMessageWindow = null;
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                {
                    //Save as DMS Files Local
                    this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    // Both flags are raised only for the length of Save, also when it throws, so
                    // save-event handlers elsewhere in the add-in can tell this ribbon local save
                    // from other saves.
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                    try
                    {
                        thisAddIn.Application.ActiveDocument.Save();
                    }
                    finally
                    {
                        this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                        thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;
                    }
                    lobjErrorMessageWindow = new ErrorMessageWindow();
                    // Built after Save, so ActiveDocument.Path gives the folder the file now sits
                    // in.
                    lobjErrorMessageWindow.ErrorMessage = '"' + this.thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName + '"' + " has been saved locally to your FenroDor for Office folder: " + '"' + thisAddIn.Application.ActiveDocument.Path.ToString().Trim() + '"' + ".";
                    lobjErrorMessageWindow.SetImageProperty("INFO");
                    Helper.CreateModalDialog(lobjErrorMessageWindow);
                    lobjErrorMessageWindow.ShowInTaskbar = false;
                    lobjErrorMessageWindow.Title = "Save Local";
                    lobjErrorMessageWindow.ShowDialog();
                }
                else if (thisAddIn.Application.ActiveDocument.Path == string.Empty)
                {
                    //Call into the built-in Save File As dialog box.
                    lobjWordDialog = thisAddIn.Application.Dialogs[WdWordDialog.wdDialogFileSaveAs];
                    // Missing.Value fills the optional COM argument of Dialog.Show, so Word uses
                    // its default.
                    object missing = System.Reflection.Missing.Value;
                    lobjWordDialog.Show(ref missing);
                }
                else
                {
                    thisAddIn.Application.ActiveDocument.Save();
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnSaveLocal_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Runs on every path, including errors, to refresh the ribbon and give the normal
                // cursor back.
                this.mobjCurrentRibbon.InvalidateControl("btnSaveLocal");
                this.mobjCurrentRibbon.Invalidate();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Does nothing without a current document and stops with a message for a server document
        /// the user may not edit. A local document goes through the SavePublishFile dialog for
        /// folder, name and site. A server document reuses its stored name and site with an empty
        /// folder ID. SaveDocument then blocks until the upload ends, and the document name is
        /// updated afterwards.
        /// </summary>
        public void btnSaveandPublish_Click(IRibbonControl control, bool ispressed)
        {
            string lstrFolderID = string.Empty;
            string lstrFileName = string.Empty;
            Site lobjSite = null;
            try
            {
                if (this.thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    if (this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        if (this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit == false)
                        {
                            this.thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage("You are not authorized to save the file");
                            return;
                        }
                    }

                    this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    // The current Word file name is recorded before the dialog so SavePublishFile
                    // can offer it.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActiveDocument.Name;
                    this.mobjSavePublishFile = new SavePublishFile();
                    if (this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument == false)
                    {
                        mobjSavePublishFile.OfficeDoc = this.thisAddIn.mobjOfficeApplication.CurrentDocument;
                        mobjSavePublishFile.objOfficeApplication = this.thisAddIn.mobjOfficeApplication;
                        Helper.CreateModalDialog(this.mobjSavePublishFile);
                        this.mobjSavePublishFile.ShowInTaskbar = false;
                        this.mobjSavePublishFile.ShowDialog();
                        lstrFolderID = mobjSavePublishFile.mstrFolderID;
                        lstrFileName = mobjSavePublishFile.mstrFileName;
                        lobjSite = mobjSavePublishFile.mobjSite;
                        // Continues only when the dialog sets mblnIsClosed; any other way of
                        // closing, such as cancelling, skips the upload.
                        if (!mobjSavePublishFile.mblnIsClosed)
                        {
                            return;
                        }
                    }
                    else
                    {
                        lstrFolderID = string.Empty;
                        lstrFileName = this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.FileName.Trim();
                        lobjSite = this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite;
                    }

                    // mobjSavePublishFile was created above on both paths, so its Dispatcher is
                    // available even for server documents that never showed the dialog.
                    this.SaveDocument(this.thisAddIn.mobjOfficeApplication.CurrentDocument, lstrFolderID, lstrFileName, lobjSite, this.mobjSavePublishFile.Dispatcher);
                    // Set after SaveDocument returns, i.e. after the progress window has closed.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = lstrFileName;
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnSaveandPublish_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                this.mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
            }
        }

        /// <summary>
        /// Copies the arguments into fields because the BackgroundWorker's DoWork handler takes no
        /// parameters and reads them from there; SaveFileToCloud then blocks until the upload ends.
        /// </summary>
        private void SaveDocument(OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjCurrentDispatcher)
        {
            this.mobjCurrentDocument = pobjCurrentDocument;
            this.mstrFolderID = pstrFolderID;
            this.mstrFilename = pstrFileName;
            this.mobjSite = pobjSite;
            SaveFileToCloud();
        }

        /// <summary>
        /// Shared between SaveDocument and the worker handlers; the modal progress window lets only
        /// one upload at a time use them.
        /// </summary>
        string mstrFolderID;
        string mstrFilename;
        Site mobjSite;
        OfficeDocument mobjCurrentDocument;

        private delegate void UploadFileDelegate(OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjDispatcher);

        /// <summary>
        /// Installing a WindowsFormsSynchronizationContext before RunWorkerAsync makes the
        /// BackgroundWorker raise ProgressChanged and RunWorkerCompleted on this thread. The worker
        /// starts before ShowDialog, whose message loop then handles those events; completion
        /// closes the window and ShowDialog returns.
        /// </summary>
        private void SaveFileToCloud()
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            this.mobjCurrentDocument.mblnIsSavingDocument = true;
            this.mobjProgressBarWindow = new ProgressBarWindow();
            // Cancel is wired before the window is shown so it works from the first frame.
            this.mobjProgressBarWindow.BtnCancel.Click += new System.Windows.RoutedEventHandler(BtnCancel_Click);
            mobjBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
            // Started before the window is shown; events raised before ShowDialog wait in the
            // message queue until the dialog's loop handles them.
            mobjBackgroundWorker.RunWorkerAsync();
            Helper.CreateModalDialog(this.mobjProgressBarWindow);
            this.mobjProgressBarWindow.ShowInTaskbar = false;
            this.mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";
            // The flag set by Save As chooses the "Saving" title, and it is cleared here so the
            // next publish shows "Save Online".
            if (this.mblnSaveAsClicked == true)
            {
                this.mobjProgressBarWindow.Title = "Saving ";
                this.mobjProgressBarWindow.ProgressBarFileName.Text = "Saving " + '"' + this.mstrFilename + '"' + ".";
                this.mblnSaveAsClicked = false;
            }
            else
            {
                this.mobjProgressBarWindow.Title = "Save Online";
                this.mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(this.mstrFilename);
            }

            this.mobjProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// CancelAsync only sets the worker's CancellationPending flag; closing the window makes
        /// the blocked ShowDialog return, while the upload stops only if the document's Save checks
        /// that flag.
        /// </summary>
        private void BtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.mobjBackgroundWorker.CancelAsync();
            this.mobjProgressBarWindow.Close();
        }

        private System.ComponentModel.BackgroundWorker mobjBackgroundWorker;

        /// <summary>
        /// UserState is read as a long array of size figures, or null if Save reported something
        /// else; both are passed with the percentage to update the progress window's text and bar.
        /// </summary>
        private void lobjBackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            int lintPercentageCompleted;
            long[] llngUploadedSize = e.UserState as long[];
            lintPercentageCompleted = e.ProgressPercentage;
            OfficeApplication.SetProgressBarStatus("Uploaded ", this.mobjProgressBarWindow, lintPercentageCompleted, llngUploadedSize);
        }

        /// <summary>
        /// Runs on the UI thread after the upload: it first closes the progress window and shows
        /// any server error. Then it keeps the document's error dataset, logs an exception of the
        /// worker, or, when Save succeeded, refreshes the collaboration buttons, which a document
        /// just put on the server can now enable.
        /// </summary>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.CloseProgressbar();
            if (this.mobjCurrentDocument.dsError != null)
            {
                this.mdsUploadError = this.mobjCurrentDocument.dsError;
            }
            else if (e.Error != null)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  lobjBackgroundWorker_RunWorkerCompleted " + e.Error.Message + ": :" + e.Error.StackTrace, LoggingLevel.Error);
            }
            else if ((bool)e.Result)
            {
                //  Refreshing the Ribbon
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
                this.mobjCurrentRibbon.InvalidateControl("btnFileUpdates");
            }
            return;
        }

        private void lobjBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; the worker goes by ref so the document's Save can
            // report progress and see cancellation on the same instance. Save's result goes to
            // the completion.
            e.Result = this.mobjCurrentDocument.Save(this.mstrFolderID, this.mstrFilename, this.mobjSite, ref mobjBackgroundWorker);
        }

        private delegate void CloseProgressbarWindowDelegate();

        /// <summary>
        /// Closes the progress bar window
        /// </summary>
        private void CloseProgressbar()
        {
            this.mobjProgressBarWindow.Close();

            thisAddIn.mobjOfficeApplication.CurrentDocument.mblnNewDocument = false;
            // An error set whose first UploadError row has a status other than "200", or that has
            // no UploadError row, counts as a failure.
            DataSet lobjError = this.thisAddIn.mobjOfficeApplication.CurrentDocument.dsError;
            string lstrStatus = lobjError != null && lobjError.Tables["UploadError"] != null && lobjError.Tables["UploadError"].Rows.Count > 0 ? Convert.ToString(lobjError.Tables["UploadError"].Rows[0]["status"]) : string.Empty;
            if (lobjError != null)
            {
                if (lstrStatus != "200")
                {
                    this.mobjErrorMessageWindow = new ErrorMessageWindow();
                    Helper.CreateModalDialog(this.mobjErrorMessageWindow);
                    this.mobjErrorMessageWindow.ShowInTaskbar = false;
                    if (lstrStatus == "409")
                    {
                        this.mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                        this.mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                    }
                    else
                    {
                        this.mobjErrorMessageWindow.SetImageProperty("ERROR");
                    }

                    // The message comes from the first row's "info" column when the UploadError
                    // table has rows; otherwise a generic upload error text is used.
                    if (this.thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables.Count > 0 && this.thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"] != null && this.thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                    {
                        this.mobjErrorMessageWindow.ErrorMessage = this.thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();
                    }
                    else
                    {
                        this.mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                    }

                    this.mobjErrorMessageWindow.Title = "Error";
                    this.mobjErrorMessageWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Clears the document's error dataset and closes the error window. It then downloads and
        /// merges the server version with the second argument true, restarts the merge timer job
        /// and reinitialises the "FenroDor" ribbon tab.
        /// </summary>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.mobjErrorMessageWindow != null)
            {
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;
                this.mobjErrorMessageWindow.Close();
            }

            thisAddIn.mobjOfficeApplication.CurrentDocument.DownloadAndMerge(false, true);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        /// <summary>
        /// Like Save Online but always goes through the SaveAs dialog, and only when it reports
        /// mblnIsClosed. The Save As flag is set before SaveDocument so the progress window is
        /// titled "Saving", and the document name becomes the chosen file name once the upload
        /// returns.
        /// </summary>
        public void btnSaveAs_Click(IRibbonControl control, bool ispressed)
        {
            object missing = System.Reflection.Missing.Value;
            try
            {
                if (this.thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    this.thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = this.thisAddIn.Application.ActiveDocument.Name;
                    this.mobjSaveAs = new SaveAs();
                    mobjSaveAs.OfficeDoc = this.thisAddIn.mobjOfficeApplication.CurrentDocument;
                    mobjSaveAs.objOfficeApplication = this.thisAddIn.mobjOfficeApplication;
                    Helper.CreateModalDialog(this.mobjSaveAs);
                    this.mobjSaveAs.ShowInTaskbar = false;
                    this.mobjSaveAs.ShowDialog();
                    this.mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    if (this.mobjSaveAs.mblnIsClosed)
                    {
                        mblnSaveAsClicked = true;
                        this.SaveDocument(this.thisAddIn.mobjOfficeApplication.CurrentDocument, this.mobjSaveAs.mstrFolderID, this.mobjSaveAs.mstrFileName, this.mobjSaveAs.mobjSite, this.mobjSaveAs.Dispatcher);
                        thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = this.mobjSaveAs.mstrFileName;
                    }
                    else
                    {
                        // Cancelled: no Save clears the flag, so later saves are uploaded again.
                        this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                    }
                }
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnSaveAs_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        public void btnSettings_Click(IRibbonControl control, bool ispressed)
        {
            try
            {
                // A new dialog each time so no state from an earlier Settings or Help use carries
                // over; the whole ribbon is invalidated after it closes because enabled states
                // depend on the sites it edits.
                this.mobjSetting = new Setting();
                Helper.CreateModalDialog(this.mobjSetting);
                mobjSetting.objOfficeApplication = this.thisAddIn.mobjOfficeApplication;
                this.mobjSetting.ShowInTaskbar = false;
                this.mobjSetting.ShowDialog();
                this.mobjCurrentRibbon.InvalidateControl("btnSettings");
                this.mobjCurrentRibbon.Invalidate();
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  btnSettings_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Mirrors the co-author toggle: the pressed state drives the social flag and pane
        /// visibility, the document-information section is expanded and the co-author flag is
        /// cleared. Invalidating btnCoAuther, again in finally, makes GetPressed show it unpressed.
        /// </summary>
        public void tglbtnSocial_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = pressed;
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Visible = pressed;
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane.Width = 300;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "SOCIAL";
                this.thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.DocumentInformationExpander.IsExpanded = true;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
                // Refreshing the Ribbon
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
            catch (Exception lobjEx)
            {
                Helper.WriteToLogFile("WordRibbon.cs-  tglbtnSocial_Click " + lobjEx.Message + ": :" + lobjEx.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
        }
        #endregion Click CallBacks


        #endregion Call backs
        #endregion
        #region Multi-Threading

		/// <summary>
		/// Delegate types used only for BeginInvoke, which runs the target on a thread-pool thread,
		/// or for Dispatcher.BeginInvoke, which runs it back on the UI thread; each signature must
		/// match its target method exactly.
		/// </summary>
		private delegate void DoWorkDelegate(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void TwoArgumentDelegate(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void MergeLocalCopyDelegate(OfficeDocument pobjOfficeDocument);
        private delegate void DocumentUpdatesDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);

        /// <summary>
        /// Gives GetEnabled a way to start the login in the background through BeginInvoke.
        /// </summary>
        private delegate void GetNewCookiesDelegate();
        private delegate void OverWriteLocalFileDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        #endregion
    }
}
