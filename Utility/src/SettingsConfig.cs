/*
 * Defines the object tree of the settings file: a SettingsConfig root that starts with a
 * MOCSettings holding the add-in options. XmlSerializer builds each object with its parameterless
 * constructor and then overwrites only the elements present in the file. The constructor values
 * are therefore the defaults for anything a file lacks.
 */
using System;

namespace Utility
{
    /// <summary>
    /// Root of the settings file.
    /// </summary>
    public class SettingsConfig
    {
        public SettingsConfig()
        {
            this.MOCSettings = new MOCSettings();
        }
        public MOCSettings MOCSettings { get; set; }
    }

    /// <summary>
    /// The options of the add-ins (Settings tab, online/offline state, update check).
    /// </summary>
    public class MOCSettings
    {
        public MOCSettings()
        {
            VersionNumber = string.Empty;
            Date = string.Empty;
            MOCDownloadURL = string.Empty;
            CheckForUpdates = true;
            // Starting from the current time means Helper.CheckForUpdates24Hours reports false for
            // fresh defaults until a full day has passed.
            LastCheckForUpdateTime = DateTime.Now;
            EnabledDetailedLogging = false;
            SaveToCloud = false;
            CoAuthorCheckTimeSpan = Constants.CoAuthorCheckTimeSpan_30_SEC;
            BufferSize = 10 * Constants.KILOBYTES;
            // The three per-program flags default to true, and the matching NoNetWorkState strings
            // start empty.
            WordOnlineOffLine = true;
            ExcelOnlineOffLine = true;
            PowerPointOnlineOffLine = true;
            WordNoNetWorkState = string.Empty;
            ExcelNoNetWorkState = string.Empty;
            PowerPointNoNetWorkState = string.Empty;
        }

        public string VersionNumber { get; set; }
        public string Date { get; set; }
        public string MOCDownloadURL { get; set; }
        public bool CheckForUpdates { get; set; }
        public DateTime LastCheckForUpdateTime { get; set; }
        public bool EnabledDetailedLogging { get; set; }
        public bool SaveToCloud { get; set; }
        public double CoAuthorCheckTimeSpan { get; set; }
        public int BufferSize { get; set; }
        public bool WordOnlineOffLine { get; set; }
        public bool ExcelOnlineOffLine { get; set; }
        public bool PowerPointOnlineOffLine { get; set; }
        public string WordNoNetWorkState { get; set; }
        public string ExcelNoNetWorkState { get; set; }
        public string PowerPointNoNetWorkState { get; set; }
    }
}
