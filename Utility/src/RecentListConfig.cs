/*
 * Holds the recent-files list of one Office program and maps it to and from XML. Serializer reads
 * and writes RecentListConfig, and the XML serializer sees only RecentFileItems. That property
 * copies the list out to an array when writing and builds a fresh RecentFiles from the array when
 * reading. RecentFiles keeps one List with the newest entry at index 0, so Add pushes onto the top
 * and the parameterless Remove drops the bottom. RecentFile is a flat record of string fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utility
{
    /// <summary>
    /// Root of a recent list file: the recent files of one Office program, newest first.
    /// </summary>
    public class RecentListConfig
    {
        public RecentListConfig()
        {
            this.RecentFiles = new RecentFiles();
        }

        /// <summary>
        /// Kept out of the XML; the same entries are written through RecentFileItems, so the list
        /// appears only once in the file.
        /// </summary>
        [XmlIgnore]
        public RecentFiles RecentFiles { get; set; }

        /// <summary>
        /// The entries as written to the file, in list order.
        /// </summary>
        [XmlArray("RecentFiles")]
        [XmlArrayItem("RecentFile")]
        public RecentFile[] RecentFileItems
        {
            // The getter hands out a copy, so changing the returned array leaves the list alone,
            // and a null list is written as an empty element. The setter replaces the whole list,
            // and a null array gives an empty list.
            get { return RecentFiles == null ? new RecentFile[0] : RecentFiles.ToArray(); }
            set { RecentFiles = new RecentFiles(value); }
        }
    }

    /// <summary>
    /// The recent files, newest first.
    /// </summary>
    public class RecentFiles : IEnumerable<RecentFile>
    {
        /// <summary>
        /// Index 0 is the newest entry and the last index is the oldest.
        /// </summary>
        private List<RecentFile> mlstRecentFiles;

        public RecentFiles()
        {
            mlstRecentFiles = new List<RecentFile>();
        }

        public RecentFiles(IEnumerable<RecentFile> pobjRecentFiles)
        {
            // Copies the given entries in their order, so the caller's sequence is not shared;
            // null gives an empty list.
            mlstRecentFiles = pobjRecentFiles == null ? new List<RecentFile>() : new List<RecentFile>(pobjRecentFiles);
        }

        public int Count
        {
            get { return mlstRecentFiles.Count; }
        }

        public RecentFile this[int pintIndex]
        {
            get { return mlstRecentFiles[pintIndex]; }
        }

        /// <summary>
        /// Adds a file at the top of the list.
        /// </summary>
        public void Add(RecentFile pobjRecentFile)
        {
            // Inserting at 0 keeps newest-first order: with [B, A], Add(C) gives [C, B, A].
            // Duplicates are not checked.
            mlstRecentFiles.Insert(0, pobjRecentFile);
        }

        /// <summary>
        /// Removes the last (oldest) file.
        /// </summary>
        public void Remove()
        {
            // Does nothing on an empty list; with [C, B, A] it leaves [C, B].
            if (mlstRecentFiles.Count > 0)
            {
                mlstRecentFiles.RemoveAt(mlstRecentFiles.Count - 1);
            }
        }

        /// <summary>
        /// Removes the file at an index.
        /// </summary>
        public void Remove(int pintIndex)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list; the
            // indexer above behaves the same.
            mlstRecentFiles.RemoveAt(pintIndex);
        }

        public RecentFile[] ToArray()
        {
            return mlstRecentFiles.ToArray();
        }

        public IEnumerator<RecentFile> GetEnumerator()
        {
            return mlstRecentFiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A server document opened or saved locally.
    /// </summary>
    public class RecentFile
    {
        public RecentFile()
        {
        }

        public RecentFile(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL, string pstrVersionNo,
                          string pstrLastFolderID, string pstrSiteName, string pstrLastFolderPath, string pstrLastModifiedBy,
                          string pstrLastModifiedOn, string pstrDescription, string pstrFileHeader, string pstrUpdatedAt)
        {
            ID = pstrID;
            FileName = pstrFileName;
            LocalFileURL = pstrLocalFileURL;
            ShortURL = pstrShortURL;
            VersionNo = pstrVersionNo;
            LastFolderID = pstrLastFolderID;
            SiteName = pstrSiteName;
            LastFolderPath = pstrLastFolderPath;
            LastModifiedBy = pstrLastModifiedBy;
            LastModifiedOn = pstrLastModifiedOn;
            Description = pstrDescription;
            FileHeader = pstrFileHeader;
            UpdatedAt = pstrUpdatedAt;
        }

        public string ID { get; set; }
        public string FileName { get; set; }
        public string LocalFileURL { get; set; }
        public string ShortURL { get; set; }
        public string VersionNo { get; set; }
        public string LastFolderID { get; set; }
        public string SiteName { get; set; }
        public string LastFolderPath { get; set; }
        public string LastModifiedBy { get; set; }
        public string LastModifiedOn { get; set; }
        public string Description { get; set; }
        public string FileHeader { get; set; }
        public string UpdatedAt { get; set; }
    }
}
