/*
 * Shared base for the Office host classes: it keeps network availability in static flags and
 * copies each change into the Connector and MangoRequestWrapper flags. The constructor seeds those
 * flags and subscribes to the system network event. The handler then uses up a one-shot,
 * per-application setting that can switch online mode back on, saves the settings file, and calls
 * UpdateOnNetworkAvailability, which needs the subclass's UpdateTimerStatus and an assigned
 * CurrentRibbon. The class also holds helpers that re-authenticate against the first saved site,
 * format transfer progress text, and find a visible ribbon tab through accessibility objects.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Windows;
using WelleRen;
using Microsoft.Win32;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Utility;
using OfficeConnectUI.MSOffice;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace OfficeConnectUI.MSOffice
{
    public abstract class OfficeApplication
    {
        #region DataMembers
        private delegate void FillTaskPaneDataDelegate();
        /// <summary>
        /// Chooses which per-application network setting the availability handler reads and clears;
        /// any value other than Excel or Word takes the PowerPoint branch.
        /// </summary>
        public ApplicationType mobjApplicationType;
        protected bool mblnIsServerDocument;
        private delegate void GetNewCookiesDelegate();
        /// <summary>
        /// Must be assigned before network availability changes, because
        /// UpdateOnNetworkAvailability calls into it with no null check.
        /// </summary>
        public IRibbonUI CurrentRibbon = null;
        
        #endregion DataMembers

        #region Public Routines
        public Microsoft.Office.Tools.CustomTaskPane mobjCustomTaskPane;
        public bool mblnISAlldocClose = false;
        public abstract OfficeApplication Application
        {
            get;
        }
        public abstract OfficeDocument CurrentDocument
        {
            get;
        }
        public OfficeTaskPane mobjOfficeTaskPane = null;
        public bool mblnIsOpenCalled = false;
        public bool mblnIsSaveClick = false;
        public bool mblnIsSaveLocalClicked = false;
        public bool mblnIsFileFromRecentList = false;
        /// <summary>
        /// Static, so one value is shared by every OfficeApplication instance in the process; the
        /// constructor seeds it and the network handler keeps it current.
        /// </summary>
        public static bool mblnIsNetworkAvailable;
        /// <summary>
        /// Within this class it is only ever set to true, by the network handler, when the saved
        /// per-application state reads "OnLine".
        /// </summary>
        public static bool mblnIsOnlineMode;
        private Serializer mobjSerializer;
        private SettingsConfig mobjSettingsConfig;
        /// <summary>
        /// Holds the last visible ribbon tab whose name matched in InitializeRibbonTab, and keeps
        /// its previous value when no tab matches.
        /// </summary>
        public IAccessible mobjDocumentTab = null;

        public OfficeApplication()
        {
            // The event is static, so it keeps a reference to this instance, and the handler runs
            // for every later availability change until it is unsubscribed.
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += new System.Net.NetworkInformation.NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
            //checking and assigning network status.
            WelleRen.Connector.mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            WelleRen.MangoRequestWrapper.mblnIsNetWorkConnected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            // MangoRequestWrapper's online mode starts as true at each construction, whatever the
            // network result; OfficeApplication.mblnIsOnlineMode is not touched here.
            WelleRen.MangoRequestWrapper.mblnIsOnlineMode = true;
            mblnIsNetworkAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Runs on every system availability change. The three availability flags are copied first,
        /// and then the settings file is read fresh so the stored per-application no-network state
        /// can be used up.
        /// </summary>
        void NetworkChange_NetworkAvailabilityChanged(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            OfficeApplication.mblnIsNetworkAvailable = e.IsAvailable;
            WelleRen.Connector.mblnIsNetWorkConnected = e.IsAvailable;
            WelleRen.MangoRequestWrapper.mblnIsNetWorkConnected = e.IsAvailable;

            mobjSerializer = new Utility.Serializer();
            mobjSettingsConfig = mobjSerializer.ReadSettingsConfig(Utility.Helper.GetSettingsConfigFile());
            // The stored state is one-shot. If it reads "OnLine", both online-mode flags are
            // switched on, and in every case the field is cleared and the file saved, so the next
            // change finds it empty and leaves online mode as it is.
            if (this.mobjApplicationType == ApplicationType.Excel)
            {
                if (mobjSettingsConfig.MOCSettings.ExcelNoNetWorkState == "OnLine")
                {
                    OfficeApplication.mblnIsOnlineMode = true;
                    WelleRen.MangoRequestWrapper.mblnIsOnlineMode = true;
                }
                mobjSettingsConfig.MOCSettings.ExcelNoNetWorkState = string.Empty;
            }
            else if (this.mobjApplicationType == ApplicationType.Word)
            {
                if (mobjSettingsConfig.MOCSettings.WordNoNetWorkState == "OnLine")
                {
                    OfficeApplication.mblnIsOnlineMode = true;
                    WelleRen.MangoRequestWrapper.mblnIsOnlineMode = true;
                }
                mobjSettingsConfig.MOCSettings.WordNoNetWorkState = string.Empty;
            }
            else
            {
                if (mobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState == "OnLine")
                {
                    OfficeApplication.mblnIsOnlineMode = true;
                    WelleRen.MangoRequestWrapper.mblnIsOnlineMode = true;
                }
                mobjSettingsConfig.MOCSettings.PowerPointNoNetWorkState = string.Empty;
            }
            // The whole configuration just read is written back on each change, even when the
            // cleared field was already empty.
            mobjSerializer.SaveSettingsConfig(mobjSettingsConfig, Utility.Helper.GetSettingsConfigFile());

            //set network image in all ribbons application
            UpdateOnNetworkAvailability(e.IsAvailable);
        }
        /// <summary>
        /// The subclass's timer update runs first. Then each listed ribbon control is invalidated
        /// so Office calls its callbacks again and redraws it for the new state; the IDs must match
        /// those defined for the ribbon.
        /// </summary>
        public void UpdateOnNetworkAvailability(bool pblnNetWorkAvailable)
        {
            UpdateTimerStatus();
            CurrentRibbon.InvalidateControl("tglbtnSocial");
            CurrentRibbon.InvalidateControl("btnCoAuther");
            CurrentRibbon.InvalidateControl("menuUpdate");
            CurrentRibbon.InvalidateControl("btnSaveandPublish");
            CurrentRibbon.InvalidateControl("btnSaveAs");
            CurrentRibbon.InvalidateControl("btnOpen");

            //enable menuOnlineOffline in ribbon.
            CurrentRibbon.InvalidateControl("menuOnLineOffLine");

            CurrentRibbon.InvalidateControl("btnOnLineOffLine");
            CurrentRibbon.InvalidateControl("btnSettings");
        }
        public abstract void Open(string pstrFileURL, DocumentProperties pobjProperties);
        public abstract void AddFirstDocument();
        public abstract bool ContainsDocument(OfficeDocument pobjDocument);
        public abstract void UpdateTimerStatus();

        /// <summary>
        /// Hands off to the document, which fills its own task pane.
        /// </summary>
        public void FillTaskPaneData(OfficeDocument pobjOfficeDocument)
        {
            pobjOfficeDocument.FillTaskpaneData();
        }

        /// <summary>
        /// The width is reset to 300 on every call, before visibility is applied, so any width the
        /// user dragged to is replaced.
        /// </summary>
        public void SetCustomTaskPaneVisibility(Microsoft.Office.Tools.CustomTaskPane pobjCustomTaskPane, bool pblnIsVisible)
        {
            pobjCustomTaskPane.Width = 300;
            pobjCustomTaskPane.Visible = pblnIsVisible;
        }

        /// <summary>
        /// Refreshes the cookie only for the first site returned by FillSiteCombo; other sites are
        /// left alone. Any exception, including a failed login, is logged at Error level and
        /// swallowed, so callers get no signal of failure.
        /// </summary>
        public void GetNewCookies()
        {
            FenroDorSites lobjFenroDorSites = null;
            List<Site> llstSites = new List<Site>();
            Connector lobjConnector;
            string lstrCookie = string.Empty;
            try
            {
                lobjFenroDorSites = new FenroDorSites();
                llstSites = lobjFenroDorSites.FillSiteCombo();
                // With no saved sites, no request is sent.
                if (llstSites.Count > 0)
                {
                    lobjConnector = new Connector(llstSites[0].URL.Trim());
                    DateTime StartDt1 = DateTime.Now;
                    // The login endpoint is the trimmed site URL plus "/api/login.json", and the
                    // time spent in this call is logged at Debug level.
                    lobjConnector.Authenticate(llstSites[0].URL.Trim() + "/api/login.json", llstSites[0].UserID, llstSites[0].Password, out lstrCookie);
                    DateTime EndDt1 = DateTime.Now;
                    Helper.WriteToLogFile("Difference for getting the Response From Authenticate API  Time-Difference : " + (EndDt1 - StartDt1).ToString(), LoggingLevel.Debug);
                    // An empty cookie leaves the stored cookies unchanged.
                    if (lstrCookie != string.Empty)
                    {
                        lobjFenroDorSites.AddCookies(llstSites[0], lstrCookie);
                    }
                }
            }
            catch (Exception lobjException)
            {
                Helper.WriteToLogFile("PPTRibbon.cs-  DisableRibbon " + lobjException.Message + ": :" + lobjException.StackTrace, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// plngarrProgressdata must hold at least two values: index 1 is the amount transferred and
        /// index 0 the total. Each value is placed in the largest unit from Bytes, KB, MB and GB
        /// that it reaches. The part below one unit, times ten and divided by the unit, is shown as
        /// a decimal cut to at most two characters. Example: with n transferred and m total, both
        /// below KILOBYTES, both decimals stay 0 and the text reads "Downloaded  n.0  Bytes of m.0
        /// Bytes".
        /// </summary>
        public static void SetProgressBarStatus(string pstrUploadOrDownload, ProgressBarWindow pobjProgressBarWindow, int pintProgressPercentage, long[] plngarrProgressdata)
        {
            double ldbDecimalValue1 = 0;
            double ldbDecimalValue2 = 0;
            double ldbValue;
            double ldbTotalBytes;
            string lstrValue;
            string lstrTotalBytes;
            string lstrDecimalValue1 = string.Empty;
            string lstrDecimalValue2 = string.Empty;

            pobjProgressBarWindow.ProgressBar.Value = pintProgressPercentage;
            // Values at or above GIGABYTES fall to the last branch, so GB is the largest unit
            // shown.
            if (plngarrProgressdata[1] < Constants.KILOBYTES)
            {
                lstrValue = " Bytes of ";
                ldbValue = plngarrProgressdata[1];
            }
            else if (plngarrProgressdata[1] >= Constants.KILOBYTES && plngarrProgressdata[1] < Constants.MEGABYTES)
            {
                lstrValue = " KB of ";
                ldbValue = plngarrProgressdata[1] / Constants.KILOBYTES;
                ldbDecimalValue1 = plngarrProgressdata[1] % Constants.KILOBYTES * 10 / Constants.KILOBYTES;
            }
            else if (plngarrProgressdata[1] >= Constants.MEGABYTES && plngarrProgressdata[1] < Constants.GIGABYTES)
            {
                lstrValue = " MB of ";
                ldbValue = plngarrProgressdata[1] / Constants.MEGABYTES;
                ldbDecimalValue1 = plngarrProgressdata[1] % Constants.MEGABYTES * 10 / Constants.MEGABYTES;
            }
            else
            {
                lstrValue = " GB of ";
                ldbValue = plngarrProgressdata[1] / Constants.GIGABYTES;
                ldbDecimalValue1 = plngarrProgressdata[1] % Constants.GIGABYTES * 10 / Constants.GIGABYTES;
            }

            if (plngarrProgressdata[0] < Constants.KILOBYTES)
            {
                lstrTotalBytes = " Bytes";
                ldbTotalBytes = plngarrProgressdata[0];
            }
            else if (plngarrProgressdata[0] >= Constants.KILOBYTES && plngarrProgressdata[0] < Constants.MEGABYTES)
            {
                lstrTotalBytes = " KB";
                ldbTotalBytes = plngarrProgressdata[0] / Constants.KILOBYTES;
                ldbDecimalValue2 = plngarrProgressdata[0] % Constants.KILOBYTES * 10 / Constants.KILOBYTES;
            }
            else if (plngarrProgressdata[0] >= Constants.MEGABYTES && plngarrProgressdata[0] < Constants.GIGABYTES)
            {
                lstrTotalBytes = " MB";
                ldbTotalBytes = plngarrProgressdata[0] / Constants.MEGABYTES;
                ldbDecimalValue2 = plngarrProgressdata[0] % Constants.MEGABYTES * 10 / Constants.MEGABYTES;
            }
            else
            {
                lstrTotalBytes = " GB";
                ldbTotalBytes = plngarrProgressdata[0] / Constants.GIGABYTES;
                ldbDecimalValue2 = plngarrProgressdata[0] % Constants.GIGABYTES * 10 / Constants.GIGABYTES;
            }

            // A text of one character passes unchanged; longer texts keep only their first two
            // characters.
            if (ldbDecimalValue1.ToString().Length >= 2)
            {
                lstrDecimalValue1 = ldbDecimalValue1.ToString().Substring(0, 2);
            }
            else
            {
                lstrDecimalValue1 = ldbDecimalValue1.ToString();
            }
            if (ldbDecimalValue2.ToString().Length >= 2)
            {
                lstrDecimalValue2 = ldbDecimalValue2.ToString().Substring(0, 2);
            }
            else
            {
                lstrDecimalValue2 = ldbDecimalValue2.ToString();
            }
            pobjProgressBarWindow.ProgressStatus.Text = string.Format("{0} {1}.{2} {3}{4}.{5}{6}", pstrUploadOrDownload, ldbValue, lstrDecimalValue1, lstrValue, ldbTotalBytes, lstrDecimalValue2, lstrTotalBytes);
        }

        /// <summary>
        /// Walks the accessibility tree of the current foreground window: it finds the ribbon
        /// property page, then its tab list, then the tabs under each tab-list child that has
        /// children. The result depends on which window is in the foreground at the moment of the
        /// call. A tab is stored only if its state text lacks "invisible" and its name equals
        /// pstrRibbonName exactly; when several match, the last one wins.
        /// </summary>
        public void InitializeRibbonTab(string pstrRibbonName)
        {
            IAccessible lobjDialogBox = RibbonAccessibility.MSAAHelper.GetAccessibleObjectFromHandle(RibbonAccessibility.MSAAHelper.GetForegroundWindow());
            IAccessible lobjPanelDialog = RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(lobjDialogBox, new Regex("Ribbon"), "property page", false);
            IAccessible[] laobjTabListChildren = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(RibbonAccessibility.MSAAHelper.GetAccessibleObjectByNameAndRole(lobjPanelDialog, new Regex("Ribbon Tabs"), "page tab list", true));
            foreach (IAccessible lobjTabListChild in laobjTabListChildren)
            {
                if (lobjTabListChild.accChildCount > 0)
                {
                    IAccessible[] laobjTabs = RibbonAccessibility.MSAAHelper.GetAccessibleChildren(lobjTabListChild);
                    foreach (IAccessible lobjTab in laobjTabs)
                    {
                        string lstrState = RibbonAccessibility.MSAAHelper.GetStateText((RibbonAccessibility.MSAAStateConstants)lobjTab.get_accState(RibbonAccessibility.MSAAHelper.GetCurrentChildID(lobjTab)));
                        if (lstrState.Contains("invisible") == false)
                        {
                            if (lobjTab.get_accName(0) == pstrRibbonName)
                            {
                                mobjDocumentTab = lobjTab;
                            }
                        }
                    }
                }
            }
        }
        #endregion public Routines
    }
}
