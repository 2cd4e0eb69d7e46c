namespace Utility
{
    /// <summary>
    /// A server account: the site name, its URL, the login and the session cookie.
    /// The password is plain text in memory (FenroDorSites stores it encrypted).
    /// </summary>
    public class Site
    {
        public Site()
        {
            Name = string.Empty;
            URL = string.Empty;
            UserID = string.Empty;
            Password = string.Empty;
            Cookies = string.Empty;
            UserName = string.Empty;
            Rank = 0;
        }

        public string Name { get; set; }
        public string URL { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string Cookies { get; set; }
        public string UserName { get; set; }
        public int Rank { get; set; }
    }
}
