/*
 * Turns XML files into the settings and recent-list objects and back with XmlSerializer. The
 * public read methods never return null: a missing or unreadable file gives a freshly constructed
 * default object, and its nested settings or list is also made non-null. Read and Save catch every
 * exception, log it at Error level and report failure as null or false. Helper.WriteToLogFile
 * reads the settings through ReadSettingsConfig only for non-serious levels, so the Error entry
 * written here when that read fails does not lead into another settings read.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Utility
{
    /// <summary>
    /// Reads and writes the settings file and the recent lists as XML.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Reads the settings; a missing or unreadable file gives the default settings.
        /// </summary>
        public SettingsConfig ReadSettingsConfig(string pstrFileName)
        {
            SettingsConfig lobjSettingsConfig = Read<SettingsConfig>(pstrFileName);
            if (lobjSettingsConfig == null)
            {
                lobjSettingsConfig = new SettingsConfig();
            }
            // Lets callers, including the detailed-logging check in Helper, read MOCSettings
            // without a null test.
            if (lobjSettingsConfig.MOCSettings == null)
            {
                lobjSettingsConfig.MOCSettings = new MOCSettings();
            }
            return lobjSettingsConfig;
        }

        /// <summary>
        /// Writes the settings to the file.
        /// </summary>
        public bool SaveSettingsConfig(SettingsConfig pobjSettingsConfig, string pstrFileName)
        {
            return Save(pobjSettingsConfig, pstrFileName);
        }

        /// <summary>
        /// Reads a recent list; a missing or unreadable file gives an empty list.
        /// </summary>
        public RecentListConfig ReadRecentListConfig(string pstrFileName)
        {
            RecentListConfig lobjRecentListConfig = Read<RecentListConfig>(pstrFileName);
            if (lobjRecentListConfig == null)
            {
                lobjRecentListConfig = new RecentListConfig();
            }
            // The same guarantee for RecentFiles, so callers can add to it or enumerate it at
            // once.
            if (lobjRecentListConfig.RecentFiles == null)
            {
                lobjRecentListConfig.RecentFiles = new RecentFiles();
            }
            return lobjRecentListConfig;
        }

        /// <summary>
        /// Writes a recent list to the file.
        /// </summary>
        public bool SaveRecentListConfig(RecentListConfig pobjRecentListConfig, string pstrFileName)
        {
            return Save(pobjRecentListConfig, pstrFileName);
        }

        internal static T Read<T>(string pstrFileName) where T : class
        {
            try
            {
                // A missing file is a normal case and returns null without a log entry.
                if (!File.Exists(pstrFileName))
                {
                    return null;
                }
                XmlSerializer lobjXmlSerializer = new XmlSerializer(typeof(T));
                // Sharing ReadWrite and Delete lets the file be read while another handle has it
                // open for writing or deletion.
                using (FileStream lobjStream = new FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (XmlReader lobjReader = XmlReader.Create(lobjStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // The reader rejects any DTD and has no resolver. Malformed XML, a DTD, or a
                    // root element that does not match T throws here and ends in the catch as
                    // null.
                    return (T)lobjXmlSerializer.Deserialize(lobjReader);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Serializer.Read " + pstrFileName + " " + ex.Message, LoggingLevel.Error);
                return null;
            }
        }

        internal static bool Save<T>(T pobjConfig, string pstrFileName)
        {
            try
            {
                XmlSerializer lobjXmlSerializer = new XmlSerializer(typeof(T));
                // FileMode.Create truncates an existing file, and FileShare.None keeps other
                // handles out while the XML is written.
                using (FileStream lobjStream = new FileStream(pstrFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    lobjXmlSerializer.Serialize(lobjStream, pobjConfig);
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Serializer.Save " + pstrFileName + " " + ex.Message, LoggingLevel.Error);
                return false;
            }
        }
    }
}
