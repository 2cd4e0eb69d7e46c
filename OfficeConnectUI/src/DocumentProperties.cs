/*
 * Holds the details of one document as a plain data object: identifiers, file name, local and
 * short addresses, version, last folder, owning Site, modification info and description. Every
 * value except the Site is kept as a string, with no parsing or checking. Dates and version
 * numbers therefore stay in whatever text form callers pass in.
 */
using Utility;
using WelleRen;

namespace OfficeConnectUI
{
    public class DocumentProperties
    {
        /// <summary>
        /// Leaves every property null so callers can set them one at a time.
        /// </summary>
        public DocumentProperties()
        {
        }

        /// <summary>
        /// Copies each argument to its property unchanged. The parameter order differs from the
        /// property order, so positional callers must follow this list.
        /// </summary>
        public DocumentProperties(string pstrID, string pstrFileName, string pstrLocalFileURL, string pstrShortURL, string pstrVersionNo, string pstrLastFolderID, Site pobjSite, string pstrLastFolderPath, string pstrLastModifiedBy, string pstrLastModifiedOn, string pstrDescription, string pstrUpdatedAt)
        {

            ID = pstrID;
            FileName = pstrFileName;
            LocalFileURL = pstrLocalFileURL;
            ShortURL = pstrShortURL;
            VersionNo = pstrVersionNo;
            LastFolderID = pstrLastFolderID;
            objSite = pobjSite;
            LastFolderPath = pstrLastFolderPath;
            LastModifiedBy = pstrLastModifiedBy;
            LastModifiedOn = pstrLastModifiedOn;
            Description = pstrDescription;
            UpdatedAt = pstrUpdatedAt;


        }


        public string ID { get; set; }

        public string LastFolderPath { get; set; }

        public string LocalFileURL { get; set; }

        public string VersionNo { get; set; }

        public string ShortURL { get; set; }

        public string FileName { get; set; }

        public string LastFolderID { get; set; }

        public Site objSite { get; set; }

        public string LastModifiedBy { get; set; }

        public string LastModifiedOn { get; set; }

        public string UpdatedAt { get; set; }

        public string Description { get; set; }
    }
}
