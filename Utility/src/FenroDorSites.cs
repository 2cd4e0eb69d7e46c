using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Utility
{
    /// <summary>
    /// The sites (accounts) store, a file in the application data folder shared by the Office
    /// programs. Passwords are kept encrypted in the file.
    /// </summary>
    public class FenroDorSites
    {
        //Key of the password encryption in the store (24 bytes for 3DES)
        private const string PASSWORD_KEY = "FenroDorOfficeConnect#24";

        private List<Site> mlstSites = new List<Site>();

        /// <summary>
        /// Loads the sites from the store.
        /// </summary>
        public FenroDorSites()
        {
            LoadSites();
        }

        /// <summary>
        /// All sites in Rank order.
        /// </summary>
        public List<Site> Sites
        {
            get { return mlstSites; }
        }

        /// <summary>
        /// The sites for the site combos, in Rank order.
        /// </summary>
        public List<Site> FillSiteCombo()
        {
            return mlstSites;
        }

        /// <summary>
        /// The sites for the accounts list, in Rank order.
        /// </summary>
        public List<Site> SiteDetails()
        {
            return mlstSites;
        }

        /// <summary>
        /// The site with that name (trimmed, any case), or null.
        /// </summary>
        public Site GetSiteURLdetails(string pstrSiteName)
        {
            return FindSite(mlstSites, pstrSiteName);
        }

        /// <summary>
        /// Keeps the session cookie of a site in the store.
        /// </summary>
        public void AddCookies(Site pobjSite, string pstrCookie)
        {
            try
            {
                pobjSite.Cookies = pstrCookie;
                LoadSites();
                Site lobjStoredSite = FindSite(mlstSites, pobjSite.Name);
                if (lobjStoredSite != null)
                {
                    lobjStoredSite.Cookies = pstrCookie;
                    SaveSites();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSites.AddCookies " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Removes the site of that URL and user.
        /// </summary>
        public void RemoveAccount(string pstrURL, string pstrUserID)
        {
            LoadSites();
            int lintRemoved = mlstSites.RemoveAll(site => IsSame(site.URL, pstrURL) && IsSame(site.UserID, pstrUserID));
            if (lintRemoved > 0)
            {
                SaveSites();
            }
        }

        /// <summary>
        /// Numbers the sites 1..n in their order and saves them.
        /// </summary>
        public void ResetRank()
        {
            LoadSites();
            for (int lintIndex = 0; lintIndex < mlstSites.Count; lintIndex++)
            {
                mlstSites[lintIndex].Rank = lintIndex + 1;
            }
            SaveSites();
        }

        /// <summary>
        /// Adds a site with the next Rank and saves; false (nothing added) when a site of the
        /// same name exists.
        /// </summary>
        public bool AddSite(Site pobjSite)
        {
            LoadSites();
            if (FindSite(mlstSites, pobjSite.Name) != null)
            {
                return false;
            }
            pobjSite.Rank = mlstSites.Count == 0 ? 1 : mlstSites.Max(site => site.Rank) + 1;
            mlstSites.Add(pobjSite);
            return SaveSites();
        }

        /// <summary>
        /// Replaces a site, keeping its Rank, and saves.
        /// </summary>
        public void EditSite(string pstrOldSiteName, Site pobjSite)
        {
            LoadSites();
            Site lobjOldSite = FindSite(mlstSites, pstrOldSiteName);
            if (lobjOldSite == null)
            {
                return;
            }
            pobjSite.Rank = lobjOldSite.Rank;
            mlstSites[mlstSites.IndexOf(lobjOldSite)] = pobjSite;
            SaveSites();
        }

        private static Site FindSite(List<Site> plstSites, string pstrSiteName)
        {
            return plstSites.FirstOrDefault(site => IsSame(site.Name, pstrSiteName));
        }

        private static bool IsSame(string pstrFirst, string pstrSecond)
        {
            return string.Equals((pstrFirst ?? string.Empty).Trim(), (pstrSecond ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private void LoadSites()
        {
            List<Site> llstSites = new List<Site>();
            SitesConfig lobjSitesConfig = Serializer.Read<SitesConfig>(Helper.GetSitesConfigFile());
            if (lobjSitesConfig != null && lobjSitesConfig.Sites != null)
            {
                foreach (Site lobjSite in lobjSitesConfig.Sites)
                {
                    lobjSite.Password = DecryptPassword(lobjSite.Password);
                    llstSites.Add(lobjSite);
                }
            }
            mlstSites = llstSites.OrderBy(site => site.Rank).ToList();
        }

        private bool SaveSites()
        {
            mlstSites = mlstSites.OrderBy(site => site.Rank).ToList();
            SitesConfig lobjSitesConfig = new SitesConfig();
            foreach (Site lobjSite in mlstSites)
            {
                lobjSitesConfig.Sites.Add(new Site
                {
                    Name = lobjSite.Name,
                    URL = lobjSite.URL,
                    UserID = lobjSite.UserID,
                    Password = CryptoOracleCompliant.TripleDESEncrypt(lobjSite.Password ?? string.Empty, PASSWORD_KEY),
                    Cookies = lobjSite.Cookies,
                    UserName = lobjSite.UserName,
                    Rank = lobjSite.Rank
                });
            }
            return Serializer.Save(lobjSitesConfig, Helper.GetSitesConfigFile());
        }

        private static string DecryptPassword(string pstrEncryptedPassword)
        {
            try
            {
                if (string.IsNullOrEmpty(pstrEncryptedPassword))
                {
                    return string.Empty;
                }
                return CryptoOracleCompliant.TripleDESDecrypt(pstrEncryptedPassword, PASSWORD_KEY);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSites.DecryptPassword " + ex.Message, LoggingLevel.Error);
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Root of the sites store file.
    /// </summary>
    [XmlRoot("FenroDorSites")]
    public class SitesConfig
    {
        public SitesConfig()
        {
            Sites = new List<Site>();
        }

        [XmlElement("Site")]
        public List<Site> Sites { get; set; }
    }
}
