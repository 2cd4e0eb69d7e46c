using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace Utility
{
    /// <summary>
    /// Logging, paths under the application data folder, message texts and the flags the
    /// add-ins share.
    /// </summary>
    public static class Helper
    {
        #region Static flags

        /// <summary>
        /// An overwrite of the local copy from the ribbon is in progress.
        /// </summary>
        public static bool mblnIsOverwriteLocalVersionRibbonClick = false;

        /// <summary>
        /// PowerPoint is version 2007 (no merge).
        /// </summary>
        public static bool mblnIsPowerpoint2007 = false;

        /// <summary>
        /// PowerPoint is opening a preview copy.
        /// </summary>
        public static bool mblnIsPreviewDocument = false;

        /// <summary>
        /// Counts the Loaded events of the open / save dialogs.
        /// </summary>
        public static int mintIsOpenDialogCalled = 0;

        /// <summary>
        /// "Office 2010" / "Office 2007", set by the ribbons.
        /// </summary>
        public static string mstrOfficeVersion = string.Empty;

        #endregion

        //File names inside the application data folder
        private const string SETTINGS_CONFIG_FILE = "SettingsConfig.xml";
        private const string RECENT_LIST_CONFIG_FILE = "_RecentListConfig.xml";
        private const string WORD_SITES_DICTIONARY_FILE = "WordSitesDictionary.xml";
        private const string SITES_CONFIG_FILE = "FenroDorSites.xml";
        private const string LOG_FILE = "FenroDorOfficeConnect.log";

        private static readonly object mobjLogLock = new object();

        #region Logging

        /// <summary>
        /// Writes a message to the log file with the Error level.
        /// </summary>
        public static void WriteToLogFile(string pstrMessage)
        {
            WriteToLogFile(pstrMessage, LoggingLevel.Error);
        }

        /// <summary>
        /// Appends a line to the log file in the application data folder. Errors are always
        /// written; the other levels only when detailed logging is on in the settings.
        /// </summary>
        public static void WriteToLogFile(string pstrMessage, LoggingLevel penmLevel)
        {
            try
            {
                if (!IsSeriousLevel(penmLevel) && !IsDetailedLoggingEnabled())
                {
                    return;
                }

                string lstrLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + penmLevel.ToString() + "] " +
                                  "[" + Process.GetCurrentProcess().ProcessName + "] " + pstrMessage + Environment.NewLine;
                lock (mobjLogLock)
                {
                    File.AppendAllText(GetLogFile(), lstrLine);
                }
            }
            catch
            {
                //Logging must never break the caller
            }
        }

        /// <summary>
        /// Full path of the log file.
        /// </summary>
        public static string GetLogFile()
        {
            return GetBelveTecApplicationDataPath() + "\\" + LOG_FILE;
        }

        private static bool IsSeriousLevel(LoggingLevel penmLevel)
        {
            switch (penmLevel)
            {
                case LoggingLevel.Fatal:
                case LoggingLevel.Errors:
                case LoggingLevel.Warning:
                case LoggingLevel.Error:
                case LoggingLevel.ERROR:
                case LoggingLevel.Critical:
                case LoggingLevel.Mandatory:
                case LoggingLevel.Exception:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsDetailedLoggingEnabled()
        {
            string lstrSettingsFile = GetSettingsConfigFile();
            if (!File.Exists(lstrSettingsFile))
            {
                return false;
            }
            //Read the settings again only when the file changed
            DateTime ldtLastWrite = File.GetLastWriteTimeUtc(lstrSettingsFile);
            if (ldtLastWrite != mdtSettingsLastWrite)
            {
                SettingsConfig lobjSettingsConfig = new Serializer().ReadSettingsConfig(lstrSettingsFile);
                mblnDetailedLogging = lobjSettingsConfig != null && lobjSettingsConfig.MOCSettings != null && lobjSettingsConfig.MOCSettings.EnabledDetailedLogging;
                mdtSettingsLastWrite = ldtLastWrite;
            }
            return mblnDetailedLogging;
        }

        private static DateTime mdtSettingsLastWrite = DateTime.MinValue;
        private static bool mblnDetailedLogging = false;

        #endregion

        #region Paths

        /// <summary>
        /// The application data folder of the add-ins (created if missing).
        /// </summary>
        public static string GetBelveTecApplicationDataPath()
        {
            string lstrBelveTecApplicationDataPath = string.Empty;
            try
            {
                lstrBelveTecApplicationDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"BelveTec\FenroDor Office Connect");

                if (!Directory.Exists(lstrBelveTecApplicationDataPath))
                {
                    Directory.CreateDirectory(lstrBelveTecApplicationDataPath);
                }
            }
            catch
            {
                //Cannot log here: the log file lives in this folder
            }
            return lstrBelveTecApplicationDataPath;
        }

        /// <summary>
        /// Same folder as GetBelveTecApplicationDataPath (the startup hand-off is written and read there).
        /// </summary>
        public static string GetMangoSpringApplicationDataPath()
        {
            return GetBelveTecApplicationDataPath();
        }

        /// <summary>
        /// Full path of the settings file.
        /// </summary>
        public static string GetSettingsConfigFile()
        {
            return GetBelveTecApplicationDataPath() + "\\" + SETTINGS_CONFIG_FILE;
        }

        /// <summary>
        /// Full path of the recent list of a file type (Word, Excel, PowerPoint).
        /// </summary>
        public static string GetRecentListConfigFile(string pstrFileType)
        {
            return GetBelveTecApplicationDataPath() + "\\" + pstrFileType.Trim() + RECENT_LIST_CONFIG_FILE;
        }

        /// <summary>
        /// Full path of the file Word keeps the folder lists of the sites in.
        /// </summary>
        public static string GetWordSitesDictionaryConfigFile()
        {
            return GetBelveTecApplicationDataPath() + "\\" + WORD_SITES_DICTIONARY_FILE;
        }

        /// <summary>
        /// Full path of the sites (accounts) store.
        /// </summary>
        public static string GetSitesConfigFile()
        {
            return GetBelveTecApplicationDataPath() + "\\" + SITES_CONFIG_FILE;
        }

        /// <summary>
        /// Local folder for the documents of a site folder (created if missing).
        /// </summary>
        public static string GetDirectoryPath(string pstrSiteName, string pstrFolderID)
        {
            string lstrDirectoryPath = string.Empty;
            try
            {
                lstrDirectoryPath = GetBelveTecApplicationDataPath() + "\\" + GetSafeName(pstrSiteName) + "\\" + GetSafeName(pstrFolderID);
                if (!Directory.Exists(lstrDirectoryPath))
                {
                    Directory.CreateDirectory(lstrDirectoryPath);
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Helper.GetDirectoryPath " + ex.Message, LoggingLevel.Error);
            }
            return lstrDirectoryPath;
        }

        private static string GetSafeName(string pstrName)
        {
            string lstrName = (pstrName ?? string.Empty).Trim();
            foreach (char lchrInvalid in Path.GetInvalidFileNameChars())
            {
                lstrName = lstrName.Replace(lchrInvalid, '_');
            }
            lstrName = lstrName.Replace('\\', '_').Replace('/', '_');
            if (lstrName == string.Empty || lstrName == "." || lstrName == "..")
            {
                lstrName = "_" + lstrName;
            }
            return lstrName;
        }

        #endregion

        #region Conversions and texts

        /// <summary>
        /// MIME type of a file extension (with its leading dot).
        /// </summary>
        public static string GetContentType(string pstrExtension)
        {
            switch ((pstrExtension ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant())
            {
                case "doc": return "application/msword";
                case "dot": return "application/msword";
                case "docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case "dotx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.template";
                case "docm": return "application/vnd.ms-word.document.macroEnabled.12";
                case "xls": return "application/vnd.ms-excel";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case "xltx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.template";
                case "xlsm": return "application/vnd.ms-excel.sheet.macroEnabled.12";
                case "ppt": return "application/vnd.ms-powerpoint";
                case "pps": return "application/vnd.ms-powerpoint";
                case "pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                case "ppsx": return "application/vnd.openxmlformats-officedocument.presentationml.slideshow";
                case "potx": return "application/vnd.openxmlformats-officedocument.presentationml.template";
                case "pptm": return "application/vnd.ms-powerpoint.presentation.macroEnabled.12";
                case "pdf": return "application/pdf";
                case "txt": return "text/plain";
                case "xml": return "text/xml";
                case "htm":
                case "html": return "text/html";
                case "gif": return "image/gif";
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "png": return "image/png";
                case "bmp": return "image/bmp";
                case "zip": return "application/zip";
                case "msg": return "application/vnd.ms-outlook";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// Unix time in seconds to local time.
        /// </summary>
        public static DateTime GetDateTime(long plngUnixSeconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(plngUnixSeconds).ToLocalTime();
        }

        /// <summary>
        /// Message shown when a document is saved locally while offline.
        /// </summary>
        public static string GetOfflineMessage(string pstrDocumentName, string pstrDocumentPath)
        {
            return Constants.OFFLINEMODE + " " + '"' + pstrDocumentName + '"' + " has been saved locally at " + '"' + pstrDocumentPath + '"' +
                   ". Go online to save it to the server.";
        }

        /// <summary>
        /// Progress text while a document is saved to the server.
        /// </summary>
        public static string GetSaveOnlineMessage(string pstrFileName)
        {
            return "Saving " + '"' + pstrFileName + '"' + " online.";
        }

        /// <summary>
        /// Removes the apostrophes from a file name.
        /// </summary>
        public static string RemoveApostrophe(string pstrText)
        {
            if (pstrText == null)
            {
                return string.Empty;
            }
            return pstrText.Replace(Constants.APOSTROPHE, string.Empty);
        }

        /// <summary>
        /// True when 24 hours or more passed since the last check for updates.
        /// </summary>
        public static bool CheckForUpdates24Hours(DateTime pdtLastCheckForUpdateTime)
        {
            return (DateTime.Now - pdtLastCheckForUpdateTime).TotalHours >= 24;
        }

        /// <summary>
        /// Friendly name of the operating system, e.g. "Windows 7".
        /// </summary>
        public static string GetOperatingSystemName()
        {
            OperatingSystem lobjOS = Environment.OSVersion;
            if (lobjOS.Platform != PlatformID.Win32NT)
            {
                return lobjOS.Platform.ToString();
            }
            Version lobjVersion = lobjOS.Version;
            if (lobjVersion.Major == 5 && lobjVersion.Minor == 1) return "Windows XP";
            if (lobjVersion.Major == 5 && lobjVersion.Minor == 2) return "Windows Server 2003";
            if (lobjVersion.Major == 6 && lobjVersion.Minor == 0) return "Windows Vista";
            if (lobjVersion.Major == 6 && lobjVersion.Minor == 1) return "Windows 7";
            if (lobjVersion.Major == 6 && lobjVersion.Minor == 2) return "Windows 8";
            if (lobjVersion.Major == 6 && lobjVersion.Minor == 3) return "Windows 8.1";
            if (lobjVersion.Major == 10) return "Windows 10";
            return "Windows " + lobjVersion.Major + "." + lobjVersion.Minor;
        }

        /// <summary>
        /// Called after a login that returned a session cookie.
        /// </summary>
        public static void GetServerResponseForAuthenticate(string pstrCookie, string pstrServerURL)
        {
            WriteToLogFile("Helper.GetServerResponseForAuthenticate : session cookie received from " + pstrServerURL, LoggingLevel.Info);
        }

        #endregion

        #region Windows

        /// <summary>
        /// Makes a WPF window modal to the Office main window.
        /// </summary>
        public static void CreateModalDialog(Window pobjWindow)
        {
            try
            {
                WindowInteropHelper lobjHelper = new WindowInteropHelper(pobjWindow);
                lobjHelper.Owner = Process.GetCurrentProcess().MainWindowHandle;
            }
            catch (Exception ex)
            {
                WriteToLogFile("Helper.CreateModalDialog " + ex.Message, LoggingLevel.Error);
            }
        }

        #endregion
    }
}
