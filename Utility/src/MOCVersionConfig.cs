/*
 * Describes one version record (version number, date text, an updated item count, an update
 * message and two URLs), with MOCVersionConfig wrapping one such record as its root object.
 */
using System.Runtime.Serialization.Json;

namespace Utility
{
     public class MOCVersionConfig
     {
         /// <summary>
         /// Builds an empty MOCVersion up front, so the property is not null right after
         /// construction, though the public setter can still replace it.
         /// </summary>
         public MOCVersionConfig()
         {
             this.MOCVersion = new MOCVersion();
         }
         public MOCVersion MOCVersion { get; set; }
     }

     public class MOCVersion
     {
         /// <summary>
         /// A default instance has empty strings rather than nulls and a zero count.
         /// </summary>
         public MOCVersion()
         {
             VersionNumber = string.Empty;
             Date = string.Empty;
             UpdatedItemNo = 0;
             UpdateMessage = string.Empty;
             MOCDownloadURL = string.Empty;
             MOCVersionURL = string.Empty;
         }

         public MOCVersion(string pstrVersionNumber, string pstrDate, int pintUpdatedItemNo, string pstrUpdateMessage, string pstrMOCDownloadURL, string pstrMOCVersionURL)
         {
             VersionNumber = pstrVersionNumber;
             Date = pstrDate;
             UpdatedItemNo = pintUpdatedItemNo;
             UpdateMessage = pstrUpdateMessage;
             MOCDownloadURL = pstrMOCDownloadURL;
             MOCVersionURL = pstrMOCVersionURL;
         }

         public string VersionNumber { get; set; }
         public string Date { get; set; }
         public int UpdatedItemNo { get; set; }
         public string UpdateMessage { get; set; }
         public string MOCDownloadURL { get; set; }
         public string MOCVersionURL { get; set; }
     }
}
