/*
 * Implements the PowerPoint ribbon callbacks for the add-in. Office asks GetCustomUI for the
 * ribbon XML and hands the IRibbonUI to Ribbon_Load. It then calls GetVisible, GetEnabled,
 * GetImage, GetPressed and GetBtnOnlineLabel whenever a control is drawn or invalidated, and calls
 * the *_Click handlers on presses. Enabling depends on the static online and network flags of
 * OfficeApplication and on whether any site is stored. Server checks for updates, merge and
 * overwrite run as thread-pool delegates and send their results back through a captured
 * Dispatcher. An online save keeps its document, folder, name and site in fields so a
 * BackgroundWorker can upload while a modal progress window blocks the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using WelleRen;
using SolnoTo.Properties;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using OfficeConnectUI;
using ErrorMessageWindow = OfficeConnectUI.ErrorMessageWindow;
using OfficeConnectUI.MSOffice;
using Utility;
using Window = System.Windows.Window;

namespace SolnoTo
{
    /// <summary>
    /// This class creates the Fenrodor ribbon.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class PPTRibbon : IRibbonExtensibility
    {
        /// <summary>
        /// Contains Ribbon object.
        /// </summary>
        private IRibbonUI mobjCurrentRibbon;

        /// <summary>
        /// Contains MyThisAddin file 
        /// </summary>
        private ThisAddIn thisAddIn;

        /// <summary>
        /// This variable contains a instance of OfficeConnecUI.SavePublishFile.
        /// Usage : Save the doc.
        /// </summary>
        private SavePublishFile mobjSavePublishFile;

        /// <summary>
        /// This variable contains a instance of OfficeConnecUI.OpenFile.
        /// Usage : To view the list of documents.
        /// </summary>
        private OpenFile mobjOpenFile;

        /// <summary>
        /// This variable contains a instance of OfficeConnecUI.SaveAs.
        /// Usage : To save the current document with new name.
        /// </summary>
        private SaveAs mobjSaveAs;

        /// <summary>
        /// This variable contains a instance of OfficeConnecUI.TaskPaneWindow.
        /// Usage : Show the custom task pane.
        /// </summary>
        private TaskPaneWindow mobjTaskPaneWindow;

        /// <summary>
        /// This flag is used to check the login.
        /// </summary>
        private bool mblnIsLoginCalled = false;

        /// <summary>
        /// This flag is ussed for saveAs.
        /// </summary>
        private bool mblnSaveAsClicked = false;

        /// <summary>
        /// This variable is used to store the upload error.
        /// </summary>
        public DataSet mdsUploadError;

        /// <summary>
        /// This variable contains a instance of WelleRen.ProgressBarWindow.
        /// Usage : To show the progress bar.
        /// </summary>
        private ProgressBarWindow mobjProgressBarWindow;

        /// <summary>
        /// This variable contains a instance of OfficeConnecUI.ErrorMessageWindow.
        /// Usage : To show the error message.
        /// </summary>
        private ErrorMessageWindow mobjErrorMessageWindow;

        /// <summary>
        /// This variable is used to check whether the 
        /// ribbon btn merge clicked.
        /// </summary>
        private bool mblnIsMergeClick;

        /// <summary>
        /// Contains object of Serializer
        /// </summary>
        private Serializer mobjSerializer;

        /// <summary>
        /// Contains SettingsConfig
        /// </summary>
        private SettingsConfig mobjSettingsConfig;
        /// <summary>
        /// Created anew by each SaveFileToCloud call, which also wires the worker's DoWork,
        /// ProgressChanged and RunWorkerCompleted handlers to it. The DoWork handler passes it by
        /// reference into OfficeDocument.Save. BtnCancel_Click requests cancellation on this same
        /// instance.
        /// </summary>
        private BackgroundWorker mobjBackgroundWorker;

        /// <summary>
        /// Folder ID and file name of the pending online save. SaveDocument sets them and
        /// lobjBackgroundWorker_DoWork reads them on the worker thread. The folder ID is empty when
        /// a document already on the server is saved again from btnSaveandPublish_Click.
        /// </summary>
        private string mstrFolderID, mstrFilename;

        /// <summary>
        /// Target site of the pending online save. It is null until the first SaveDocument call,
        /// and each later call overwrites it.
        /// </summary>
        private Site mobjSite = null;

        /// <summary>
        /// Document being uploaded. SaveFileToCloud, DoWork and RunWorkerCompleted all use this
        /// field, while CloseProgressbar reads the error set through the add-in's current document
        /// instead.
        /// </summary>
        private OfficeDocument mobjCurrentDocument = null;
        /// <summary>
        /// Settings dialog. The Settings and Help clicks each replace it with a fresh instance
        /// before showing it, so this first instance is only a starting value.
        /// </summary>
        private Setting mobjSetting = new Setting();

        private MainWindow mobjMainWindow = new MainWindow();

        /// <summary>
        /// Initializes a new instance of the PPTRibbon class.
        /// </summary>
        public PPTRibbon()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PPTRibbon class.
        /// </summary>
        /// <param name="pobjThisAddIn">This is ThisAddIn object</param>
        public PPTRibbon(ThisAddIn pobjThisAddIn)
        {
            // Almost every callback below goes through this add-in reference. The parameterless
            // constructor leaves it null.
            this.thisAddIn = pobjThisAddIn;
        }

        #region Ribbon Callbacks

        /// <summary>
        /// This method return the ribbon xml.
        /// </summary>
        /// <param name="ribbonID">Ribbon ID</param>
        /// <returns>Returns Ribbon xml</returns>
        public string GetCustomUI(string ribbonID)
        {
            // The manifest resource name is matched without regard to case, and null is returned
            // when no embedded resource has that name.
            return GetResourceText("SolnoTo.PPTRibbon.xml");
        }

        /// <summary>
        /// Event called when the ribbon gets load
        /// </summary>
        /// <param name="ribbonUI">This contains a ribbon object</param>
        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            try
            {
                string lstrVersion = string.Empty;

                // Application.Version is a dotted string, and only the part before the first dot
                // is compared. For example, "14.0" gives 14 and sets the 2010 label, and "12.0"
                // gives 12 and sets the 2007 label. Any other major number leaves
                // Helper.mstrOfficeVersion unchanged.
                lstrVersion = thisAddIn.Application.Version;

                string[] lstrOfficeVer = lstrVersion.Split('.');

                // Convert.ToInt32 throws on a non-numeric major part. Because this parse comes
                // first, such an exception is logged by the catch and the ribbon reference below
                // is never stored.
                if (Convert.ToInt32(lstrOfficeVer[0]) == 14)
                {
                    Helper.mstrOfficeVersion = "Office 2010";
                }
                else if (Convert.ToInt32(lstrOfficeVer[0]) == 12)
                {
                    Helper.mstrOfficeVersion = "Office 2007";
                }

                Helper.WriteToLogFile("PPTRibbon.cs-  ribbonLoaded : Start", LoggingLevel.Info);

                // Every InvalidateControl and Invalidate call in this class goes through this
                // stored reference. It is also copied to the add-in so code outside this class can
                // invalidate controls.
                this.mobjCurrentRibbon = ribbonUI;

                this.thisAddIn.mobjCurrentRibbon = this.mobjCurrentRibbon;
                // OfficeApplication invalidates controls through its own CurrentRibbon; ThisAddIn_Startup
                // hands it over instead when the ribbon loads before the office application exists.
                if (this.thisAddIn.mobjOfficeApplication != null) this.thisAddIn.mobjOfficeApplication.CurrentRibbon = ribbonUI;

                Helper.WriteToLogFile("PPTRibbon.cs-  ribbonLoaded : End", LoggingLevel.Info);
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  ribbonLoaded " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Checks for update automatically after every 24hrs
        /// </summary>
        private void CheckforUpdateAuto()
        {
            try
            {
                // Reads the settings file each time the method runs. When the reader returns null,
                // nothing is checked and nothing is written back.
                Serializer lobjSerializer = new Serializer();

                SettingsConfig lobjSettingsConfig = null;

                lobjSettingsConfig = lobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());

                if (lobjSettingsConfig != null)
                {
                    if (lobjSettingsConfig.MOCSettings.CheckForUpdates)
                    {
                        // Helper.CheckForUpdates24Hours decides from the stored last-check time
                        // whether a check is due. Only then is the check run and the current time
                        // saved, so the next automatic check is measured from this moment.
                        if (Helper.CheckForUpdates24Hours(lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime))
                        {
                            Setting lSetting = new Setting();

                            lSetting.CheckForUpdate("CHECKFORUPGRADE_AUTO");

                            lobjSettingsConfig.MOCSettings.LastCheckForUpdateTime = DateTime.Now;

                            // The whole settings object is written back, and the new timestamp is
                            // part of it.
                            lobjSerializer.SaveSettingsConfig(lobjSettingsConfig, Helper.GetSettingsConfigFile());
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  CheckforUpdates24houes " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method gets the new cookies
        /// </summary>
        public void GetNewCookies()
        {
            // Runs on a thread-pool thread, because GetEnabled starts it through BeginInvoke. Its
            // exceptions are caught and logged here, so they never reach the ribbon.
            FenroDorSites lobjMAsites = null;
            List<Site> lobjSites = new List<Site>();
            Connector lobjConnector;
            string lstrCookie = string.Empty;
            try
            {
                lobjMAsites = new FenroDorSites();
                // Only the first stored site is used. With no sites nothing happens and
                // mblnIsLoginCalled stays false, so GetEnabled starts this method again on its
                // next btnSettings query.
                lobjSites = lobjMAsites.FillSiteCombo();
                if (lobjSites.Count > 0)
                {
                    lobjConnector = new Connector(lobjSites[0].URL.Trim());
                    // The two timestamps only measure the authenticate call for the log entry
                    // below.
                    DateTime ldtAuthenticateStartTime = DateTime.Now;
                    // The login URL is the trimmed site URL plus a fixed path. The stored user ID
                    // and password are sent, and the session cookie comes back through the out
                    // parameter.
                    lobjConnector.Authenticate(lobjSites[0].URL.Trim() + "/api/login.json", lobjSites[0].UserID, lobjSites[0].Password, out lstrCookie);
                    DateTime ldtAuthenticateEndTime = DateTime.Now;
                    Helper.WriteToLogFile("Difference for getting the Response From Authenticate API  Time-Difference : " + (ldtAuthenticateEndTime - ldtAuthenticateStartTime) + string.Empty, LoggingLevel.Info);
                    // An empty cookie is not stored, but the login flag below is still set.
                    // After that, GetEnabled does not start another login.
                    if (lstrCookie != string.Empty)
                    {
                        lobjMAsites.AddCookies(lobjSites[0], lstrCookie);
                    }

                    mblnIsLoginCalled = true;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DisableRibbon " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method returns the resource text
        /// </summary>
        /// <param name="resourceName">Resource name</param>
        /// <returns>Resource file name</returns>
        private static string GetResourceText(string resourceName)
        {
            // Scans every manifest resource name instead of opening one by its exact name. This
            // lets the comparison ignore case, and the first matching name wins.
            Assembly asm = Assembly.GetExecutingAssembly();

            string[] resourceNames = asm.GetManifestResourceNames();

            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            // StreamReader detects the encoding from a byte order mark and
                            // otherwise reads UTF-8. The whole resource is returned as one string.
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }

            // Reached only when no resource name matches.
            return null;
        }

        /// <summary>
        /// If this method returns true, the control will be visible. Otherwise, if it returns false, the control will be hidden.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <returns>returns true, the control will be visible</returns>
        public bool GetVisible(IRibbonControl control)
        {
            // The string == operator compares ordinally and is case-sensitive. Only controls whose
            // ribbon XML tag is exactly the compared string are shown, and a null tag hides the
            // control.
            if (control.Tag == "FenroDor")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets image based on online/offline
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>Returns the image</returns>
        public Bitmap GetImage(IRibbonControl control)
        {
            try
            {
                // Maps each control ID to a bitmap from the project resources. Group IDs get their
                // group images here too, and any ID not listed gets null.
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

                    case "menuOnLineOffLine":
                        // The status menu shows the online image only when the network is
                        // available and online mode is on. If either flag is false, it shows the
                        // offline image.
                        if (OfficeApplication.mblnIsNetworkAvailable)
                        {
                            if (OfficeApplication.mblnIsOnlineMode)
                            {
                                return Resources.online1;
                            }

                            return Resources.offline1;
                        }

                        return Resources.offline1;
                        
                    case "btnOnLineOffLine":
                        // This image follows only the online-mode flag, without the network check
                        // used by the status menu. The check_updates image is what the toggle
                        // shows while offline.
                        if (OfficeApplication.mblnIsOnlineMode)
                        {
                            return Resources.go_offline;
                        }

                        return Resources.check_updates;
                }

                return null;
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetImage " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// This method get enabled.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <returns>Returns bool</returns>
        public bool GetEnabled(IRibbonControl control)
        {
            try
            {
                // Makes sure the add-in tracks a document before any case below reads
                // CurrentDocument, creating the first one if none exists. A failure is only
                // logged, and evaluation continues.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument == null)
                {
                    thisAddIn.mobjOfficeApplication.AddFirstDocument();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile(exp.Message, LoggingLevel.Error);
            }

            // DisableRibbon returns true when no site is stored, so this local is true only when
            // at least one site exists. Most cases return it directly, which disables those
            // controls until a site is saved.
            bool lblnEnableRibbon = !DisableRibbon();
            try
            {
                switch (control.Id)
                {
                    case "btnSaveAsDraft":
                        return lblnEnableRibbon;
                    case "btnSaveLocal":
                        // Save Local needs at least one open presentation in PowerPoint. It does
                        // not depend on online mode or network.
                        if (thisAddIn.Application.Presentations.Count > 0)
                        {
                            return lblnEnableRibbon;
                        }

                        return false;
                    case "btnSaveandPublish":
                        // Online save needs online mode, an available network, a tracked document
                        // and a stored site. If any of these is missing, the button is greyed out.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                        {
                            return lblnEnableRibbon;
                        }

                        return false;
                    case "btnSaveAs":
                        // Save As uses exactly the same conditions as the online save.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                        {
                            return lblnEnableRibbon;
                        }

                        return false;

                    case "btnOpen":
                        // Opening from the server needs online mode and network but no current
                        // document. That allows opening even with no tracked document.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable)
                        {
                            return lblnEnableRibbon;
                        }

                        return false;

                    case "menuShare":
                        return lblnEnableRibbon;
                    case "btnCoAuther":
                        // Co-author is enabled only for a server document, while online, with
                        // network and a stored site. Otherwise its task pane is hidden as well as
                        // the button disabled, so an open pane does not outlive those conditions.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Visible = false;
                            return false;
                        }

                    case "menuUpdate":
                        // The update menu uses the same conditions as co-author but leaves the
                        // task pane alone.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }

                        return false;
                    case "tglbtnSocial":
                        // Social uses the same conditions as co-author. Because both share one
                        // task pane, the else branch hides that shared pane too.
                        if (OfficeApplication.mblnIsOnlineMode && OfficeApplication.mblnIsNetworkAvailable && thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument && lblnEnableRibbon)
                        {
                            return lblnEnableRibbon;
                        }
                        else
                        {
                            ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Visible = false;

                            return false;
                        }
                    case "btnFileUpdates":
                        return lblnEnableRibbon;
                    case "btnMerge":
                        // Merge is always disabled once Helper.mblnIsPowerpoint2007 is set.
                        // SaveDocument sets that flag for major versions below 14, and for those
                        // versions CloseProgressbar offers overwrite instead of merge.
                        if (Helper.mblnIsPowerpoint2007 == true)
                        {
                            return false;
                        }

                        return lblnEnableRibbon;
                    case "btnOverwrite":
                        return lblnEnableRibbon;
                    case "btnSettings":
                        // Settings is always enabled, so it doubles as the place where the first
                        // background login starts. While the network is up and no login has
                        // finished, each query starts GetNewCookies and runs the automatic update
                        // check.
                        if (OfficeApplication.mblnIsNetworkAvailable)
                        {
                            if (!mblnIsLoginCalled)
                            {
                                // BeginInvoke runs GetNewCookies on the thread pool with no
                                // callback. CheckforUpdateAuto, by contrast, runs synchronously on
                                // the ribbon thread inside this callback.
                                GetNewCookiesDelegate lobjGetNewCookiesDelegate = new GetNewCookiesDelegate(GetNewCookies);
                                lobjGetNewCookiesDelegate.BeginInvoke(null, null);
                                CheckforUpdateAuto();
                            }

                            return true;
                        }
                        else
                        {
                            return true;
                        }

                    case "menuOnLineOffLine":
                        return lblnEnableRibbon;
                    case "btnOnLineOffLine":
                        return lblnEnableRibbon;
                    default:
                        // Any control ID not listed is disabled.
                        return false;
                }
            }
            catch (Exception exp)
            {
                // Any exception while evaluating a case disables that control instead of
                // propagating to Office.
                Helper.WriteToLogFile("PPTRibbon.cs-  GetEnabled " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Disables Ribbon
        /// </summary>
        /// <returns>Returns true</returns>
        public bool DisableRibbon()
        {
            FenroDorSites lMAsites = null;
            List<Site> lSites = new List<Site>();
            try
            {
                lMAsites = new FenroDorSites();
                // Returns true when the stored site list is empty, and also when reading it
                // throws. Both cases disable most of the ribbon through GetEnabled.
                lSites = lMAsites.FillSiteCombo();
                if (lSites.Count == 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DisableRibbon " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
                return true;
            }
        }

        /// <summary>
        /// This method checks whether the ribbon is selected.
        /// </summary>
        /// <param name="control">Contains the ribbon control</param>
        /// <returns>Returns bool</returns>
        public bool GetPressed(IRibbonControl control)
        {
            // Toggle state comes from flags on the current document that the click handlers set,
            // so each presentation keeps its own pane state. With no current document, both
            // toggles read as released.
            switch (control.Id)
            {
                case "btnCoAuther":
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive == true)
                    {
                        return true;
                    }

                    return false;
                case "tglbtnSocial":
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument != null && thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive == true)
                    {
                        return true;
                    }

                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This method occurs whrn the ribbon btn coAuther is clicked.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="pressed">If press is true,occurs.false,otherwise</param>
        public void btnCoAuther_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                // The pressed state is copied to the clicked flag, the active flag, the pane's
                // visibility and the stored visibility together. This keeps GetPressed and the
                // pane in step.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = pressed;
                ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Visible = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsTaskPaneVisible = pressed;
                ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Width = 300;
                // Before the co-author section is expanded, the expander control is pointed at
                // this document and told which button opened it. The first dashboard tab is also
                // selected.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "COAUTHOR";
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.CoauthorExpander.IsExpanded = true;
                // Co-author and social share one pane, so opening co-author clears the social
                // flags. Invalidating tglbtnSocial then makes Office call GetPressed again and
                // draw that toggle released.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = false;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = false;
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnCoAuther_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Invalidated again in finally so the social toggle is redrawn even when an
                // earlier step threw.
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
            }
        }

        /// <summary>
        /// This method occurs when the ribbon btn offline is clicked.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        public void btnOnLineOffLine_Click(IRibbonControl control)
        {
            // The settings file is read on each click and kept in fields, so the new mode is saved
            // along with the other settings at the end.
            mobjSerializer = new Serializer();
            mobjSettingsConfig = mobjSerializer.ReadSettingsConfig(Helper.GetSettingsConfigFile());
            // Without network, the mode is forced offline, the saved online setting is set to
            // false, and the no-network state is written before the user is warned. With network,
            // the mode simply flips.
            if (!OfficeApplication.mblnIsNetworkAvailable)
            {
                OfficeApplication.mblnIsOnlineMode = false;
                mobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine = false;
                MangoRequestWrapper.mblnIsOnlineMode = false;
                mobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState = "OnLine";
                ConnectorHelper.ShowMessage("Please check network connection.", "Network Error", "OK", "Error", (Window)null);
            }
            else
            {
                OfficeApplication.mblnIsOnlineMode = !OfficeApplication.mblnIsOnlineMode;
                // MangoRequestWrapper keeps its own static copy of the mode, so that copy,
                // OfficeApplication's flag and the saved setting are all changed together.
                MangoRequestWrapper.mblnIsOnlineMode = OfficeApplication.mblnIsOnlineMode;
                mobjSettingsConfig.MOCSettings.PowerPointOnlineOffLine = OfficeApplication.mblnIsOnlineMode;
            }

            // Refreshes the add-in for the current network state before the settings are written
            // back to disk.
            thisAddIn.mobjOfficeApplication.UpdateOnNetworkAvailability(OfficeApplication.mblnIsNetworkAvailable);
            mobjSerializer.SaveSettingsConfig(mobjSettingsConfig, Helper.GetSettingsConfigFile());
        }

        /// <summary>
        /// Gets button online label
        /// </summary>
        /// <param name="control">Ribbon control</param>
        /// <returns>btn </returns>
        public string GetBtnOnlineLabel(IRibbonControl control)
        {
            string btnOnline = string.Empty;
            try
            {
                switch (control.Id)
                {
                    case "btnOnLineOffLine":
                        // No network counts the same as offline for the labels. Both flags must be
                        // true for the button to read "Go Offline" and the menu to read "Online".
                        if (!OfficeApplication.mblnIsOnlineMode || !OfficeApplication.mblnIsNetworkAvailable)
                        {
                            btnOnline = "Go Online";
                        }
                        else
                        {
                            btnOnline = "Go Offline";
                        }

                        return btnOnline;
                    case "menuOnLineOffLine":
                        if (!OfficeApplication.mblnIsOnlineMode || !OfficeApplication.mblnIsNetworkAvailable)
                        {
                            btnOnline = "Offline";
                        }
                        else
                        {
                            btnOnline = "Online";
                        }

                        return btnOnline;
                    default:
                        return string.Empty;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  GetBtnOnlineLabel " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
                return string.Empty;
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button fileUpdates is pressed.
        /// </summary>
        /// <param name="control">This ontains a ribbon control.</param>
        public void btnFileUpdates_Click(IRibbonControl control)
        {
            try
            {
                FileUpdates();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnFileUpdates_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("PPTRibbon.cs- btnFileUpdates_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method checks file updates.
        /// </summary>
        private void FileUpdates()
        {
            // Dispatcher.CurrentDispatcher is taken on the ribbon thread before the work moves to
            // the thread pool. That gives UpdatesAvailable a way to hand its result back to the
            // thread that owns the document's UI.
            TwoArgumentDelegate lobjTwoArgumentDelegate = new TwoArgumentDelegate(UpdatesAvailable);
            lobjTwoArgumentDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        private void UpdatesAvailable(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            string lstrErrorResponse = string.Empty;
            // Runs on the thread pool. The server check fills lstrErrorResponse with any error text, and
            // the result is then queued to the captured dispatcher instead of being acted on here.
            bool lblnUpdateAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            pobjDispatcher.BeginInvoke(
                DispatcherPriority.Normal, new DocumentUpdatesDelegate(DocumentUpdates), pobjOfficeDocument, lblnUpdateAvailable, lstrErrorResponse);
        }

        /// <summary>
        /// This method checks whether the document has Updates.
        /// </summary>
        /// <param name="pobjOfficeDocument">This is an OfficeDocument object.</param>
        /// <param name="pblnUpdatesAvailable">True is Updataes are available.false, otherwise.</param>
        /// <param name="pstrErrorResponse">Error resoponse is string </param>
        private void DocumentUpdates(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse)
        {
            // A non-empty error response means the check failed, so DocumentUpdates is not called
            // and nothing more happens here.
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.DocumentUpdates(pblnUpdatesAvailable);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon btn Help is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        public void btnHelp_Click(IRibbonControl control)
        {
            try
            {
                // Help reuses the settings window with mblnIsHelpClick set. A new window is built
                // for each click because a closed WPF window cannot be shown again.
                mobjSetting = new Setting();

                Helper.CreateModalDialog(mobjSetting);
                mobjSetting.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                mobjSetting.ShowInTaskbar = false;

                mobjSetting.mblnIsHelpClick = true;

                mobjSetting.ShowDialog();
                // After the dialog closes, the whole ribbon is invalidated. Every control then
                // re-queries GetEnabled, GetImage and its label against the current sites and
                // mode.
                mobjCurrentRibbon.InvalidateControl("btnSettings");
                mobjCurrentRibbon.Invalidate();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnHelp_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btnMerge is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        public void btnMerge_Click(IRibbonControl control)
        {
            try
            {
                // Nothing in this class clears this flag, so once set it stays true for the life
                // of this ribbon object. DownLoadAndMerge reads it on every later merge run.
                this.mblnIsMergeClick = true;
                Merge();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnMerge_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("PPTRibbon.cs- btnMerge_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btnMerge is pressed.
        /// </summary>
        private void Merge()
        {
            DoWorkDelegate lobjDoWorkDelegate = new DoWorkDelegate(DownLoadAndMerge);
            // The merge timer job is started on the ribbon thread before the background check
            // begins.
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            // The server check runs on the thread pool, with the current dispatcher captured for
            // the return trip.
            lobjDoWorkDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
        }

        /// <summary>
        /// Download and merge method
        /// </summary>
        /// <param name="pobjOfficeDocument">this is an OfficeDocument object</param>
        /// <param name="pobjDispatcher">This is an Dispatcher object</param>
        private void DownLoadAndMerge(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            // Runs off the ribbon thread. The result of the server check is stored on the document
            // as mblnIsMergeAvailable before the merge step reads the document.
            pobjOfficeDocument.mblnIsMergeAvailable = pobjOfficeDocument.UpdatesAvailable();
            if (this.mblnIsMergeClick)
            {
                pobjOfficeDocument.mblnIsRibbonMergeClick = true;
            }

            // The merge itself is queued to the captured dispatcher thread, with the document as
            // its only argument.
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new MergeLocalCopyDelegate(MergeLocalCopy), pobjOfficeDocument);
        }

        /// <summary>
        /// This method downloads and merges the local copy.
        /// </summary>
        /// <param name="pobjOfficeDocument">this is an OfficeDocument object.</param>
        private void MergeLocalCopy(OfficeDocument pobjOfficeDocument)
        {
            // The ribbon-merge flag is reset right after DownloadAndMerge returns, so it is true
            // only during that call.
            pobjOfficeDocument.DownloadAndMerge(false, false);
            pobjOfficeDocument.mblnIsRibbonMergeClick = false;
        }

        /// <summary>
        /// This method occurs when the ribbon button btn Open is pressed is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="pressed">If this is true a list of file is displayedfalse, otherwise.</param>
        public void btnOpen_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                // These static Connector fields record that an open was started and when. The
                // start time is also written to the log for timing.
                Connector.mblnIsOpenClicked = true;
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Info);
                Connector.mdtStart = DateTime.Now;
                Helper.WriteToLogFile("Start Time Of Open Ribbon Button Clicked Time : " + Connector.mdtStart.ToString(), LoggingLevel.Info);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                mobjOpenFile = new OpenFile();
                mobjOpenFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;

                // ShowDialog blocks until the open dialog closes. Only then is the Open button
                // invalidated so Office re-queries its state.
                Helper.CreateModalDialog(mobjOpenFile);
                mobjOpenFile.ShowInTaskbar = false;
                mobjOpenFile.ShowDialog();
                mobjCurrentRibbon.InvalidateControl("btnOpen");
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnOpen_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btnOverWrite is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        public void btnOverwrite_Click(IRibbonControl control)
        {
            try
            {
                Overwrite();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- btnOverwrite_Click " + ex.Message, LoggingLevel.Error);
                Helper.WriteToLogFile("PPTRibbon.cs- btnOverwrite_Click " + ex.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method overwrite the document.
        /// </summary>
        private void Overwrite()
        {
            try
            {
                DoWorkDelegate lobjDoWorkDelegate = new DoWorkDelegate(OverwriteLocal);
                // Like the update check, the server query runs on the thread pool and the
                // overwrite itself is queued back to the captured dispatcher.
                lobjDoWorkDelegate.BeginInvoke(thisAddIn.mobjOfficeApplication.CurrentDocument, Dispatcher.CurrentDispatcher, null, null);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPTRibbon.cs- Overwrite " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method overwrites the local copy.
        /// </summary>
        /// <param name="pobjOfficeDocument">this is an OfficeDocument object.</param>
        /// <param name="pobjDispatcher">this is a Dispatcher object.</param>
        private void OverwriteLocal(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher)
        {
            string lstrErrorResponse = string.Empty;
            // Runs on the thread pool. Any error text from the server check is carried to
            // OverWriteLocalCopyFile along with the result.
            bool lblnUpdateAvailable = pobjOfficeDocument.UpdatesAvailable(ref lstrErrorResponse);
            pobjDispatcher.BeginInvoke(DispatcherPriority.Normal, new OverWriteLocalFileDelegate(OverWriteLocalCopyFile), pobjOfficeDocument, lblnUpdateAvailable, lstrErrorResponse);
        }

        /// <summary>
        /// This method overwrites local copy
        /// </summary>
        /// <param name="pobjOfficeDocument">Tis is an OfficeDocument object.</param>
        /// <param name="pblnIsUpdate">bool</param>
        /// <param name="pstrErrorResponse">Error is string</param>
        private void OverWriteLocalCopyFile(OfficeDocument pobjOfficeDocument, bool pblnIsUpdate, string pstrErrorResponse)
        {
            // The overwrite runs only when the check returned no error text. OverwriteLocal
            // receives whether updates were found.
            if (pstrErrorResponse == string.Empty)
            {
                pobjOfficeDocument.OverwriteLocal(pblnIsUpdate);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btn Save local is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="ispressed">bool </param>
        public void btnSaveLocal_Click(IRibbonControl control, bool ispressed)
        {
            // The wait cursor is set first, and the finally block below restores the arrow cursor
            // whichever branch runs.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            FileDialog lobjFileDialog = null;
            ErrorMessageWindow lobjErrMsgWindow = null;
            try
            {
                // There are three cases. A server document is saved in place and a confirmation is
                // shown, an unsaved new presentation gets a Save As dialog, and any other local
                // file is simply saved.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument == true)
                {
                    // The document and application flags are set just before Save and cleared
                    // right after it, also when it throws. That makes them true only while
                    // PowerPoint's save is running.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = true;
                    try
                    {
                        thisAddIn.Application.ActivePresentation.Save();
                    }
                    finally
                    {
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                        thisAddIn.mobjOfficeApplication.mblnIsSaveLocalClicked = false;
                    }
                    lobjErrMsgWindow = new ErrorMessageWindow();
                    // The confirmation shows the tracked document name and the presentation's
                    // folder path, trimmed, as read after the save.
                    lobjErrMsgWindow.ErrorMessage = '"' + thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName + '"' + " has been saved locally to your FenroDor for Office folder: " + '"' + thisAddIn.Application.ActivePresentation.Path.ToString().Trim() + '"' + ".";
                    lobjErrMsgWindow.SetImageProperty("INFO");
                    
                    Helper.CreateModalDialog(lobjErrMsgWindow);
                    lobjErrMsgWindow.ShowInTaskbar = false;
                    lobjErrMsgWindow.Title = "Save Local";
                    lobjErrMsgWindow.ShowDialog();
                }
                else if (thisAddIn.Application.ActivePresentation.Path == string.Empty)
                {
                    lobjFileDialog = thisAddIn.Application.get_FileDialog(MsoFileDialogType.msoFileDialogSaveAs);
                    lobjFileDialog.InitialFileName = thisAddIn.Application.ActivePresentation.Name;
                    // Show returns once the user closes the dialog. SelectedItems is 1-based, so
                    // Item(1) is the first chosen path, which is passed to SaveAs in the default
                    // format.
                    lobjFileDialog.Show();
                    thisAddIn.Application.ActivePresentation.SaveAs(lobjFileDialog.SelectedItems.Item(1), PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                }
                else
                {
                    thisAddIn.Application.ActivePresentation.Save();
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveLocal_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Every path ends by refreshing the ribbon and restoring the arrow cursor.
                mobjCurrentRibbon.InvalidateControl("btnSaveLocal");
                mobjCurrentRibbon.Invalidate();
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btnSaveandPublish is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="ispressed">This is used to check whether the Ribbon button clicked</param>
        public void btnSaveandPublish_Click(IRibbonControl control, bool ispressed)
        {
            string lstrFolderID = string.Empty;
            string lstrFileName = string.Empty;
            Site lobjSite = null;

            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    // A server document the user cannot edit is refused with a message before any
                    // flag is set or dialog opened.
                    if (thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnCanEdit)
                        {
                            thisAddIn.mobjOfficeApplication.CurrentDocument.ShowErrorMessage("You are not authorized to save the file");
                            return;
                        }
                    }

                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;

                    // The tracked name is refreshed from PowerPoint's presentation name before the
                    // save dialog reads the document.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActivePresentation.Name;

                    mobjSavePublishFile = new SavePublishFile();

                    // A document not yet on the server takes its folder, name and site from the
                    // save dialog. When the dialog's mblnIsClosed is false, the method returns
                    // without uploading.
                    if (!thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        mobjSavePublishFile.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                        mobjSavePublishFile.objOfficeApplication = thisAddIn.mobjOfficeApplication;

                        Helper.CreateModalDialog(mobjSavePublishFile);
                        mobjSavePublishFile.ShowInTaskbar = false;
                        mobjSavePublishFile.ShowDialog();
                        lstrFolderID = mobjSavePublishFile.mstrFolderID;
                        lstrFileName = mobjSavePublishFile.mstrFileName;
                        lobjSite = mobjSavePublishFile.mobjSite;

                        if (!mobjSavePublishFile.mblnIsClosed)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // A server document is saved again under its stored file name and site,
                        // with an empty folder ID.
                        lstrFolderID = string.Empty;
                        lstrFileName = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.FileName.Trim();
                        lobjSite = thisAddIn.mobjOfficeApplication.CurrentDocument.mobjProperties.objSite;
                    }

                    // SaveDocument does not return until the upload's progress window closes. The
                    // tracked name below is therefore changed only after the upload has finished
                    // or been cancelled.
                    SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, lstrFolderID, lstrFileName, lobjSite, mobjSavePublishFile.Dispatcher);

                    // The tracked name becomes the file name used for the upload, whether or not
                    // the upload reported an error.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = lstrFileName;
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveandPublish_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                this.mobjCurrentRibbon.InvalidateControl("btnSaveandPublish");
            }
        }

        /// <summary>
        /// This method saves document.
        /// </summary>
        /// <param name="pobjCurrentDocument">This is the current document that needs to be saved.</param>
        /// <param name="pstrFolderID">This is the parent folder id where to save the current document.</param>
        /// <param name="pstrFileName">This is the current document file name.</param>
        /// <param name="pobjSite">This is the site object.</param>
        /// <param name="pobjCurrentDispatcher">This is the current dispatcher.</param>
        private void SaveDocument(OfficeDocument pobjCurrentDocument, string pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjCurrentDispatcher)
        {
            // The arguments are stored in fields because the BackgroundWorker's DoWork handler
            // takes no parameters of its own. A later call simply replaces them.
            mobjCurrentDocument = pobjCurrentDocument;
            mstrFolderID = pstrFolderID;
            mstrFilename = pstrFileName;
            mobjSite = pobjSite;
            string lstrVersion = thisAddIn.Application.Version;
            string[] lstrOfficeVer = lstrVersion.Split('.');

            // Major versions below 14 set the 2007 flag, which GetEnabled uses to disable Merge
            // and CloseProgressbar uses to offer overwrite. This method sets the flag but never
            // clears it.
            if (Convert.ToInt32(lstrOfficeVer[0]) < 14)
            {
                Helper.mblnIsPowerpoint2007 = true;
            }

            SaveFileToCloud();
        }

        /// <summary>
        /// Save file to cloud
        /// </summary>
        private void SaveFileToCloud()
        {
            // BackgroundWorker captures the current synchronization context when RunWorkerAsync is
            // called. It posts ProgressChanged and RunWorkerCompleted through that context, so
            // installing a Windows Forms context first sends both handlers back to this thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
            // Marks the document as saving. CloseProgressbar clears the mark when the worker
            // completes.
            mobjCurrentDocument.mblnIsSavingDocument = true;
            mobjProgressBarWindow = new ProgressBarWindow();
            mobjProgressBarWindow.BtnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
            
            mobjBackgroundWorker = new BackgroundWorker();
            mobjBackgroundWorker.WorkerReportsProgress = true;
            mobjBackgroundWorker.WorkerSupportsCancellation = true;
            mobjBackgroundWorker.DoWork += new DoWorkEventHandler(lobjBackgroundWorker_DoWork);
            mobjBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lobjBackgroundWorker_RunWorkerCompleted);
            mobjBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(lobjBackgroundWorker_ProgressChanged);
            // The worker starts before the progress window is built and shown. ShowDialog runs a
            // message loop, so the posted progress and completion callbacks are handled while the
            // window is open.
            mobjBackgroundWorker.RunWorkerAsync();
            Helper.CreateModalDialog(mobjProgressBarWindow);
            mobjProgressBarWindow.ShowInTaskbar = false;

            mobjProgressBarWindow.ProgressStatus.Text = "Waiting for server response...";

            // The Save As flag changes only the title and the file text, and it is reset here. A
            // later ordinary save therefore shows the Save Online wording.
            if (mblnSaveAsClicked)
            {
                mobjProgressBarWindow.Title = "Saving ";
                mobjProgressBarWindow.ProgressBarFileName.Text = "Saving  " + '"' + mstrFilename + '"' + ".";
                mblnSaveAsClicked = false;
            }
            else
            {
                mobjProgressBarWindow.Title = "Save Online";
                mobjProgressBarWindow.ProgressBarFileName.Text = Helper.GetSaveOnlineMessage(mstrFilename);
            }
             
            // Blocks the caller until CloseProgressbar or BtnCancel_Click closes the window.
            mobjProgressBarWindow.ShowDialog();
        }

        /// <summary>
        /// This method occurs when the progress bar is closed.
        /// </summary>
        /// <param name="sender">This is an object.</param>
        /// <param name="e">This is routed event args.</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // CancelAsync only sets the worker's CancellationPending flag, so the upload stops
            // early only if Save checks it. RunWorkerCompleted is still raised once DoWork
            // returns.
            mobjBackgroundWorker.CancelAsync();
            mobjProgressBarWindow.Close();
        }

        /// <summary>
        /// This method occurs when the progress is changed.
        /// </summary>
        /// <param name="sender">This is an object.</param>
        /// <param name="e">This is progress changed event args.</param>
        private void lobjBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The as cast yields null when UserState is not an Int64 array, and that null is
            // passed on unchanged to SetProgressBarStatus.
            Int64[] llngResults = e.UserState as Int64[];
            int lintProgressPercentage = e.ProgressPercentage;

            OfficeApplication.SetProgressBarStatus("Uploaded ", mobjProgressBarWindow, lintProgressPercentage, llngResults);
        }

        /// <summary>
        /// This method occurs when the RunWorkerCompleted is raised.
        /// </summary>
        /// <param name="sender">This is an object.</param>
        /// <param name="e">This is RunWorkerCompleted event args.</param>
        private void lobjBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress window is closed and any error dialog shown first. Then a non-null
            // error set is kept in mdsUploadError, an exception of the worker is logged, or when
            // Save succeeded the collaboration buttons are invalidated so they re-check the
            // document's server state.
            CloseProgressbar();
            if (mobjCurrentDocument.dsError != null)
            {
                mdsUploadError = mobjCurrentDocument.dsError;
            }
            else if (e.Error != null)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  lobjBackgroundWorker_RunWorkerCompleted " + e.Error.Message + ": :" + e.Error.StackTrace, LoggingLevel.Error);
            }
            else if ((bool)e.Result)
            {
                this.mobjCurrentRibbon.InvalidateControl("tglbtnSocial");
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
                this.mobjCurrentRibbon.InvalidateControl("btnFileUpdates");
            }
        }

        /// <summary>
        /// This method occurs when DoWOrk is raised.
        /// </summary>
        /// <param name="sender">This is an object.</param>
        /// <param name="e">This is DoWork event args.</param>
        private void lobjBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread with the values SaveDocument stored. The worker goes by
            // reference so Save can report progress through it; its result goes to the completion.
            e.Result = mobjCurrentDocument.Save(mstrFolderID, mstrFilename, mobjSite, ref mobjBackgroundWorker);
        }

        private delegate void CloseProgressbarWindowDelegate();

        /// <summary>
        /// This method closes progress bar window
        /// </summary>
        private void CloseProgressbar()
        {
            // The error is read from the add-in's current document rather than
            // mobjCurrentDocument. An error set whose first UploadError row has a status other
            // than "200", or that has no UploadError row, counts as a failure.
            mobjProgressBarWindow.Close();
            mobjCurrentDocument.mblnIsSavingDocument = false;
            DataSet lobjError = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError;
            string lstrStatus = lobjError != null && lobjError.Tables["UploadError"] != null && lobjError.Tables["UploadError"].Rows.Count > 0 ? Convert.ToString(lobjError.Tables["UploadError"].Rows[0]["status"]) : string.Empty;
            if (lobjError != null && lstrStatus != "200")
            {
                mobjErrorMessageWindow = new ErrorMessageWindow();
                
                Helper.CreateModalDialog(mobjErrorMessageWindow);
                mobjErrorMessageWindow.ShowInTaskbar = false;
                // Status "409" gets a dialog whose merge button either overwrites the local copy
                // when the 2007 flag is set or downloads and merges otherwise. Any other failing
                // status gets the plain error image.
                if (lstrStatus == "409")
                {
                    if (Helper.mblnIsPowerpoint2007)
                    {
                        mobjErrorMessageWindow.SetImageProperty("ERROR-OVERWRITE-LOCAL");
                        mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OverwriteButton_PreviewMouseLeftButtonDown);
                    }
                    else
                    {
                        mobjErrorMessageWindow.SetImageProperty("ERROR-MERGE");
                        mobjErrorMessageWindow.MergeButton.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(MergeButton_PreviewMouseLeftButtonDown);
                    }
                }
                else
                {
                    mobjErrorMessageWindow.SetImageProperty("ERROR");
                }

                // The message comes from the first row's info column. The generic text is used
                // when the table is missing or has no rows.
                if (thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables.Count > 0
                    && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"] != null
                    && thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows.Count > 0)
                {
                    mobjErrorMessageWindow.ErrorMessage = thisAddIn.mobjOfficeApplication.CurrentDocument.dsError.Tables["UploadError"].Rows[0]["info"].ToString();
                }
                else
                {
                    mobjErrorMessageWindow.ErrorMessage = "Error in Uploading file!";
                }
                
                mobjErrorMessageWindow.Title = "Error";
                // Blocks until the user closes the error dialog or one of the button handlers
                // closes it.
                mobjErrorMessageWindow.ShowDialog();
            }
        }

        /// <summary>
        /// This method overwrites the local file.
        /// </summary>
        /// <param name="sender">this is an object.</param>
        /// <param name="e">this is MouseButtonEventArgs.</param>
        public void OverwriteButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                // The error set is cleared before the dialog closes, so a later check sees no
                // pending error. The overwrite below runs even if the window reference is null.
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;

                mobjErrorMessageWindow.Close();
            }

            // Passes true as the updates argument, while the ribbon Overwrite path passes the
            // result of a fresh server check.
            thisAddIn.mobjOfficeApplication.CurrentDocument.OverwriteLocal(true);
        }

        /// <summary>
        /// This method downloads the copy and merges it.
        /// </summary>
        /// <param name="sender">This is and object.</param>
        /// <param name="e">This is MouseButtonEventArgs.</param>
        public void MergeButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (mobjErrorMessageWindow != null)
            {
                // As with overwrite, the pending error is cleared before the dialog closes.
                thisAddIn.mobjOfficeApplication.CurrentDocument.dsError = null;

                mobjErrorMessageWindow.Close();
            }

            // The merge runs directly on this thread with arguments false and true, while the
            // ribbon merge path passes false and false. The merge timer is restarted and the
            // ribbon tab initialised afterwards.
            thisAddIn.mobjOfficeApplication.CurrentDocument.DownloadAndMerge(false, true);
            thisAddIn.mobjOfficeApplication.CurrentDocument.StartMergeTimerJob();
            thisAddIn.mobjOfficeApplication.InitializeRibbonTab("FenroDor");
        }

        /// <summary>
        /// This method occurs when the ribbon button btnSaveas is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="ispressed">This is used to check whether the ribbon btn saveas is pressed.</param>
        public void btnSaveAs_Click(IRibbonControl control, bool ispressed)
        {
            try
            {
                if (thisAddIn.mobjOfficeApplication.CurrentDocument != null)
                {
                    // As in the online save, the save flag is set and the tracked name refreshed
                    // before the Save As dialog reads the document.
                    thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = true;
                    thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = thisAddIn.Application.ActivePresentation.Name;
                    mobjSaveAs = new SaveAs();
                    mobjSaveAs.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                    mobjSaveAs.objOfficeApplication = thisAddIn.mobjOfficeApplication;
                    Helper.CreateModalDialog(mobjSaveAs);
                    mobjSaveAs.ShowInTaskbar = false;
                    mobjSaveAs.ShowDialog();
                    mobjCurrentRibbon.InvalidateControl("btnSaveAs");
                    // The upload starts only when the dialog reports mblnIsClosed.
                    // mblnSaveAsClicked must be set before SaveDocument so SaveFileToCloud shows
                    // the Saving title and text.
                    if (mobjSaveAs.mblnIsClosed)
                    {
                        mblnSaveAsClicked = true;
                        SaveDocument(thisAddIn.mobjOfficeApplication.CurrentDocument, mobjSaveAs.mstrFolderID, mobjSaveAs.mstrFileName, mobjSaveAs.mobjSite, mobjSaveAs.Dispatcher);
                        // Runs after the blocking upload returns, so the tracked name changes only
                        // once the progress window has closed.
                        thisAddIn.mobjOfficeApplication.CurrentDocument.CurrentDocumentName = mobjSaveAs.mstrFileName;
                    }
                    else
                    {
                        // Cancelled: no Save clears the flag, so later saves are uploaded again.
                        thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSaveRibbonClicked = false;
                    }
                }
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSaveAs_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon button btnSettings is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="ispressed">This is used to check whether the ribbon btn settings is pressed</param>
        public void btnSettings_Click(IRibbonControl control, bool ispressed)
        {
            try
            {
                // A fresh settings window is built for each click, since a closed WPF window
                // cannot be shown again.
                mobjSetting = new Setting();

                Helper.CreateModalDialog(mobjSetting);
                mobjSetting.objOfficeApplication = thisAddIn.mobjOfficeApplication;

                mobjSetting.ShowInTaskbar = false;
                mobjSetting.ShowDialog();

                // The whole ribbon is invalidated after the dialog closes, so every enabled state,
                // image and label is queried again.
                mobjCurrentRibbon.InvalidateControl("btnSettings");
                mobjCurrentRibbon.Invalidate();
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  btnSettings_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// This method occurs when the ribbon btnSocial is pressed.
        /// </summary>
        /// <param name="control">This contains a ribbon control.</param>
        /// <param name="pressed">This is used to check whether the ribbon button btnSocial is clicked</param>
        public void tglbtnSocial_Click(IRibbonControl control, bool pressed)
        {
            try
            {
                // Mirrors btnCoAuther_Click: the pressed state drives both social flags, the
                // shared pane's visibility and the stored visibility together.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonClicked = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsSocialRibbonActive = pressed;
                ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Visible = pressed;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsTaskPaneVisible = pressed;
                ((CustomTaskPane)thisAddIn.mobjOfficeApplication.CurrentDocument.mobjCustomTaskPane).Width = 300;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.OfficeDoc = thisAddIn.mobjOfficeApplication.CurrentDocument;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.RibbonClick = "SOCIAL";
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.SocialDashboard.SelectedIndex = 0;
                // Social expands the document information section instead of the co-author
                // section. The first dashboard tab is selected in both handlers.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mobjOfficeTaskPaneControl.TaskPaneWindowControl.UC_ExpanderControl.DocumentInformationExpander.IsExpanded = true;
                // Opening social clears the co-author flags, and invalidating btnCoAuther makes
                // GetPressed draw that toggle released.
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonClicked = false;
                thisAddIn.mobjOfficeApplication.CurrentDocument.mblnIsCoAuthorRibbonActive = false;
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
            catch (Exception exp)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  tglbtnSocial_Click " + exp.Message + ": :" + exp.StackTrace, LoggingLevel.Error);
            }
            finally
            {
                // Invalidated again in finally so the co-author toggle is redrawn even if an
                // earlier step threw.
                this.mobjCurrentRibbon.InvalidateControl("btnCoAuther");
            }
        }

        #endregion

        private delegate void GetNewCookiesDelegate();
        /// <summary>
        /// Delegate.BeginInvoke runs its target on the thread pool, while Dispatcher.BeginInvoke
        /// passes the given arguments to its delegate on the dispatcher thread. Each signature here
        /// must match its target method's parameter types exactly.
        /// </summary>
        private delegate void TwoArgumentDelegate(OfficeDocument pobjOfficeDocument, Dispatcher pobjDispatcher);
        private delegate void DocumentUpdatesDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        private delegate void DoWorkDelegate(OfficeDocument pobjOfficeDocument, System.Windows.Threading.Dispatcher pobjDispatcher);
        private delegate void OverWriteLocalFileDelegate(OfficeDocument pobjOfficeDocument, bool pblnUpdatesAvailable, string pstrErrorResponse);
        private delegate void UploadFileDelegate(OfficeDocument pobjCurrentDocument, String pstrFolderID, string pstrFileName, Site pobjSite, Dispatcher pobjDispatcher);
        private delegate void MergeLocalCopyDelegate(OfficeDocument pobjOfficeDocument);
    }
}
