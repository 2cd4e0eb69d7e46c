/*
 * Handles the edit and remove actions for one account row, using the site name, URL and user name
 * shown in its labels. Editing works only in online mode: it opens an AddNewSite dialog, prefilled
 * from the labels, and refreshes the account list after the dialog closes. Removing asks for
 * confirmation through ConnectorHelper and reads the shared result field it leaves behind.
 * Exceptions in either handler are logged, not rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeConnectUI.MSOffice;

using Utility;
namespace OfficeConnectUI.UserControls
{
    public partial class UC_AccountDetails : UserControl
    {
        #region Variables
        private Account mobjAccount;
        private AddNewSite mobjAddNewSite;
        private Setting mobjSetting;
        #endregion
        /// <summary>
        /// Assign this before the edit or remove handlers run. It owns the dialogs, and the
        /// handlers call FillSiteDetails on it.
        /// </summary>
        public Setting Setting
        {
            get { return mobjSetting; }
            set
            {
                mobjSetting = value;
            }
        }
        public UC_AccountDetails()
        {
            InitializeComponent();
        }

        private void lblEdit_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // In offline mode no dialog opens and only a warning is shown.
            if (OfficeApplication.mblnIsOnlineMode)
            {
                mobjAccount = new Account();
                string strSiteName = string.Empty;

                try
                {
                    mobjAddNewSite = new AddNewSite();
                    mobjAddNewSite.ShowInTaskbar = false;
                    if (mobjSetting != null)
                    {
                        mobjAddNewSite.Owner = mobjSetting;
                    }
                    mobjAddNewSite.AccountOperation = "EDITACCOUNT ";
                    strSiteName = Convert.ToString(txtSiteName.Text);
                    string[] strArr = null;
                    // Only the text before the first '(' is kept as the account name. For example,
                    // "Sales (admin)" gives "Sales", and a name with no '(' is kept whole.
                    strArr = strSiteName.Split('(');
                    strSiteName = strArr[0].Trim();

                    mobjAddNewSite.AccountName = strSiteName;
                    mobjAddNewSite.URL = Convert.ToString(lblSiteURL.Text);
                    mobjAddNewSite.UserID = Convert.ToString(lblUserName.Text);
                    // ShowDialog blocks until the dialog closes, so the list refresh below runs
                    // after the edit is saved or cancelled.
                    mobjAddNewSite.ShowDialog();
                    Setting.FillSiteDetails();
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("UC_AccountDetails.xaml.cs -  lblEdit_MouseLeftButtonDown " + ex.Message, LoggingLevel.Error);
                }
            }
            else
            {
                ConnectorHelper.ShowMessage ("FenroDor for Office is in offline mode." ,"Offline Mode","OK","Exclamation",null);
            }
        }

        private void GetAccountDetails()
        {
            string strURL = string.Empty;
            strURL = lblSiteURL.Text.ToString();
        }

        private void lblRemove_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mobjAccount = new Account();
            string strURL = string.Empty;
            string strUser = string.Empty;
            try
            {
                strURL = Convert.ToString(lblSiteURL.Text);
                strUser = Convert.ToString(lblUserName.Text);
                // Cleared so that an answer to an earlier message never confirms this removal.
                ConnectorHelper.mstrResult = string.Empty;
                if (mobjSetting != null)
                {
                    ConnectorHelper.ShowMessage("Are you sure you want to remove this account? ", "Remove Account ", "YesNo", "Question", mobjSetting);
                }
                // ToUpper makes the comparison case-insensitive. If no prompt was shown,
                // mstrResult is still empty, so nothing is removed.
                if (ConnectorHelper.mstrResult.ToUpper() == "YES")
                {
                    // The account is identified by the URL and user name pair shown in this row.
                    mobjAccount.RemoveAccount(strURL, strUser);
                    Setting.FillSiteDetails();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("UC_AccountDetails.xaml.cs -  lblRemove_MouseLeftButtonDown " + ex.Message, LoggingLevel.Error); 
            }
        }
    }
}
