/*
 * Checks whether a string looks like an http or https URL and removes a stored account. Removal
 * goes through FenroDorSites and then resets its rank data. Both methods log any exception instead
 * of throwing it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Windows.Interop;
using System.Windows;
using Microsoft.Win32;
using Utility;
namespace OfficeConnectUI
{
    class Account
    {
        public bool IsValidatedURL(string pstrURL)
        {
            // Anchored pattern: "http" or "https", a colon, one or more "//" or "\\" groups, then
            // a run of allowed characters to the end of the string.
            Regex objRegEx = new Regex(@"^((https?):((//)|(\\\\))+[\w\d:#@%/;$()~_?\+-=\\\.&]+)$");
            try
            {
                if (objRegEx.IsMatch(pstrURL) == true)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("Account class.IsValidatedURL" + ex.Message, Utility.LoggingLevel.Error);
                // A null argument makes IsMatch throw, so null input is logged and reported as not
                // valid.
                return false;
            }
        }

        public void RemoveAccount(string pstrURL, string pstrUserId)
        {
            FenroDorSites lobjFenroDorSites = new FenroDorSites();
            try
            {
                lobjFenroDorSites.RemoveAccount(pstrURL, pstrUserId);

                //Rank table value set for delete
                lobjFenroDorSites.ResetRank();
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("Account class.RemoveAccount" + ex.Message, Utility.LoggingLevel.Error);
            }
        }
    }
}
