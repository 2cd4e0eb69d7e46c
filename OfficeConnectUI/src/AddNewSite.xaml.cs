/*
 * The add/edit account window opened from the Accounts tab of Setting (add) and from an
 * account's Edit link (UC_AccountDetails). It checks the URL (Account.IsValidatedURL), logs in
 * to the site (Connector.Authenticate; Connector.GetLoginDetails reads the user's name from the
 * reply) and stores the site with its session cookie through FenroDorSites: AddSite for a new
 * account, EditSite for the account named AccountName.
 */
using System;
using System.Data;
using System.Windows;
using WelleRen;
using Utility;

namespace OfficeConnectUI
{
    /// <summary>
    /// Interaction logic for AddNewSite.xaml
    /// </summary>
    public partial class AddNewSite : Window
    {
        #region Variables
        /// <summary>
        /// Defaults to add mode, and both Window_Loaded and btnOK_Click branch on this value, so
        /// callers that edit must set AccountOperation, AccountName, URL and UserID before the
        /// window loads.
        /// </summary>
        private string mstrAccountOperation = Constants.ADDACCOUNT;
        private string mstrAccountName = string.Empty;
        private string mstrURL = string.Empty;
        private string mstrUserID = string.Empty;
        #endregion

        public AddNewSite()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Constants.ADDACCOUNT or Constants.EDITACCOUNT.
        /// </summary>
        public string AccountOperation
        {
            get { return mstrAccountOperation; }
            set { mstrAccountOperation = value; }
        }

        /// <summary>
        /// Name of the account being edited.
        /// </summary>
        public string AccountName
        {
            get { return mstrAccountName; }
            set { mstrAccountName = value; }
        }

        public string URL
        {
            get { return mstrURL; }
            set { mstrURL = value; }
        }

        public string UserID
        {
            get { return mstrUserID; }
            set { mstrUserID = value; }
        }
        #endregion

        #region Events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edit mode fills in name, URL and user ID but leaves the password box empty, so
                // the user must retype the password before OK passes the required-field check.
                if (mstrAccountOperation == Constants.EDITACCOUNT)
                {
                    this.Title = "Edit Account";
                    txtSiteName.Text = mstrAccountName;
                    txtSiteURL.Text = mstrURL;
                    txtUserID.Text = mstrUserID;
                }
                txtSiteName.Focus();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("AddNewSite.xaml.cs -  Window_Loaded " + ex.Message, LoggingLevel.Error);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string lstrSiteName = txtSiteName.Text.Trim();
            string lstrURL = txtSiteURL.Text.Trim();
            string lstrUserID = txtUserID.Text.Trim();
            string lstrPassword = txtPassword.Password;
            string lstrResponse = string.Empty;
            string lstrCookie = string.Empty;
            Account lobjAccount = new Account();
            try
            {
                // Name, URL and user ID are trimmed first, so whitespace-only entries count as
                // empty; the password is checked as typed, without trimming.
                if (lstrSiteName == string.Empty || lstrURL == string.Empty || lstrUserID == string.Empty || lstrPassword == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Please enter the site name, site URL, user name and password.", this.Title, "OK", "Exclamation", this);
                    return;
                }
                if (!lobjAccount.IsValidatedURL(lstrURL))
                {
                    ConnectorHelper.ShowMessage("Please enter a valid site URL (http:// or https://).", this.Title, "OK", "Exclamation", this);
                    return;
                }

                // The wait cursor covers the blocking login call; the finally block restores the
                // arrow even when Authenticate throws.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                Connector lobjConnector = new Connector(lstrURL);
                // The login endpoint is the URL as typed with "/api/login.json" appended, and the
                // session cookie comes back through the out parameter.
                lstrResponse = lobjConnector.Authenticate(lstrURL + "/api/login.json", lstrUserID, lstrPassword, out lstrCookie);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                // Success is judged only by receiving a non-blank cookie, not by the reply text;
                // on failure the window stays open for correction.
                if (lstrCookie.Trim() == string.Empty)
                {
                    ConnectorHelper.ShowMessage("Unable to log in to the site. Please check the site URL, user name and password.", Constants.LOGINFAILED, "OK", "Error", this);
                    return;
                }

                Site lobjSite = new Site();
                lobjSite.Name = lstrSiteName;
                lobjSite.URL = lstrURL;
                lobjSite.UserID = lstrUserID;
                lobjSite.Password = lstrPassword;
                lobjSite.Cookies = lstrCookie.Trim();
                // The display name is read from the same login reply, and it is empty when the
                // reply holds no usable "name" value.
                lobjSite.UserName = GetUserName(lobjConnector, lstrResponse);

                FenroDorSites lobjFenroDorSites = new FenroDorSites();
                // Edits look up the stored entry by mstrAccountName, the name the window was
                // opened with, so a changed site name replaces the old entry instead of adding
                // one.
                if (mstrAccountOperation == Constants.EDITACCOUNT)
                {
                    lobjFenroDorSites.EditSite(mstrAccountName, lobjSite);
                }
                else if (!lobjFenroDorSites.AddSite(lobjSite))
                {
                    ConnectorHelper.ShowMessage("A site with this name already exists. Please enter another site name.", this.Title, "OK", "Exclamation", this);
                    return;
                }
                // The window closes only after a successful login and save; every early return
                // leaves it open.
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception is logged but not shown, and the window stays open with its inputs
                // intact.
                Helper.WriteToLogFile("AddNewSite.xaml.cs -  btnOK_Click " + ex.Message, LoggingLevel.Error);
            }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        #endregion

        /// <summary>
        /// The logged-in user's display name from the login reply, or empty.
        /// </summary>
        private string GetUserName(Connector pobjConnector, string pstrLoginResponse)
        {
            // The login details are read as a table, and only the first row's "name" column is
            // used.
            DataTable ldtUser = pobjConnector.GetLoginDetails(pstrLoginResponse);
            // A null table, a table with no rows, or a missing "name" column all give an empty
            // name rather than an error.
            if (ldtUser != null && ldtUser.Rows.Count > 0 && ldtUser.Columns.Contains("name"))
            {
                // Convert.ToString turns a DBNull cell into an empty string.
                return Convert.ToString(ldtUser.Rows[0]["name"]);
            }
            return string.Empty;
        }
    }
}
