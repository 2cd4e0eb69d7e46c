/*
 * The installed version for the update check (Setting.CheckForUpdate): the settings file as it
 * is on disk. Its version number is the one Setting stores on saving; until then it is the
 * version of this assembly, in the same form.
 */
using System;
using Utility;

namespace OfficeConnectUI
{
    public class MOCVersionConfiguration
    {
        /// <summary>
        /// Settings of the installed version.
        /// </summary>
        public SettingsConfig moMocSettingsConfigOldVersion;

        public MOCVersionConfiguration()
        {
            try
            {
                moMocSettingsConfigOldVersion = new Serializer().ReadSettingsConfig(Helper.GetSettingsConfigFile());
                if (string.IsNullOrEmpty(moMocSettingsConfigOldVersion.MOCSettings.VersionNumber))
                {
                    Version lobjMOCVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    moMocSettingsConfigOldVersion.MOCSettings.VersionNumber = lobjMOCVersion.Major.ToString().Trim() + "." + lobjMOCVersion.Minor.ToString().Trim() + "." + lobjMOCVersion.Build.ToString().Trim();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("MOCVersionConfiguration.cs -  MOCVersionConfiguration " + ex.Message, LoggingLevel.Error);
            }
        }
    }
}
