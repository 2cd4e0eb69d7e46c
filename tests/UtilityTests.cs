/*
 * Exercises Utility's persisted state on the real app-data files: settings defaults, save and
 * read-back, and how they gate logging; the sites store's duplicate check, password encryption,
 * cookies, removal and re-ranking; the recent-files list's cap, ordering and de-duplication; and
 * AES text and file round trips. Each test works on fresh instances so that state has to come back
 * from disk. Each test also puts back or deletes what it touched in a finally block. GUID tags
 * keep its entries apart from real data and from earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Utility through its own classes, on the real app-data folder. Tests that share the
    /// settings or sites files belong to the "AppData" collection so they never run at once.
    /// </summary>
    [Collection("AppData")]
    public class UtilityTests
    {
        [Fact]
        public void Settings_DefaultsSaveReadBack_AndGateDetailedLogging()
        {
            string lstrFile = Helper.GetSettingsConfigFile();
            // A null backup means no settings file existed, so the finally block deletes the file
            // instead of restoring it.
            string lstrBackup = File.Exists(lstrFile) ? File.ReadAllText(lstrFile) : null;
            try
            {
                // Deleting first makes ReadSettingsConfig take its missing-file path, which the
                // test expects to yield defaults rather than null.
                File.Delete(lstrFile);
                Serializer lobjSerializer = new Serializer();
                SettingsConfig lobjDefaults = lobjSerializer.ReadSettingsConfig(lstrFile);
                Assert.NotNull(lobjDefaults.MOCSettings);
                Assert.False(lobjDefaults.MOCSettings.EnabledDetailedLogging);

                // with detailed logging off only the serious levels reach the log
                string lstrTag = Guid.NewGuid().ToString("N");
                // Written while the default settings are on disk, so this Debug line is expected
                // to be filtered out of the log while the Error line gets through.
                Helper.WriteToLogFile("debug-off " + lstrTag, LoggingLevel.Debug);
                Helper.WriteToLogFile("error " + lstrTag, LoggingLevel.Error);

                SettingsConfig lobjConfig = new SettingsConfig();
                lobjConfig.MOCSettings.EnabledDetailedLogging = true;
                lobjConfig.MOCSettings.BufferSize = 4096;
                lobjConfig.MOCSettings.CoAuthorCheckTimeSpan = 300;
                lobjConfig.MOCSettings.WordNoNetWorkState = "OnLine";
                // Twenty-five hours back is past the 24-hour window, so CheckForUpdates24Hours on
                // the read-back time should return true; this also checks that the DateTime
                // survives the round trip.
                lobjConfig.MOCSettings.LastCheckForUpdateTime = DateTime.Now.AddHours(-25);
                Assert.True(lobjSerializer.SaveSettingsConfig(lobjConfig, lstrFile));

                MOCSettings lobjRead = lobjSerializer.ReadSettingsConfig(lstrFile).MOCSettings;
                Assert.Equal(4096, lobjRead.BufferSize);
                Assert.Equal(300, lobjRead.CoAuthorCheckTimeSpan);
                Assert.Equal("OnLine", lobjRead.WordNoNetWorkState);
                Assert.True(Helper.CheckForUpdates24Hours(lobjRead.LastCheckForUpdateTime));

                // Logged after the save turned detailed logging on, so the test relies on the
                // setting being read from disk at each write.
                Helper.WriteToLogFile("debug-on " + lstrTag, LoggingLevel.Debug);
                string lstrLog = File.ReadAllText(Helper.GetLogFile());
                Assert.Contains("error " + lstrTag, lstrLog);
                Assert.Contains("debug-on " + lstrTag, lstrLog);
                // The absent debug-off line shows filtering happens when each line is written; the
                // unique tag keeps lines from earlier runs in the shared log from matching.
                Assert.DoesNotContain("debug-off " + lstrTag, lstrLog);
            }
            finally
            {
                if (lstrBackup != null) File.WriteAllText(lstrFile, lstrBackup); else File.Delete(lstrFile);
            }
        }

        [Fact]
        public void Sites_AddCookieRemoveRank_PasswordEncryptedOnDisk()
        {
            // The GUID tag makes names, user IDs and the password unique within the shared sites
            // file.
            string lstrTag = Guid.NewGuid().ToString("N");
            string lstrPassword = "Pw-" + lstrTag;
            Site lobjFirst = new Site { Name = "A " + lstrTag, URL = "http://127.0.0.1:1/a", UserID = "a@" + lstrTag, Password = lstrPassword };
            Site lobjSecond = new Site { Name = "B " + lstrTag, URL = "http://127.0.0.1:1/b", UserID = "b@" + lstrTag, Password = "x" };
            try
            {
                FenroDorSites lobjSites = new FenroDorSites();
                Assert.True(lobjSites.AddSite(lobjFirst));
                Assert.True(new FenroDorSites().AddSite(lobjSecond));
                // " a TAG " differs from "A tag" only in case and surrounding spaces, so the
                // expected false means names are compared trimmed and case-insensitively; a new
                // instance rejecting it also shows additions persist.
                Assert.False(new FenroDorSites().AddSite(new Site { Name = " a " + lstrTag.ToUpper() + " " }));

                Assert.DoesNotContain(lstrPassword, File.ReadAllText(Helper.GetSitesConfigFile()));

                FenroDorSites lobjReader = new FenroDorSites();
                // Lookup by the lower-case name finds "A tag", the same case-insensitive match as
                // the duplicate check.
                Site lobjStored = lobjReader.GetSiteURLdetails("a " + lstrTag);
                Assert.Equal(lstrPassword, lobjStored.Password);
                lobjReader.AddCookies(lobjStored, "session=" + lstrTag);
                Assert.Equal("session=" + lstrTag, new FenroDorSites().GetSiteURLdetails(lobjFirst.Name).Cookies);

                FenroDorSites lobjRemover = new FenroDorSites();
                lobjRemover.RemoveAccount(lobjFirst.URL, lobjFirst.UserID);
                lobjRemover.ResetRank();
                FenroDorSites lobjAfter = new FenroDorSites();
                Assert.Null(lobjAfter.GetSiteURLdetails(lobjFirst.Name));
                Assert.NotNull(lobjAfter.GetSiteURLdetails(lobjSecond.Name));
                // After a removal and ResetRank the ranks must run 1..Count with no gap; for three
                // remaining sites that is 1, 2, 3.
                Assert.Equal(Enumerable.Range(1, lobjAfter.Sites.Count), lobjAfter.FillSiteCombo().Select(site => site.Rank));
            }
            finally
            {
                // Runs even if the first site was already removed, so cleanup also covers a
                // failure partway through.
                new FenroDorSites().RemoveAccount(lobjFirst.URL, lobjFirst.UserID);
                new FenroDorSites().RemoveAccount(lobjSecond.URL, lobjSecond.UserID);
            }
        }

        [Fact]
        public void RecentList_NewestFirst_AtMostTen_OnePerPath()
        {
            // A unique type gives this test its own list file from GetRecentListConfigFile, which
            // the finally block deletes.
            string lstrType = "UtilityTest" + Guid.NewGuid().ToString("N");
            try
            {
                for (int lintIndex = 0; lintIndex < 12; lintIndex++)
                {
                    Assert.True(new RecentFileList(lstrType).AddRecentFiles(lintIndex.ToString(), "f" + lintIndex, "C:\\docs\\f" + lintIndex + ".docx",
                        "", "1", "7", "Site", "", "", "", "", "f" + lintIndex, ""));
                }
                // re-adding an existing path moves it to the top instead of adding a second entry
                Assert.True(new RecentFileList(lstrType).AddRecentFiles("5", "f5", "c:\\DOCS\\f5.docx ", "", "2", "7", "Site", "", "", "", "", "f5", ""));

                RecentFileList lobjList = new RecentFileList(lstrType);
                Assert.Equal(10, lobjList.RecentFiles.Count);
                // Twelve adds keep only the newest ten, 11 down to 2, dropping 0 and 1; moving 5
                // to the front leaves 11, 10, 9, 8, 7, 6, 4, 3, 2 behind it.
                Assert.Equal(new[] { "5", "11", "10", "9", "8", "7", "6", "4", "3", "2" }, lobjList.RecentFiles.Select(file => file.ID));
                Assert.Equal("2", lobjList.GetRecentFile("C:\\docs\\f5.docx").VersionNo);
                Assert.Null(lobjList.GetRecentFile("C:\\docs\\f1.docx"));
            }
            finally
            {
                File.Delete(Helper.GetRecentListConfigFile(lstrType));
            }
        }

        [Fact]
        public void Crypto_AesTextAndFiles_DecryptBackToTheirInput()
        {
            // The key is 32 characters and the IV 16, matching AES-256's key and block sizes when
            // each character becomes one byte.
            const string lstrKey = "A1b2C3d4E5f6G7h8I9j0K1l2M3n4O5p6";
            const string lstrIV = "Q7r8S9t0U1v2W3x4";
            // the IV handed to the three-argument form, and the one the two-argument form generates, both decrypt
            Assert.Equal("secret text", Crypto.Decrypt(Crypto.AESEncrypt("secret text", lstrKey, lstrIV), lstrKey, lstrIV, SymmetricAlgorithmType.AES));
            // Decrypt gets String.Empty as the IV here, so it must recover the text without the
            // caller supplying the generated IV.
            Assert.Equal("secret text", Crypto.Decrypt(Crypto.AESEncrypt("secret text", lstrKey), lstrKey, String.Empty, SymmetricAlgorithmType.AES));

            // a file decrypts to its exact bytes, line endings and binary data included
            byte[] labData = { 0, 13, 10, 255, 10, 65 };
            // The data holds 0, CR LF, a lone LF and 255, so any text-mode handling or newline
            // translation would alter it.
            string lstrPlain = Path.GetTempFileName(), lstrEncrypted = Path.GetTempFileName(), lstrDecrypted = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(lstrPlain, labData);
                Assert.True(Crypto.RijndaelEncryptFile(lstrPlain, lstrEncrypted, lstrKey, lstrIV));
                Assert.True(Crypto.RijndaelDecryptFile(lstrEncrypted, lstrDecrypted, lstrKey, lstrIV));
                // Six bytes in and six out, though AES works in 16-byte blocks, so decryption must
                // strip the padding exactly.
                Assert.Equal(labData, File.ReadAllBytes(lstrDecrypted));
            }
            finally
            {
                File.Delete(lstrPlain);
                File.Delete(lstrEncrypted);
                File.Delete(lstrDecrypted);
            }
        }
    }
}
