/*
 * Settings window for the add-in: it lists the configured server accounts, edits the options
 * stored in the settings config file (update checks, detailed logging, save-to-cloud, co-author
 * polling interval, transfer buffer size) and offers links to help pages. On load it picks a
 * window style, fills the account list, copies saved options into the controls and shows the
 * assembly version. The update check builds a SOAP request from the config, the first account and
 * machine details, posts it to a web service and reads back the current version and a download
 * URL. It then compares that version with the local one part by part and offers the download only
 * when the server's is higher. Saving writes the controls back to the config file and restarts the
 * current document's co-author timer when its interval changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;
using System.Xml;
using OfficeConnectUI.UserControls;
using Utility;
using OfficeConnectUI.MSOffice;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for Setting.xaml
    /// </summary>
    public partial class Setting : Window
    {

        /// <summary>
        /// Dialog for adding an account; it is recreated on every click, so no state carries over
        /// between additions.
        /// </summary>
        private AddNewSite mobjAddNewSite;
        /// <summary>
        /// Holds only the most recently created account row; each row is also added to
        /// lstAccountDetails, which is what keeps them all.
        /// </summary>
        private UC_AccountDetails mobjUC_AccountDetails;

        /// <summary>
        /// Accounts sorted by Rank, rebuilt by FillSiteDetails; CreateRequestString takes the user
        /// and URL of its first entry for the update request.
        /// </summary>
        public List<Site> mlstSites;
        /// <summary>
        /// Co-author interval in seconds as loaded from config; btnSaveSettings_Click compares it
        /// with the new choice to decide whether the running timer must restart.
        /// </summary>
        private double mdblTimeInterval;

        /// <summary>
        /// Set by the caller before the window loads to open the third tab directly; Window_Loaded
        /// clears it after use.
        /// </summary>
        public bool mblnIsHelpClick;
        /// <summary>
        /// Kept as a field so btnOK_Click can close the same message window whose OK button it is
        /// attached to.
        /// </summary>
        private ErrorMessageWindow mobjErrorMessageWindow;
        /// <summary>
        /// Download address taken from the server response by GetVersionNumberFromResponse; it
        /// stays empty until a check has succeeded.
        /// </summary>
        private string mstrUpgradeURL;
        /// <summary>
        /// True when the config had update checks off at load time; if the user turns them back on,
        /// saving resets the last-check time.
        /// </summary>
        private bool mblnIsCheckForUpdateUnChecked;
        private OfficeApplication mOfficeApplication;

        /// <summary>
        /// Gives access to the current document, whose co-author session and timer this window may
        /// end or restart.
        /// </summary>
        public OfficeApplication objOfficeApplication
        {
            get { return mOfficeApplication; }
            set { mOfficeApplication = value; }
        }

        public Setting()
        {
            mlstSites = new List<Site>();
            mstrUpgradeURL = string.Empty;
            InitializeComponent();

            // SourceInitialized fires once the native window handle exists, which is when the
            // caption buttons can be changed.
            SourceInitialized += (x, y) =>
            {
                this.AddHideMinimizeAndMaximizeButtons();
            };

            // Opens at the minimum size set in XAML, whatever size the layout would otherwise
            // pick.
            this.Height = this.MinHeight;
            this.Width = this.MinWidth;
        }

        /// <summary>
        /// Adding an account needs the server, so offline mode only shows a message. The dialog is
        /// modal, so FillSiteDetails runs after it closes and shows any account it added.
        /// </summary>
        private void AddFenroDorSite_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (OfficeApplication.mblnIsOnlineMode)
                {
                    mobjAddNewSite = new AddNewSite();
                    mobjAddNewSite.Owner = this;
                    mobjAddNewSite.ShowInTaskbar = false;
                    mobjAddNewSite.AccountOperation = Constants.ADDACCOUNT;
                    mobjAddNewSite.ShowDialog();
                    FillSiteDetails();
                }
                else
                {
                    ConnectorHelper.ShowMessage("FenroDor for Office is in offline mode.", "Offline Mode", "OK", "Exclamation", this);
                }

            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  AddFenroDorSite_MouseLeftButtonDown " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        /// <summary>
        /// Order matters: the style dictionary is merged first, then accounts and options are
        /// filled in. When opened from help, the third tab is selected, which raises
        /// SelectionChanged and hides the save buttons.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string lstrOSInfo = string.Empty;
            try
            {
                GetActualResource();
                FillSiteDetails();
                SetSettingsInfo();

                Version lobjMOCVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                lblversion.Content = "v " + lobjMOCVersion.Major.ToString().Trim() + "." + lobjMOCVersion.Minor.ToString().Trim() + "." + lobjMOCVersion.Build.ToString().Trim();
                if (mblnIsHelpClick)
                {
                    SettingTab.SelectedIndex = 2;
                    mblnIsHelpClick = false;
                }
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  Window_Loaded " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        /// <summary>
        /// Chooses between two merged style dictionaries by OS name: an exact "WINDOWS 7" match
        /// (after upper-casing and trimming) gets R_WindowStyle2 and any other non-empty name gets
        /// R_WindowStyle1. If the name is empty, nothing is merged and the window keeps its own
        /// resources.
        /// </summary>
        private void GetActualResource()
        {
            string lstrOSName = string.Empty;
            string lstrFilePath = string.Empty;
            Uri lobjNew = null;
            ResourceDictionary rd = null;

            lstrOSName = Helper.GetOperatingSystemName();
            if (lstrOSName.Trim() != string.Empty)
            {
                switch (lstrOSName.ToUpper().Trim())
                {
                    case "WINDOWS 7":
                        {
                            lstrFilePath = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle2.xaml";
                            lobjNew = new Uri(lstrFilePath, UriKind.Relative);
                            rd = Application.LoadComponent(lobjNew) as ResourceDictionary;
                            // Clearing before adding keeps only one style dictionary merged, so a
                            // second call does not stack them.
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(rd);
                            break;
                        }
                    default:
                        {
                            lstrFilePath = "/OfficeConnectUI;component/XAMLResources/R_WindowStyle1.xaml";
                            lobjNew = new Uri(lstrFilePath, UriKind.Relative);
                            rd = Application.LoadComponent(lobjNew) as ResourceDictionary;
                            this.Resources.MergedDictionaries.Clear();
                            this.Resources.MergedDictionaries.Add(rd);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// This function is used to set the Settings
        /// </summary>
        public void SetSettingsInfo()
        {
            Serializer lobjSerialize = null;
            SettingsConfig lobjMOCSettingsConfig = null;
            try
            {
                lobjSerialize = new Serializer();
                lobjMOCSettingsConfig = lobjSerialize.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (lobjMOCSettingsConfig != null)
                {
                    if (lobjMOCSettingsConfig.MOCSettings.CheckForUpdates == true)
                    {
                        chkUpdate.IsChecked = true;
                    }
                    else
                    {
                        // Records that updates were off at load, so saving with the box checked
                        // counts as turning them back on.
                        mblnIsCheckForUpdateUnChecked = true;
                        chkUpdate.IsChecked = false;
                    }
                    //for logging
                    if (lobjMOCSettingsConfig.MOCSettings.EnabledDetailedLogging == true)
                    {
                        chkLog.IsChecked = true;
                    }
                    else
                    {
                        chkLog.IsChecked = false;
                    }
                    //for save to cloud
                    if (lobjMOCSettingsConfig.MOCSettings.SaveToCloud == true)
                    {
                        // The SaveToCloud flag is shown through the chkSaveLocaly box, and
                        // btnSaveSettings_Click writes it back from the same box.
                        chkSaveLocaly.IsChecked = true;
                    }
                    else
                    {
                        chkSaveLocaly.IsChecked = false;
                    }
                    mdblTimeInterval = lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan;
                    // Maps the stored seconds to a combo index in the order 5, 30, 60, 300, 600.
                    // Any other value, such as 120, leaves -1, which shows no selection.
                    int i = -1;
                    if (lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan == 5)
                    {
                        i = 0;
                    }
                    else if (lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan == 30)
                    {
                        i = 1;
                    }
                    else if (lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan == 60)
                    {
                        i = 2;
                    }
                    else if (lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan == 300)
                    {
                        i = 3;
                    }
                    else if (lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan == 600)
                    {
                        i = 4;
                    }
                    cmbCoauthorTimer.SelectedIndex = i;

                    // The config stores bytes and the box shows kilobytes; ConvertToByte reverses
                    // this on save.
                    txtBufferSize.Text = Convert.ToString(lobjMOCSettingsConfig.MOCSettings.BufferSize / Constants.KILOBYTES);

                    txtLocalFilePath.Text = Helper.GetBelveTecApplicationDataPath();    
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  SetSettingsInfo " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        /// <summary>
        /// This function is used to get MAC address
        /// </summary>
        private void GetMACAddress(out string macAddresses, out string lstrOSInfo)
        {
            macAddresses = "";

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus == OperationalStatus.Up)
                {
                    macAddresses += nic.GetPhysicalAddress().ToString();
                    break;
                }
            }
            System.OperatingSystem lobjMOCOSVersion = System.Environment.OSVersion;
            lstrOSInfo = lobjMOCOSVersion.ToString();
        }

        /// <summary>
        /// Check for Upgrade based on the Given string
        /// </summary>
        /// <param name="pstrstatus"></param>
        public void CheckForUpdate(string pstrstatus)
        {
            MOCVersionConfiguration lobjMocVersionConfig = null;
            bool lblnCheckForNewUpgrade = false;
            int lintOlderVersionNo;
            int lintServerVersionNo;
            try
            {
                lobjMocVersionConfig = new MOCVersionConfiguration();
                string lstrLocalVersion = lobjMocVersionConfig.moMocSettingsConfigOldVersion.MOCSettings.VersionNumber;
                // This network call also sets mstrUpgradeURL as a side effect, which btnOK_Click
                // later relies on.
                string lstrServerVersion = GetServerVersionMOC();

                mobjErrorMessageWindow = new ErrorMessageWindow();
                // Automatic checks go through Helper.CreateModalDialog with no owner; manual
                // checks are owned by this window so they stay on top of it.
                if (pstrstatus == "CHECKFORUPGRADE_AUTO")
                {
                    Helper.CreateModalDialog(mobjErrorMessageWindow);
                    mobjErrorMessageWindow.ShowInTaskbar = false;                    
                }
                else
                {
                    mobjErrorMessageWindow.ShowInTaskbar = false;
                    mobjErrorMessageWindow.Owner = this;
                }

                if (lstrLocalVersion != string.Empty && lstrServerVersion != string.Empty)
                {
                    // Only the last space-separated word of each version string is compared, so
                    // "Version 1.2.3" and "1.2.3" give the same parts.
                    string[] lstrLocalVersionParts = lstrLocalVersion.Split(' ');
                    string lstrOldVersion = lstrLocalVersionParts[lstrLocalVersionParts.Length - 1];
                    string[] lstrOldVersionNumbers = lstrOldVersion.Split('.');

                    string[] lstrServerVersionParts = lstrServerVersion.Split(' ');
                    string lstrNewVersion = lstrServerVersionParts[lstrServerVersionParts.Length - 1];
                    string[] lstrServerVersionNumbers = lstrNewVersion.Split('.');

                    //To find out the upgradation required or not
                    int lintPartIndex = 0;
                    // Compares at most four dot-separated parts from left to right, counting a
                    // missing part as 0. For example, local 1.2.3 against server 1.2.10 gives ties
                    // at 1 and 2, then 3 < 10, so an upgrade is offered. The loop stops at the
                    // first part that differs either way, so local 1.3 against server 1.2.9 stops
                    // at 3 > 2 with no upgrade.
                    while (lintPartIndex < 4)
                    {
                        if (lintPartIndex < lstrOldVersionNumbers.Length || lintPartIndex < lstrServerVersionNumbers.Length)
                        {
                            if (lintPartIndex < lstrOldVersionNumbers.Length)
                            {
                                lintOlderVersionNo = ConvertStringToInteger(lstrOldVersionNumbers[lintPartIndex]);
                            }
                            else
                            {
                                lintOlderVersionNo = 0;
                            }
                            if (lintPartIndex < lstrServerVersionNumbers.Length)
                            {
                                lintServerVersionNo = ConvertStringToInteger(lstrServerVersionNumbers[lintPartIndex]);
                            }
                            else
                            {
                                lintServerVersionNo = 0;
                            }
                            lblnCheckForNewUpgrade = CheckingValue(lintOlderVersionNo, lintServerVersionNo);
                            if (lblnCheckForNewUpgrade == true || lintOlderVersionNo > lintServerVersionNo)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                        lintPartIndex = lintPartIndex + 1;
                    }
                    if (lblnCheckForNewUpgrade == true)
                    {
                        mobjErrorMessageWindow.Title = "FenroDor for Office updates";
                        mobjErrorMessageWindow.ErrorMessage = "New version of FenroDor for Office (" + lstrServerVersion + ") is available. Press Download to proceed.";
                        mobjErrorMessageWindow.SetImageProperty("UPGRADE");
                        // The handler is attached to this fresh message window only, so each check
                        // adds at most one handler.
                        mobjErrorMessageWindow.btnOK.Click += new RoutedEventHandler(btnOK_Click);
                        mobjErrorMessageWindow.ShowDialog();
                    }
                    else if (pstrstatus == "CHECKFORUPGRADE_MANUAL")
                    {
                        mobjErrorMessageWindow.Title = "FenroDor for Office updates";
                        mobjErrorMessageWindow.ErrorMessage = "There are no updates available.        ";
                        mobjErrorMessageWindow.SetImageProperty("INFO");
                        mobjErrorMessageWindow.ShowDialog();
                    }
                }
                else if (pstrstatus == "CHECKFORUPGRADE_MANUAL")
                {
                    mobjErrorMessageWindow.Title = "FenroDor for Office updates";
                    mobjErrorMessageWindow.ErrorMessage = "There are no updates available.         ";
                    mobjErrorMessageWindow.SetImageProperty("INFO");
                    mobjErrorMessageWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  CheckForUpdate " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        /// <summary>
        /// Updation button event
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Opens the download address only if it parses as an absolute http or https URI; any
            // other value just closes the message.
            mobjErrorMessageWindow.Close();
            Uri lobjUpgradeUri;
            if (Uri.TryCreate(mstrUpgradeURL, UriKind.Absolute, out lobjUpgradeUri) &&
                (lobjUpgradeUri.Scheme == Uri.UriSchemeHttp || lobjUpgradeUri.Scheme == Uri.UriSchemeHttps))
            {
                System.Diagnostics.Process.Start(lobjUpgradeUri.AbsoluteUri);
            }
        }

        /// <summary>
        /// checking for the Upgrade version
        /// </summary>
        public bool CheckingValue(int pintOlderValue, int pintNewValue)
        {
            if (pintNewValue > pintOlderValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converting string to Integer
        /// </summary>
        public int ConvertStringToInteger(string pstrVersionNo)
        {
            try
            {
                int lintValue = 0;
                Int32.TryParse(pstrVersionNo, out lintValue);
                return lintValue;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// this method builds and returns the server version for mocupgrade xml
        /// </summary>
        public string GetServerVersionMOC()
        {
            string lstrResponse = string.Empty;
            string lstrServerVersion = string.Empty;
            try
            {
                HttpWebRequest lobjHttpWebRequest = (HttpWebRequest)WebRequest.Create("https://www.belvetec.com/_vti_bin/Lists.asmx");
                HttpWebResponse lobjHttpWebResponse;
                Stream lReqStream;
                UTF8Encoding lobjUTF8Encoding;
                StreamReader lobjStreamReader;

                string lstrSendMocUpgradeRequest = string.Empty;
                lstrSendMocUpgradeRequest = CreateRequestString();
                if (lstrSendMocUpgradeRequest != string.Empty)
                {
                    // Content length is the UTF-8 byte count, which matches the bytes written
                    // below even when the request has non-ASCII account data.
                    lobjHttpWebRequest.ContentLength = Encoding.UTF8.GetByteCount(lstrSendMocUpgradeRequest);
                    lobjHttpWebRequest.ContentType = "text/plain";
                    lobjHttpWebRequest.PreAuthenticate = true;
                    lobjHttpWebRequest.Method = "POST";

                    lReqStream = lobjHttpWebRequest.GetRequestStream();
                    lobjUTF8Encoding = new UTF8Encoding();
                    byte[] btPostData = lobjUTF8Encoding.GetBytes(lstrSendMocUpgradeRequest);
                    if (lReqStream != null)
                    {
                        //to post request data
                        lReqStream.Write(btPostData, 0, btPostData.Length);
                        lReqStream.Close();
                    }

                    //to get response data
                    lobjHttpWebResponse = (HttpWebResponse)lobjHttpWebRequest.GetResponse();
                    // The reply body is read fully before the response is closed; only a non-empty
                    // body is parsed.
                    if (lobjHttpWebRequest != null && lobjHttpWebRequest.HaveResponse == true && lobjHttpWebResponse != null)
                    {
                        lobjStreamReader = new StreamReader(lobjHttpWebResponse.GetResponseStream());
                        lstrResponse = lobjStreamReader.ReadToEnd();
                        lobjStreamReader.Close();
                        lobjHttpWebResponse.Close();


                        if (lstrResponse != string.Empty)
                        {
                            lstrServerVersion = GetVersionNumberFromResponse(lstrResponse);
                            return lstrServerVersion;
                        }
                    }
                }
                return lstrServerVersion;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  SendCheckForUpgradeSOAP " + ex.Message, LoggingLevel.Mandatory);
                return lstrServerVersion;
            }
        }

        /// <summary>
        /// This method reads the version number and the upgrade url from the response
        /// </summary>
        private string GetVersionNumberFromResponse(string pstrResponse)
        {
            string lstrVersionNo = string.Empty;
            try
            {
                //response converts to dataset
                DataSet ObjDataSet = new DataSet();
                StringReader objstrReader = new StringReader(pstrResponse);
                XmlTextReader lobjXmlReader = new XmlTextReader(objstrReader);
                // The reader refuses DTDs and has no resolver, so the reply cannot pull in outside
                // resources while it is parsed.
                lobjXmlReader.DtdProcessing = DtdProcessing.Prohibit;
                lobjXmlReader.XmlResolver = null;
                ObjDataSet.ReadXml(lobjXmlReader);
                DataTable objDataTable = ObjDataSet.Tables["CheckForUpgradesResult"];
                if (objDataTable != null && objDataTable.Rows.Count > 0)
                {
                    lstrVersionNo = objDataTable.Rows[0]["currentVersion"].ToString().Trim();
                    mstrUpgradeURL = objDataTable.Rows[0]["url"].ToString().Trim();
                }
                return lstrVersionNo;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  GetVersionNumberFromResponse " + ex.Message, LoggingLevel.Mandatory);
                return lstrVersionNo;
            }
        }

        /// <summary>
        /// this method builds and returns the request string for sending mocupgrade messageString
        /// </summary>
        public string CreateRequestString()
        {
            string lstrApplicationType = "Office";
            string lstrVersionNumber = string.Empty;
            string lstrEmailId = string.Empty;
            string lstrServerPath = string.Empty;
            string lstrMACAddress = string.Empty;
            string lstrOSInfo = string.Empty;
            string lstrProductVersion = string.Empty;
            string lstrSendMocUpgradeRequest = string.Empty;
            Serializer lobjSerialize = null;
            SettingsConfig lobjMOCSettingsConfig = null;
            try
            {
                lobjSerialize = new Serializer();
                lobjMOCSettingsConfig = lobjSerialize.ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (lobjMOCSettingsConfig != null)
                {
                    FenroDorSites lobjSite = new FenroDorSites();
                    // Only the first account is used; because FillSiteDetails sorts by Rank, that
                    // is the lowest-ranked one.
                    if (mlstSites.Count > 0)
                    {
                        foreach (Site s in mlstSites)
                        {
                            lstrEmailId = s.UserID;
                            lstrServerPath = s.URL;
                            break;
                        }
                    }
                    lstrVersionNumber = lobjMOCSettingsConfig.MOCSettings.VersionNumber;
                    GetMACAddress(out lstrMACAddress, out lstrOSInfo);
                    lstrProductVersion = Helper.mstrOfficeVersion;
                }

                lstrSendMocUpgradeRequest = "<?xml version=" + '"' + "1.0" + '"' + " encoding=" + '"' + "utf-8" + '"' + "?>" +
                                "<soapenv:Envelope xmlns:soapenv=" + '"' + "http://schemas.xmlsoap.org/soap/envelope/" + '"' + " xmlns:soap=" + '"' + "http://schemas.microsoft.com/sharepoint/soap/" + '"' + ">" +

                        "<soapenv:Header/>" +
                        "<soapenv:Body>" +
                        "<soap:CheckForUpgrades>" +
                                "<soap:appType>" + lstrApplicationType + "</soap:appType>" +
                                "<soap:appVersion>" + lstrVersionNumber + "</soap:appVersion>" +
                                "<soap:userAccounts name=" + '"' + "emailID" + '"' + " value=" + '"' + lstrEmailId + '"' + "/>" +
                                "<soap:userAccounts name=" + '"' + "domainURL" + '"' + " value=" + '"' + lstrServerPath + '"' + "/>" +
                                "<soap:macID>" + lstrMACAddress + "</soap:macID>" +
                                "<soap:osVersion>" + lstrOSInfo + "</soap:osVersion>" +
                                "<soap:productVersion>" + lstrProductVersion + "</soap:productVersion>" +
                        "</soap:CheckForUpgrades>" +
                        "</soapenv:Body>" +
                        "</soapenv:Envelope>";
                return lstrSendMocUpgradeRequest.Trim();
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  CreateRequestString " + ex.Message, LoggingLevel.Mandatory);
                return lstrSendMocUpgradeRequest.Trim();
            }

        }

        /// <summary>
        /// Shows the WinForms wait cursor while the check runs on the UI thread; finally puts the
        /// arrow back even if the check throws.
        /// </summary>
        private void lblcheckForUpdate_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                CheckForUpdate("CHECKFORUPGRADE_MANUAL");
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  lblSendLog_MouseLeftButtonDown " + ex.Message, LoggingLevel.Mandatory);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Arrow;
            }
        }

        public void ZipLogFile()
        {            
        }

        /// <summary>
        /// to get the site details
        /// </summary>
        public void FillSiteDetails()
        {
            FenroDorSites objFenroDorSites = new FenroDorSites();
            try
            {
                mlstSites = objFenroDorSites.SiteDetails();
                mlstSites = mlstSites.OrderBy(site => site.Rank).ToList();
                // Clearing first lets this method be called again after an add or a removal
                // without leaving duplicate rows.
                lstAccountDetails.Items.Clear();
                if (mlstSites.Count > 0)
                {
                    foreach (Site lsite in mlstSites)
                    {
                        mobjUC_AccountDetails = new UC_AccountDetails();
                        // The back-reference lets a row call into this window, for example to
                        // refresh the list.
                        mobjUC_AccountDetails.Setting = this;
                        mobjUC_AccountDetails.lblUserName.Text = lsite.UserID;
                        mobjUC_AccountDetails.txtSiteName.Text = lsite.Name + " (" + mobjUC_AccountDetails.lblUserName.Text + ")";
                        mobjUC_AccountDetails.lblSiteURL.Text = lsite.URL;
                        mobjUC_AccountDetails.Setting = this;
                        lstAccountDetails.Items.Add(mobjUC_AccountDetails);

                    }
                }
                else
                {
                    if (objOfficeApplication.CurrentDocument.mblnIsServerDocument)
                    {
                        objOfficeApplication.CurrentDocument.EndCoAuthorSession();
                        if (objOfficeApplication.CurrentDocument.mblnIsServerDocument)
                        {
                            objOfficeApplication.CurrentDocument.mblnIsServerDocument = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  FillSiteDetails " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        private void lblSendLog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Sets the bottom buttons by tab: tab 0 shows only OK, tab 1 shows Save and Cancel, and
        /// tab 2 hides all of them and collapses their grid so it takes no space. Any other index
        /// leaves the buttons as they were.
        /// </summary>
        public void SelectionChange()
        {
            try
            {
                if (SettingTab.SelectedIndex == 0)
                {
                    btnOk.Visibility = System.Windows.Visibility.Visible;
                    btnSaveSettings.Visibility = System.Windows.Visibility.Hidden;
                    btnCancelSaveSettings.Visibility = System.Windows.Visibility.Hidden;
                    gvButtons.Visibility = System.Windows.Visibility.Visible;
                }
                else if (SettingTab.SelectedIndex == 1)
                {
                    btnOk.Visibility = System.Windows.Visibility.Hidden;
                    btnSaveSettings.Visibility = System.Windows.Visibility.Visible;
                    btnCancelSaveSettings.Visibility = System.Windows.Visibility.Visible;
                    gvButtons.Visibility = System.Windows.Visibility.Visible;
                }
                else if (SettingTab.SelectedIndex == 2)
                {
                    btnOk.Visibility = System.Windows.Visibility.Hidden;
                    btnSaveSettings.Visibility = System.Windows.Visibility.Hidden;
                    btnCancelSaveSettings.Visibility = System.Windows.Visibility.Hidden;
                    gvButtons.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  FillSiteDetails " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        private void SettingTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChange();
        }

        /// <summary>
        /// Reloads the config from disk, copies the controls into it and saves it; the window
        /// closes only if every step succeeds. Otherwise the exception is logged and the window
        /// stays open.
        /// </summary>
        private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsConfig lobjMOCSettingsConfig = null;
            double ldblCoAuthorTimer = 0;
            try
            {
                lobjMOCSettingsConfig = new Serializer().ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (chkUpdate.IsChecked == true)
                {
                    // Turning updates back on restarts the update interval from now rather than
                    // from the old last-check time.
                    if (mblnIsCheckForUpdateUnChecked == true)
                    {
                        mblnIsCheckForUpdateUnChecked = false;
                        lobjMOCSettingsConfig.MOCSettings.LastCheckForUpdateTime = DateTime.Now;
                    }
                    lobjMOCSettingsConfig.MOCSettings.CheckForUpdates = true;
                }
                else
                {
                    lobjMOCSettingsConfig.MOCSettings.CheckForUpdates = false;
                }

                //for logging
                if (chkLog.IsChecked == true)
                {
                    lobjMOCSettingsConfig.MOCSettings.EnabledDetailedLogging = true;
                }
                else
                {
                    lobjMOCSettingsConfig.MOCSettings.EnabledDetailedLogging = false;
                }

                lobjMOCSettingsConfig.MOCSettings.Date = Convert.ToString(DateTime.Now);
                Version lobjMOCVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // The stored version is the running assembly's Major.Minor.Build, which is what
                // CheckForUpdate later sends and compares.
                lobjMOCSettingsConfig.MOCSettings.VersionNumber = lobjMOCVersion.Major.ToString().Trim() + "." + lobjMOCVersion.Minor.ToString().Trim() + "." + lobjMOCVersion.Build.ToString().Trim();
                lobjMOCSettingsConfig.MOCSettings.MOCDownloadURL = string.Empty;

                // Maps the combo's shown text back to seconds. Text that matches none of these
                // leaves 0, which is then saved as the interval.
                if (cmbCoauthorTimer.SelectionBoxItem.ToString() == "5 seconds")
                {
                    ldblCoAuthorTimer = 5;
                }
                else if (cmbCoauthorTimer.SelectionBoxItem.ToString() == "30 seconds")
                {
                    ldblCoAuthorTimer = 30;
                }
                else if (cmbCoauthorTimer.SelectionBoxItem.ToString() == "1 minute")
                {
                    ldblCoAuthorTimer = 60;
                }
                else if (cmbCoauthorTimer.SelectionBoxItem.ToString() == "5 minutes")
                {
                    ldblCoAuthorTimer = 300;
                }
                else if (cmbCoauthorTimer.SelectionBoxItem.ToString() == "10 minutes")
                {
                    ldblCoAuthorTimer = 600;
                }
                lobjMOCSettingsConfig.MOCSettings.CoAuthorCheckTimeSpan = ldblCoAuthorTimer;

                if (txtBufferSize.Text.Trim() != string.Empty)
                {
                    // Convert.ToInt32 throws on non-numeric text, so the save is abandoned and
                    // logged. A value of 0 KB keeps the old buffer size.
                    int lintBufferSize = ConvertToByte(Convert.ToInt32(txtBufferSize.Text.Trim()));

                    if (lintBufferSize != 0)
                    {
                        lobjMOCSettingsConfig.MOCSettings.BufferSize = lintBufferSize;
                        // The packet sizes change at once, so later transfers use the new size
                        // without a restart.
                        Constants.DOWNLOAD_PACKET_SIZE = lintBufferSize;
                        Constants.UPLOAD_PACKET_SIZE = lintBufferSize;
                    }
                }

                //for save to cloud
                if (chkSaveLocaly.IsChecked == true)
                {
                    lobjMOCSettingsConfig.MOCSettings.SaveToCloud = true;                    
                }
                else
                {
                    lobjMOCSettingsConfig.MOCSettings.SaveToCloud = false;
                }

                //serialize
                Serializer lobjSerialize = new Serializer();
                lobjSerialize.SaveSettingsConfig(lobjMOCSettingsConfig, Helper.GetSettingsConfigFile());

                //if timer values changed we have stop the timer and start with latest time interval.
                if (mdblTimeInterval != ldblCoAuthorTimer && objOfficeApplication != null && objOfficeApplication.CurrentDocument.mblnIsServerDocument == true)
                {
                    objOfficeApplication.CurrentDocument.mobjTimer.Stop();
                    objOfficeApplication.CurrentDocument.StartTimerJob();
                }

                Close();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Setting.cs -  btnSaveSettings_Click " + ex.Message, LoggingLevel.Mandatory);
            }
        }

        private void btnCancelSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// This function is used for Converting Kb to Byte 
        /// </summary>
        /// <param name="pintValue"></param>
        /// <returns></returns>
        private int ConvertToByte(int pintValue)
        {
            try
            {
                return pintValue * Constants.KILOBYTES;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Each help label opens a fixed page of the support site in the system's default handler
        /// for that address.
        /// </summary>
        private void lblAddRemoveAccount_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/#oc0001");
        }

        private void lblfindvideotutorials_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/#oc0002");
        }

        private void lblsearchfeature_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/#oc0003");
        }

        private void lblcoauthordocuments_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/#oc0004");
        }

        private void lblautomaticallycheckfornewversions_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/#oc0005");
        }

        private void lblSupportSite_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.belvetec.com/support/office-connect/");
        }

        /// <summary>
        /// Opens the default mail client with the support address filled in.
        /// </summary>
        private void lblSupportFenroDorMailTo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("mailto:support@belvetec.com");
        }
    }
}
