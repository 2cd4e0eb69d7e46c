/*
 * Shared string, char and integer values for the add-ins and the Utility library: message and
 * dialog keys, path and breadcrumb separators, file-type names, server list field names, server
 * error texts, endpoint pieces, size units and timing values. Almost every member is a
 * compile-time const, so each using assembly copies its value at build time and needs a rebuild
 * when a value here changes. The two packet sizes at the end are the only mutable state: static
 * ints that stay 0 until ThisAddIn_Startup sets them from the settings file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;

namespace Utility
{
    public static class Constants
    {
        /// <summary>
        /// The three breadcrumb tokens are multi-character strings, so they must be split with the
        /// string overloads of Split; the char overload would cut at every single character. Each
        /// token also ends in '&gt;', the same char as PATH_SEPARATOR_FOLDER, and the tilde tokens
        /// contain FAVORITES_DELIMITER, so text holding these tokens must be split by them before
        /// any split on those single chars.
        /// </summary>
        public const string PATH_SEPARATOR_BREADCRUMB = "<_/_>";
        public const string PATH_SEPARATOR_BREADCRUMB_SPLITER = "<_~_>";
        /// <summary>
        /// This token does not contain PATH_SEPARATOR_BREADCRUMB_SPLITER as a substring, because
        /// its two tildes have no underscore between them, so splitting on either token leaves the
        /// other intact.
        /// </summary>
        public const string BREADCRUMB_SEPARATOR_NAVIGATE = "<_~~_>";
        public const string CHECKFORUPGRADE_AUTO = "CHECKFORUPGRADE_AUTO";

        public const string CHECKFORUPGRADE_MANUAL = "CHECKFORUPGRADE_MANUAL";


        /// <summary>
        /// Path Separator used in Url
        /// </summary>
        public const char PATH_SEPARATOR = '/';

        /// <summary>
        /// The doubled backslash is the C# escape, so the char value is one backslash.
        /// </summary>
        public const char PATH_SEPARATOR_NAVIGATE = '\\';

        /// <summary>
        /// Path Separator used in Breadcrumbs.
        /// </summary>
        public const char PATH_SEPARATOR_FOLDER = '>';

        public const string ERROR_MESSAGE = "ERROR";

        /// <summary>
        /// INFO
        /// </summary>
        public const string INFO_MESSAGE = "INFO";

        public const string EMAIL_MESSAGE = "EMAIL";

        public const string MERGE_MESSAGE = "MERGE";

        public const string UPGRADE_MESSAGE = "UPGRADE";

        public const string ERROR_OVERWRITE_LOCAL = "ERROR_OVERWRITE_LOCAL";

        public const string ERROR_MERGE = "ERROR_MERGE";

        public const string BREADCRUMB_CLICK = "BREADCRUMB";

        public const string FOLDERUP_CLICK = "FOLDERUP";

        public const string WINDOW_RESIZED = "WINDOWRESIZED";

        public const string GREENCHECKMARK = "GreenCheckMark";

        /// <summary>
        /// ERROR differs from ERROR_MESSAGE only in letter case, so an ordinal comparison tells
        /// them apart and a case-insensitive one does not.
        /// </summary>
        public const string ERROR = "Error";

        public const string QUESTION = "Question";

        public const string EXCLAMATION = "Exclamation";

        public const string TRYAGAINCANCEL = "TryAgainCancel";

        public const string OKCANCEL = "OkCancel";

        public const string TRYAGAIN = "TryAgain";

        public const string YESNO = "YesNo";

        public const string SAVE = "Save";

        public const string DONTSAVE = "DontSave";

        public const string MISSINGSITEURL = "MissingSiteURL";

        public const string TESTCONNECTION = "TestConnection";

        public const string DUPLICATESITE = "DuplicateSite";
      
        public const string INVALIDSITE = "InvalidSiteURL";

        public const string CMB_STATUS = "Load";

        /// <summary>
        /// The leading spaces are part of the value, so any comparison with it must include them.
        /// </summary>
        public const string CLICK_HERE_TO_ADD_SITE = "         Click here to add a site";

        public const string ADD_SITE = "Add Site";
                
        public const string SITE = "SITE";
        
        public const string FOLDER = "FOLDER";

        public const string DOCLIB = "DOCLIB";

        public const string FOLDER_UP = "FOLDER UP";
        
        /// <summary>
        /// FOLDERUP holds the same text as FOLDERUP_CLICK, so a string comparison cannot tell the
        /// two apart, while FOLDER_UP differs from both by its inner space.
        /// </summary>
        public const string FOLDERUP = "FOLDERUP";

        public const string ADD = "ADD";
        
        public const string EDIT = "EDIT";
        
        public const string DELETE = "DELETE";
            
        public const string ALL_UPDATES = "All Updates";

        public const string REFRESH_UPDATES = "REFRESH Updates";

        public const string ADDACCOUNT = "ADDACCOUNT";

        /// <summary>
        /// The value ends with a space, unlike ADDACCOUNT, so a match against it must include that
        /// space.
        /// </summary>
        public const string EDITACCOUNT = "EDITACCOUNT ";

        public const string LOGINFAILED = "Login Failed";

        public const string OFFLINEMODE = "FenroDor for Office is in offline mode.";

        public const string CHECKOUT = "CheckOut";

        public const string DISCARDCHECKOUT = "DiscardCheckOut";

        public const string CHECKIN = "CheckIn";

        public const string APPROVED = "Approved";

        public const string REJECTED = "Rejected";

        public const string PENDING = "Pending";

        public const string MAJOR_CHECKIN = "Major";

        public const string MINOR_CHECKIN = "Minor";

        public const string DOCUMENT_PUBLISHING = "DocumentPublishing";

        public const string PROXYSETTING = "ProxySetting";

        public const string WINDOWSETTING = "WindowsSetting";

        public const string DIRECTSETTING = "DirectSetting";

        public const string MANUALSETTING = "ManualSetting";
        
        /// <summary>
        /// This text contains "The directory name may have changed" with a capital T, while
        /// DIRECTORY_NAME_NOT_FOUND starts in lower case. An ordinal search for the second inside
        /// the first therefore finds nothing, and only a case-insensitive search finds it.
        /// </summary>
        public const string DIRECTORY_NOT_FOUND = "cannot be found at the specified directory level.The directory name may have changed";

        public const string DIRECTORY_NAME_NOT_FOUND = "the directory name may have changed";

        public const string FILE_GROUP_DESCRIPTOR = "FileGroupDescriptor";

        public const string FILE_CONTENTS = "FileContents";

        public const string PREFERRED_DROPEFFECT = "Preferred DropEffect";

        public const string URL = "URL";

        public const string CREATE_NEW = "CREATE NEW";

        public const string REPLACE = "REPLACE";

        public const string OK = "OK";

        public const string OKALL = "OKALL";

        public const string CANCEL = "CANCEL";

        /// <summary>
        /// Verbatim string: its line breaks and the leading spaces of each continuation line are
        /// part of the value. {0} appears twice, as SourceURL and as the link target, and {1} is
        /// the link text, so string.Format with two arguments fills it. The
        /// &lt;&lt;&lt;&lt;&lt;&lt;&lt;n markers contain no braces and pass through Format
        /// unchanged.
        /// </summary>
        public const string html = @"Version:0.9 StartHTML:<<<<<<<1
                                    EndHTML:<<<<<<<2
                                    StartFragment:<<<<<<<3
                                    EndFragment:<<<<<<<4
                                    SourceURL: {0}
                                    <html>
                                    <body>
                                    <!--StartFragment-->
                                    <a href='{0}'>{1}</a>
                                    <!--EndFragment-->
                                    </body>
                                    </html>";

        public const string UPDATETAB = "UPDATETAB";

        public const string SEARCHTAB = "SEARCHTAB";

        public const string VERSIONHISTORY = "VERSIONHISTORY";

        public const string VERSIONHISTORYMESSAGE = "Version history not available for Selected item at version history window";

        public const string DOC = "DOC";

        public const string DOCX = "DOCX";

        public const string XLS = "XLS";

        public const string XLSX = "XLSX";

        public const string TXT = "TXT";

        public const string GIF = "GIF";

        public const string JPG = "JPG";

        public const string PNG = "PNG";

        public const string PDF = "PDF";

        public const string PPT = "PPT";

        public const string PPTX = "PPTX";

        public const string PPS = "PPS";

        public const string JPEG = "JPEG";

        public const string BMP = "BMP";

        public const string ZIP = "ZIP";

        public const string XML = "XML";

        public const string MSG = "MSG";

        public const string DOCUMENT = "DOCUMENT";

        /// <summary>
        /// "%20" is the percent-encoded space used in URLs. HTML_WHITESPACE holds the same value,
        /// and BLANK_WHITESPACE is the unencoded space.
        /// </summary>
        public const string WHITESPACE = "%20";

        public const string SUBSITE = "SUBSITE";

        public const string MODIFIED_BY = "Modified By";

        public const string MODIFIED = "Modified";

        public const string FILESIZE = "File Size";

        public const string LOCALPATH = "LocalPath";

        public const string SERVERPATH = "ServerPath";

        public const string YES = "YES";
        
        public const string ADD_FAVORITE = "Add Favorite";
        
        public const string EDIT_FAVORITE = "Edit Favorite";
        
        public const string DELETE_FAVORITE = "Delete Favorite";

        public const string ORGANIZE_FAVORITE = "Organize Favorite";

        public const string ORGANIZE = "ORGANIZE";

        public const string ADD_TO_FAVORITES = "Add To Favorites";

        public const string UNFOLLOW = "UNFOLLOW";

        public const string UNFOLLOW_UPDATES = "Stop Following...";

        public const string FOLLOW = "FOLLOW";

        public const string FOLLOW_UPDATES = "Follow Updates...";

        /// <summary>
        /// The check-in and approval values are strings, not ints, so they compare as text. "0"
        /// means minor for check-in but approved for approval, so values from the two sets must not
        /// be mixed.
        /// </summary>
        public const string MINOR_CHECKIN_VALUE = "0";

        public const string MAJOR_CHECKIN_VALUE = "1";

        public const string HTML_WHITESPACE = "%20";

        public const string BLANK_WHITESPACE = " ";

        public const string APPROVED_VALUE = "0";
   
        public const string REJECTED_VALUE = "1";

        public const string PENDING_VALUE = "2";

        public const string DOC_LIB_VALUE = "101";

        public const string PIC_LIB_VALUE = "109";

        /// <summary>
        /// Field names carry the ows_ prefix. MODERATION_STATUS has two underscores because its
        /// field name itself starts with one, and FILE_SIZE keeps its inner space.
        /// </summary>
        public const string CONTENT_TYPE = "ows_ContentType";

        public const string ENCODED_ABS_URL = "ows_EncodedAbsUrl";

        public const string LINKFILENAME = "ows_LinkFilename";
        
        public const string ID = "ows_ID";

        public const string MODERATION_STATUS = "ows__ModerationStatus";

        public const string FILE_SIZE = "ows_File Size";

        /// <summary>
        /// These three delimiters are single chars, so a name or URL containing '~', '#' or '+' is
        /// cut at that char when split by them.
        /// </summary>
        public const char FAVORITES_DELIMITER = '~';

        public const char TOKEN_DELIMITER = '#';

        public const char FAVORITE_NAME_URL_DELIMITER = '+';

        public const string APOSTROPHE = "'";

        /// <summary>
        /// Two single quotes, the doubled form of APOSTROPHE; replacing each APOSTROPHE with it
        /// turns "it's" into "it''s".
        /// </summary>
        public const string DOUBLE_APOSTROPHE = "''";

        public const string INTERNAL_URL = "InternalURL";

        public const string CONTENT_TYPE_ID = "0x0101";

        /// <summary>
        /// TIME_OUT, LIST_TIME_OUT, COPY_TIME_OUT and DELAY carry no unit in their type, so the
        /// code that receives them sets the unit. Unlike the CoAuthorCheckTimeSpan values below,
        /// they are not documented as seconds.
        /// </summary>
        public const int TIME_OUT = 20000;

        public const int LIST_TIME_OUT = 10000;

        public const int COPY_TIME_OUT = 25000;

        /// <summary>
        /// Both values include the "://" scheme separator, so a URL built from either needs no
        /// further separator before the host.
        /// </summary>
        public const string HTTP = "http://";

        public const string HTTPS = "https://";

        public const string STYLE_LIBRARY = "Style Library";

        /// <summary>
        /// These hold whole or leading parts of server and network error texts. NOT_FOUND and
        /// PAGE_NOT_FOUND hold identical text, so either one matches the same message.
        /// </summary>
        public const string CLIENT_FOUND_RESPONSE_CONTENT_TYPE = "Client found response content type";

        public const string SHAREPOINT_SOAPSERVER_EXCEPTION = "Microsoft.SharePoint.SoapServer.SoapServerException";

        public const string UNAUTHORIZED = "The request failed with HTTP status 401: Unauthorized";

        public const string NOT_FOUND = "The request failed with HTTP status 404: Not Found";

        public const string REQUEST_FAILED = "The request failed with the error message";

        public const string REMOTENAMECOULDNOTRESOLVED = "The remote name could not be resolved";

        public const string PAGE_NOT_FOUND = "The request failed with HTTP status 404: Not Found";

        /// <summary>
        /// PATH_DELIMITER has the same value as PATH_SEPARATOR, '/'.
        /// </summary>
        public const char PATH_DELIMITER = '/';

        public const string DOCUMENT_LIBRARY = "STS_ListItem_DocumentLibrary";

        public const string FOLDER_EXISTS= "0x8107090d";

        public const string SYSTEM_ACCOUNT = "System Account";

        public const string WRONG_URL = "Wrong URL";

        public const string NEW_FILE = "NEW FILE";

        public const string UPDATE = "UPDATE";

        public const string CHECK_IN = "CHECK IN";

        public const string APPROVE = "APPROVE";

        public const string VIEW_VERSIONS = "VIEW VERSIONS";

        public const string DELETE_VERSIONS = "DELETE VERSIONS";

        public const string SHAREPOINT2010 = "SP 2010";

        public const string SHAREPOINT2007 = "SP 2007";

        public const string NOSEARCHRESULT = "No results. Please ensure SharePoint Indexing is turned on and has been run recently.";

        /// <summary>
        /// APIFILES begins and ends with '/', and each co-author path begins with '/'. Joining
        /// APIFILES, a file id and a co-author path therefore puts one slash at each join: id 42
        /// gives /api/files/42/coauthor_start.json.
        /// </summary>
        public const string APIFILES = "/api/files/";

        public const string COAUTHORSTARTJSON = "/coauthor_start.json";

        /// <summary>
        /// The value ends with "?last_poll_time=", so the poll time must be appended after it and
        /// it must come last in the URL.
        /// </summary>
        public const string COAUTHORSTATUSJSON = "/check_coauthor_status.json?last_poll_time=";

        public const string COAUTHORLIST = "/file_editors.json";

        public const string COAUTHORENDJSON = "/coauthor_end.json";

        public const string EDIT_STARTED = "EDIT_STARTED";

        public const string EDIT_PUBLISH = "EDIT_PUBLISHED";

        public const int DELAY = 10000;

        public const string COAUTHORRIBBONCLICK = "COAUTHOR";

        public const string SOCIALRIBBONCLICK = "SOCIAL";

        /// <summary>
        /// int.MaxValue is 2147483647, the largest value an int can hold, so adding anything to it
        /// in int arithmetic overflows.
        /// </summary>
        public const int READ_WRITE_TIMEOUT = int.MaxValue;

        /// <summary>
        /// file size in 1 KB = 1024 bytes
        /// </summary>
        public const int KILOBYTES = 1024;

        /// <summary>
        /// file size in 1 MB = 1048576 bytes
        /// </summary>
        public const int MEGABYTES = 1048576;

        /// <summary>
        /// file size in 1 GB = 1073741824 bytes
        /// </summary>
        public const int GIGABYTES = 1073741824;

        /// <summary>
        /// Time span in seconds to ping the server for CoAuthoring. 
        /// </summary>
        public const int CoAuthorCheckTimeSpan_5_SEC = 5;

        /// <summary>
        /// Time span in seconds to ping the server for CoAuthoring. 
        /// </summary>
        public const int CoAuthorCheckTimeSpan_30_SEC = 30;

        /// <summary>
        /// Time span in seconds to ping the server for CoAuthoring. 
        /// </summary>
        public const int CoAuthorCheckTimeSpan_60_SEC = 60;
        /// <summary>
        /// Time span in seconds to ping the server for CoAuthoring. 
        /// </summary>
        public const int CoAuthorCheckTimeSpan_300_SEC = 300;
        /// <summary>
        /// Time span in seconds to ping the server for CoAuthoring. 
        /// </summary>
        public const int CoAuthorCheckTimeSpan_600_SEC = 600;

        public const string SAVEONLINE = "Save Online";

        public const string WAITINGFORSERVERRESPONSE = "Waiting for server response...";

        public const string UNAUTHORIZED_FILE_SAVE = "You are not authorized to save the file";

        /// <summary>
        /// Starts at 0. ThisAddIn_Startup assigns the configured buffer size, or 10240 when that
        /// setting is 0, so code that reads it before startup gets 0.
        /// </summary>
        public static int DOWNLOAD_PACKET_SIZE;

        /// <summary>
        /// ThisAddIn_Startup copies DOWNLOAD_PACKET_SIZE into it, so both hold the same value after
        /// startup unless other code changes one of them.
        /// </summary>
        public static int UPLOAD_PACKET_SIZE;
    }
}
