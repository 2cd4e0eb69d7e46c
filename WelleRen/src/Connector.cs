/*
 * Talks to a document server over HTTP and turns its JSON replies into ADO.NET tables for a
 * file-browsing list. Each public method builds a request URL from the server URL, sends it with
 * the session cookie through MangoRequestWrapper, and parses the reply: Json.NET converts the JSON
 * to XML and DataSet.ReadXml infers tables from it. Folder browsing runs GetList, then
 * GetFinalList, GetDataFromJSON and GetFinalDataTable, which add a ".." row, icons, sizes and
 * dates. The per-site JSON cache, the visited-folder stack and the timing values are static, so
 * every instance shares them. Most failures are logged and come back as null or empty results
 * rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Utility;
using WelleRen.Properties;

namespace WelleRen
{
    /// <summary>
    /// Instance fields hold the server URL, the timer flag handed to every MangoRequestWrapper, the
    /// current folder path and the parent ID for the ".." row. The static fields are shared by
    /// every Connector, so navigation in one instance changes what another one sees.
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// Constant to represent GET method
        /// </summary>
        private const string GET_METHOD = "GET";

        /// <summary>
        /// Constant to represent POST method
        /// </summary>
        private const string POST_METHOD = "POST";

        /// <summary>
        /// Constant to represent DELETE method
        /// </summary>
        private const string DELETE = "DELETE";

        /// <summary>
        /// Constant to represent empty folder JSON
        /// </summary>
        private const string EMPTY_FOLDER_JSON = "{\"MS_RESPONSE\":{\"TRANSACTION_ID\":NULL,\"FOLDERS\":[]}}";

        /// <summary>
        /// Constant to represent empty files JSON
        /// </summary>
        private const string EMPTY_FILES_JSON = "{\"MS_RESPONSE\":{\"FILES\":[],\"TRANSACTION_ID\":NULL,\"TOTAL_COUNT\":0}}";

        /// <summary>
        /// To hold last folder ID (which was clicked) from connector class
        /// </summary>
        private static string mstrLastFolderID = string.Empty;

        /// <summary>
        /// To hold array of previous folder IDS
        /// </summary>
        private static ArrayList marrLastFolderID = new ArrayList();

        #region WinINet - WinInet.Dll - Checks the connectivity to Server/API - To find out whether the client has connected to HTTP Server or not.

        [DllImport("wininet.dll")]
        private static extern bool InternetCheckConnection(string url, int flag, int ReservedValue);
        /// <summary>
        /// Start time for the timing log lines in GetList. It is static, so list requests from
        /// different instances overwrite each other's start value.
        /// </summary>
        public static DateTime mdtStart = new DateTime();
        /// <summary>
        /// GetList reads this flag once, logs the gap since mdtStart and clears it, so each time
        /// the flag is set produces exactly one log entry.
        /// </summary>
        public static bool mblnIsOpenClicked = false;
        /// <summary>
        /// Base URL put in front of every API path. Most methods build their request URL only when
        /// this is non-empty, so an empty value leaves those URLs empty.
        /// </summary>
        private string mstrServerURL;
        /// <summary>
        /// Holds the table most recently returned by GetList and is overwritten on every call.
        /// </summary>
        private DataTable mdtFinalList;
        /// <summary>
        /// Passed unchanged into every MangoRequestWrapper this class creates. The two constructors
        /// are the only places that set it.
        /// </summary>
        private bool mblnIsTimerRequest;
        /// <summary>
        /// Per-site cache of raw reply JSON, keyed first by site name and then by relative folder
        /// path, with "" for the root. GetList reads and writes it only when the site key already
        /// exists.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> mSiteDictionary = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// Shared by every instance. GetList hands it a list request each time it answers from the
        /// cache instead of the network.
        /// </summary>
        public static BackgroundManager mobjBackgroundManager = new BackgroundManager();

        #endregion

        /// <summary>
        /// Controls the download error dialogs. When this is false, a WebException during
        /// DownloadFile is returned as its message with no dialog shown.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;

        #region Constructor
        /// <summary>
        /// Constructor to intialize the server URL
        /// </summary>
        public Connector(string pstrServerURL)
        {
            mstrServerURL = pstrServerURL;
            mblnIsTimerRequest = false;
        }

        /// <summary>
        /// Constructor to intialize the server URL
        /// </summary>
        public Connector(string pstrServerURL, bool pblnIsTimerRequest)
        {
            mstrServerURL = pstrServerURL;
            mblnIsTimerRequest = pblnIsTimerRequest;
        }

        #endregion

        /// <summary>
        /// Unix-seconds string written by CoAuthorList. StartCoAuthor uses it as the poll timestamp
        /// when its own request fails, so CoAuthorList has to run first on the same instance for
        /// that fallback to hold a value.
        /// </summary>
        public string StartTimeStamp
        {
            get;
            set;
        }

        /// <summary>
        /// DownloadLatestVersion reads this site's Name to choose the local folder. It must be set
        /// before that call, or the lookup throws, the download is skipped and -1 is returned.
        /// </summary>
        private Site mobjSite;

        public Site objSite
        {
            get { return mobjSite; }
            set { mobjSite = value; }
        }

        /// <summary>
        /// Parent folder ID. DownloadLatestVersion passes it together with the site name to
        /// Helper.GetDirectoryPath to find the directory for the merge file.
        /// </summary>
        private string mstrParentFolderID;

        public string strParentFolderID
        {
            get { return mstrParentFolderID; }
            set { mstrParentFolderID = value; }
        }

        /// <summary>
        /// To hold currently clicked folder ID
        /// </summary>
        private string mstrCurrentID = string.Empty;

        /// <summary>
        /// To hold relative folder path
        /// </summary>
        private string mstrRelativeFolderPath = string.Empty;

        /// <summary>
        /// To hold last folder ID (which was clicked) from array
        /// </summary>
        private string mstrLastFolderIDFromArray = string.Empty;

        /// <summary>
        /// Keeps the most recent text passed to GetSearchedFiles, per instance.
        /// </summary>
        private string mstrSearchText = string.Empty;

        /// <summary>
        /// End time for GetList's timing logs. It is an instance field, paired with the static
        /// mdtStart.
        /// </summary>
        public DateTime mdtEnd = new DateTime();

        /// <summary>
        /// Only Authenticate copies this onto its request wrapper. The other calls do not pass it
        /// on.
        /// </summary>
        public string FormName = string.Empty;

        #region Authentication

        /// <summary>
        /// Authenticate the web server
        /// </summary>
        /// <param name="pstrRequestURL">Request URL used to authenticate</param>
        /// <param name="pstrUserName">User Name to login</param>
        /// <param name="pstrPassword">Password </param>		
        /// <param name="pstrCookie">out param: Cookie value used for maintaining session</param>
        public string Authenticate(string pstrRequestURL, string pstrUserName, string pstrPassword, out string pstrCookie)
        {
            // Assigned before the try so that the finally block can trim it even when the request
            // throws before the wrapper fills it.
            pstrCookie = string.Empty;
            string lstrResponse = string.Empty;
            try
            {
                // The body nests the credentials under ms_request.user. Only the password goes
                // through AESCrypto.Encrypt, the user name is inserted as given, and the api_key
                // value is fixed.
                string lstrRequest = "{\"ms_request\":{\"user\":{\"password\":\"" + AESCrypto.Encrypt(pstrPassword) + "\",\"username\":\"" + pstrUserName + "\",\"api_key\":\"Office\"}}}";
                MangoRequestWrapper lobjRequestWrapper = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, pstrRequestURL);
                lobjRequestWrapper.mstrFormName = this.FormName;
                // Get the response from server
                lstrResponse = lobjRequestWrapper.GetResponse(POST_METHOD, lstrRequest, ref pstrCookie);
            }
            catch (Exception)
            {
                // Any exception returns an empty response. The finally block still runs before the
                // return, so a cookie obtained before the failure is still passed on.
                return string.Empty;
            }
            finally
            {
                // Only a non-empty session cookie triggers the follow-up call to
                // Helper.GetServerResponseForAuthenticate, which receives the trimmed cookie and
                // the trimmed server URL.
                if (pstrCookie.Trim() != string.Empty)
                {
                    Helper.GetServerResponseForAuthenticate(pstrCookie.Trim(), mstrServerURL.Trim());
                }
            }
            // Returns the raw login JSON. The session cookie travels back separately through
            // pstrCookie.
            return lstrResponse;
        }

        /// <summary>
        /// Get the login details from the user JSON
        /// </summary>
        /// <param name="pstrUserJSON">JSON returned by the login request</param>
        public DataTable GetLoginDetails(string pstrUserJSON)
        {
            DataTable lobjTable = new DataTable();
            try
            {
                // Returns the second table that DataSet inference builds from the login JSON. The
                // result is null when GetXMLFromJSON treats the JSON as empty or cannot parse it.
                // Any exception, such as a reply that infers only one table, is logged and also
                // gives null.
                lobjTable = GetDataFromJSON(pstrUserJSON);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetLoginDetails " + Ex.Message, LoggingLevel.Level3);
                lobjTable = null;
            }
            return lobjTable;
        }

        #endregion

        #region Co-Author Methods

        /// <summary>
        /// To start co-authoring of a file
        /// </summary>
        public DataSet StartCoAuthor(string pstrServerURL, string pstrFileID, string pstrCookie, out string pstrUpdatedTimeStamp)
        {
            DataSet lobjDataSet = new DataSet();
            try
            {
                string result = string.Empty;
                string lstrRequestURL = string.Empty;
                // The out timestamp starts empty. It is replaced only when the reply has an
                // ms_response table with a next_poll_time column.
                pstrUpdatedTimeStamp = string.Empty;
                if (pstrServerURL != string.Empty)
                {
                    // The path is built from the pstrServerURL argument, while the wrapper below
                    // receives the instance's mstrServerURL. An empty argument leaves the request
                    // URL empty.
                    lstrRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/coauthor_start.json";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                result = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor $$$JSON RequestURL : " + result, LoggingLevel.Level4);
                // A null reply keeps the empty DataSet created above, so the caller gets an empty
                // set rather than null.
                if (result != null)
                {
                    lobjDataSet = this.GetDataSetFromJSON(result);
                }
                if (lobjDataSet != null)
                {
                    if (lobjDataSet.Tables.Contains("ms_response"))
                    {
                        DataTable lobjDt = lobjDataSet.Tables["ms_response"];
                        if (lobjDt.Columns.Contains("next_poll_time"))
                        {
                            // Only the first ms_response row is read. For a reply such as
                            // {"ms_response":{"next_poll_time":"N", ...}} that row holds N, which
                            // becomes the out value.
                            pstrUpdatedTimeStamp = lobjDt.Rows[0]["next_poll_time"].ToString();
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  StartCoAuthor " + Ex.Message, LoggingLevel.Level3);
                lobjDataSet = null;
                // On failure the poll timestamp falls back to StartTimeStamp, the Unix seconds
                // that the last CoAuthorList call on this instance recorded.
                pstrUpdatedTimeStamp = this.StartTimeStamp;
            }
            return lobjDataSet;
        }

        /// <summary>
        /// Co-Authoring Check Status
        /// </summary>
        public DataSet CoAuthorCheckStatus(string pstrServerURL, string pstrFileID, string pstrTimestamp, string pstrCookie, out string pstrUpdatedTimeStamp)
        {
            DataSet lobjDataSet = new DataSet();
            try
            {
                string result = string.Empty;
                string lstrRequestURL = string.Empty;
                if (pstrServerURL != string.Empty)
                {
                    // The timestamp goes into the query string as last_poll_time. Each reply's
                    // next_poll_time comes back through pstrUpdatedTimeStamp and is the value to
                    // pass here on the next call, which keeps the poll chain moving.
                    lstrRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/check_coauthor_status.json?last_poll_time=" + pstrTimestamp;
                }
                // The out value defaults to the incoming timestamp, so a null reply leaves the
                // poll position unchanged.
                pstrUpdatedTimeStamp = pstrTimestamp;
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                result = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus $$$JSON Reponse : " + result, LoggingLevel.Level4);
                if (result != null)
                {
                    lobjDataSet = this.GetDataSetFromJSON(result);
                    if (lobjDataSet != null && lobjDataSet.Tables["ms_response"] != null)
                    {
                        // Takes next_poll_time from the first ms_response row as the next poll
                        // position.
                        pstrUpdatedTimeStamp = lobjDataSet.Tables["ms_response"].Rows[0]["next_poll_time"].ToString();
                    }
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus " + Ex.Message, LoggingLevel.Level3);
                lobjDataSet = null;
                // Unlike StartCoAuthor, a failure here clears the timestamp instead of falling
                // back to StartTimeStamp.
                pstrUpdatedTimeStamp = string.Empty;
            }
            return lobjDataSet;
        }

        /// <summary>
        /// To Co-Author File List
        /// </summary>
        public DataSet CoAuthorList(string pstrServerURL, string pstrFileID, string pstrCookie)
        {
            DataSet lobjDataSet = new DataSet();
            // Seconds since the Unix epoch, measured from DateTime.UtcNow so the value does not
            // depend on the local time zone, and truncated to an int.
            TimeSpan lts = DateTime.UtcNow - new DateTime(1970, 1, 1);
            int SinceEpoch = (int)lts.TotalSeconds;
            try
            {
                string result = string.Empty;
                string lstrRequestURL = string.Empty;
                if (pstrServerURL != string.Empty)
                {
                    lstrRequestURL = pstrServerURL + "/api/files/" + pstrFileID + "/file_editors.json";
                    // StartTimeStamp is refreshed only when a server URL was passed. It is
                    // recorded before the request, so it marks when the editor list was asked for,
                    // not when the reply arrived.
                    this.StartTimeStamp = Convert.ToString(SinceEpoch);
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                result = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs -  CoAuthorList $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.cs -  CoAuthorList $$$JSON RequestURL : " + result, LoggingLevel.Level4);
                if (result != null)
                {
                    // A null reply keeps the empty DataSet. A parse failure goes to the catch,
                    // which returns null.
                    lobjDataSet = this.GetDataSetFromJSON(result);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  CoAuthorCheckStatus " + Ex.Message, LoggingLevel.Level3);
                lobjDataSet = null;
            }
            return lobjDataSet;
        }

        /// <summary>
        /// To End CoAuthor
        /// </summary>
        public DataTable EndCoAuthor(string pstrFileID, string pstrCookie)
        {
            // Returns an empty DataTable on success and null on failure. The server's reply is
            // neither parsed nor returned.
            DataTable lobjDataTable = new DataTable();
            try
            {
                string result = string.Empty;
                string lstrRequestURL = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/coauthor_end.json";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs -  EndCoAuthor $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.cs -  EndCoAuthor $$$JSON RequestURL : " + result, LoggingLevel.Level4);
                // Ends the co-author session with a DELETE on coauthor_end.json. Only an exception
                // tells failure apart from success.
                result = _serviceProxy.GetResponse(DELETE, string.Empty, ref pstrCookie);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  EndCoAuthor " + Ex.Message, LoggingLevel.Level3);
                lobjDataTable = null;
            }
            return lobjDataTable;
        }

        /// <summary>
        /// To Add CoAuthors
        /// </summary>
        public string AddCoAuthors(string pstrFileID, CoAuthor[] paobjCoAuthors, string pstrCookie)
        {
            string result = string.Empty;
            try
            {
                string lstrRequestURL = string.Empty;
                // Empty before the first entry and "," after it, so entries are separated without
                // a trailing comma.
                string lstrComma = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/file_editors.json";
                }
                StringBuilder lsbRequestData = new StringBuilder();
                lsbRequestData.Append("{\"ms_request\":{\"coauthors\":[");
                // Builds the JSON array by hand. One co-author with UserID 7 and one with UserID 0
                // give [{"user_id":7,"role":"R1"},{"role":"R2","email_id":"E"}]. An empty array
                // gives "coauthors":[]. A null array throws, and the catch turns that into an
                // empty result.
                foreach (CoAuthor lobjCoAuthor in paobjCoAuthors)
                {
                    // A UserID of 0 means the person is identified by EmailID, so that entry sends
                    // email_id in place of user_id.
                    if (lobjCoAuthor.UserID != 0)
                        lsbRequestData.Append(lstrComma + "{\"user_id\":" + lobjCoAuthor.UserID.ToString() + ",\"role\":\"" + lobjCoAuthor.Role + "\"}");
                    else
                        lsbRequestData.Append(lstrComma + "{\"role\":\"" + lobjCoAuthor.Role + "\",\"email_id\":\"" + lobjCoAuthor.EmailID + "\"}");
                    lstrComma = ",";
                }
                lsbRequestData.Append("]}}");
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestData : " + lsbRequestData.ToString(), LoggingLevel.Level4);
                // POSTs to the same file_editors.json path that CoAuthorList reads with GET.
                // Returns the raw reply text, or an empty string if anything throws.
                result = _serviceProxy.GetResponse(POST_METHOD, lsbRequestData.ToString(), ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON Response : " + result, LoggingLevel.Level4);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors " + Ex.Message, LoggingLevel.Level3);
            }
            return result;
        }

        /// <summary>
        /// To Remove CoAuthor
        /// </summary>
        public string RemoveCoAuthor(string pstrFileID, string pstrUserID, string pstrCookie)
        {
            string result = string.Empty;
            try
            {
                string lstrRequestURL = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    // The user ID becomes the last path segment, as in file_editors/42.json. The
                    // DELETE reply text is returned unparsed, or empty on failure.
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/file_editors/" + pstrUserID + ".json";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                result = _serviceProxy.GetResponse(DELETE, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor $$$JSON Response : " + result, LoggingLevel.Level4);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - RemoveCoAuthor " + Ex.Message, LoggingLevel.Level3);
            }
            return result;
        }

        #endregion

        public DataSet SearchUsers(string pstrSearchKey, string pstrCookie)
        {
            string lstrResponse = string.Empty;
            try
            {
                string lstrRequestURL = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    // The search key is appended as the q parameter of the autocomplete path,
                    // which sits outside /api.
                    lstrRequestURL = mstrServerURL + "/autocomplete?q=" + pstrSearchKey;
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - SearchUser $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResponse = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - SearchUser $$$JSON Response : " + lstrResponse, LoggingLevel.Level4);
                // Wraps the reply as {"ms_response":{"users": ... }}. This gives Json.NET the
                // single root property it needs to build an XML document, and DataSet inference
                // then yields a users table under ms_response. The reply has to be a JSON value
                // that can stand as a property value.
                lstrResponse = "{\"ms_response\":{\"users\":" + lstrResponse + "}}";
                if (lstrResponse != string.Empty)
                {
                    return GetDataSetFromJSON(lstrResponse);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - SearchUser " + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        #region Download a File

        /// <summary>
        /// Download the file from server to local directory
        /// </summary>
        /// <param name="pstrFileURL">File URL to be downloaded</param>
        /// <param name="pstrLocalPath">Local path where file needs to be downloaded</param>
        /// <param name="pstrCookie">Cookie value used for maintaining session</param>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, out int pintVersionNo, ref BackgroundWorker pobjBackgroundWorker)
        {
            Stream lobjStream = null;
            FileStream lobjFileStream = null;
            MangoRequestWrapper _serviceProxy;
            string lstrResult = string.Empty;
            string lstrResponse = string.Empty;
            int intStatus;
            int intBytesRead;
            // The response is read in chunks of Constants.DOWNLOAD_PACKET_SIZE bytes.
            byte[] lbtBuffer = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            // Defaults to -1, so the version number is defined even when the request fails before
            // the wrapper sets it.
            pintVersionNo = -1;
            int intTotalBytes = 0;
            long lngDownloadSize = 0;
            // Progress payload sent with every ReportProgress call: element 0 is the expected
            // total size and element 1 is the running byte count.
            long[] lngBytes = new long[2];
            try
            {
                // Every download URL gets the coauthor query flag. GetResponseStream also returns,
                // through its out values, a status count, the version number and the content size.
                _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, pstrFileURL + "?coauthor=office");
                lobjStream = _serviceProxy.GetResponseStream(GET_METHOD, string.Empty, pstrCookie, out intStatus, out pintVersionNo, ref lstrResponse, out lngDownloadSize);
                if (lobjStream != null)
                {
                    // A read timeout of int.MaxValue milliseconds keeps a slow chunk from ending
                    // the download.
                    lobjStream.ReadTimeout = int.MaxValue;
                    // A zero status from GetResponseStream means the stream carries the file. Any
                    // other value means it carries a server message, which the else branch returns
                    // as text.
                    if (intStatus == 0)
                    {
                        lngBytes[0] = lngDownloadSize;
                        // FileMode.Create replaces any existing file, and FileShare.None keeps
                        // other handles off it until the finally block closes it. A cancelled
                        // download leaves the partial file in place at this path.
                        lobjFileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        intBytesRead = lobjStream.Read(lbtBuffer, 0, lbtBuffer.Length);
                        while (intBytesRead > 0)
                        {
                            // Cancellation is checked between chunks, so it takes effect only
                            // after the current Read returns.
                            if (!pobjBackgroundWorker.CancellationPending)
                            {
                                if (intBytesRead > 0)
                                {
                                    lobjFileStream.Write(lbtBuffer, 0, intBytesRead);
                                    intBytesRead = lobjStream.Read(lbtBuffer, 0, lbtBuffer.Length);
                                    intTotalBytes = intTotalBytes + intBytesRead;
                                    lngBytes[1] = intTotalBytes;
                                    // The percentage is 100 times the counted bytes divided by the
                                    // expected total, using integer division, and 0 when the reply
                                    // gives no size. With 200000 bytes expected and 50000 counted,
                                    // ReportProgress gets 25 and the array [200000, 50000].
                                    pobjBackgroundWorker.ReportProgress(Convert.ToInt32(lngDownloadSize > 0 ? (100L * intTotalBytes) / lngDownloadSize : 0), lngBytes);
                                }
                            }
                            else
                            {
                                // Returning from inside the loop still runs the finally block,
                                // which closes both streams.
                                return "Operation Cancelled";
                            }
                        }
                        // An empty string tells the caller that the file was written completely.
                        return lstrResult;
                    }
                    else
                    {
                        //File Not Available in Server
                        using (var reader = new StreamReader(lobjStream))
                        {
                            // The server's message text is returned in place of the file. Callers
                            // compare the result with an empty string to tell success from
                            // failure.
                            lstrResult = reader.ReadToEnd();
                            reader.Close();
                            return lstrResult;
                        }
                    }
                }
                else
                {
                    // A null stream is reported with the same text as a cancel by the user.
                    lstrResult = "Operation Cancelled";
                }
            }
            catch (WebException Ex)
            {
                lstrResult = Ex.Message;
                // Dialogs appear only while mblnIsNetWorkConnected is true. The name of the
                // WebException status picks the dialog: RequestCanceled and Timeout each get their
                // own message, and every other status gets the generic connection message.
                if (mblnIsNetWorkConnected)
                {
                    string lstrFileName = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf('\\') + 1);
                    if (Ex.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("An unknown error has occurred. The file " + lstrFileName + "' could not be downloaded. Please try again", "Download Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (Ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(" An unexpected error has caused your request to fail.  Please try again making sure your credentials and URL are correct.  Please contact support@vendor.example if the failure continues.", "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Other exceptions are logged, and their message is returned as the failure.
                lstrResult = Ex.Message;
                Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + Ex.Message, LoggingLevel.Level3);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the try, so both streams
                // are always closed.
                if (lobjStream != null)
                {
                    lobjStream.Close();
                }
                if (lobjFileStream != null)
                {
                    lobjFileStream.Close();
                }
            }
            return lstrResult;
        }

        /// <summary>
        /// Same download as the overload above but without progress reporting or cancellation.
        /// DownloadLatestVersion uses this overload.
        /// </summary>
        public string DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookie, out int pintVersionNo)
        {
            Stream lobjStream = null;
            FileStream lobjFileStream = null;
            MangoRequestWrapper _serviceProxy;
            string lstrResult = string.Empty;
            string lstrResponse = string.Empty;
            int intStatus;
            int intBytesRead;
            byte[] lbtBuffer = new byte[Constants.DOWNLOAD_PACKET_SIZE];
            pintVersionNo = -1;
            int intTotalBytes = 0;
            long lngDownloadSize = 0;
            try
            {
                _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, pstrFileURL + "?coauthor=office");
                lobjStream = _serviceProxy.GetResponseStream(GET_METHOD, string.Empty, pstrCookie, out intStatus, out pintVersionNo, ref lstrResponse, out lngDownloadSize);
                if (lobjStream != null)
                {
                    lobjStream.ReadTimeout = int.MaxValue;
                    if (intStatus == 0)
                    {
                        lobjFileStream = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                        intBytesRead = lobjStream.Read(lbtBuffer, 0, lbtBuffer.Length);
                        while (intBytesRead > 0)
                        {
                            if (intBytesRead > 0)
                            {
                                lobjFileStream.Write(lbtBuffer, 0, intBytesRead);
                                intBytesRead = lobjStream.Read(lbtBuffer, 0, lbtBuffer.Length);
                                intTotalBytes = intTotalBytes + intBytesRead;
                            }
                        }
                        return lstrResult;
                    }
                    else
                    {
                        //File Not Available in Server
                        using (var reader = new StreamReader(lobjStream))
                        {
                            lstrResult = reader.ReadToEnd();
                            reader.Close();
                            return lstrResult;
                        }
                    }
                }
                else
                {
                    lstrResult = "Operation Cancelled";
                }
            }
            catch (WebException Ex)
            {
                lstrResult = Ex.Message;
                if (mblnIsNetWorkConnected)
                {
                    string lstrFileName = pstrLocalPath.Substring(pstrLocalPath.LastIndexOf('\\') + 1);
                    if (Ex.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("An unknown error has occurred. The file " + lstrFileName + "' could not be downloaded. Please try again", "Download Canceled", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else if (Ex.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        MessageBox.Show(" An unexpected error has caused your request to fail.  Please try again making sure your credentials and URL are correct.  Please contact support@vendor.example if the failure continues.", "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception Ex)
            {
                lstrResult = Ex.Message;
                Helper.WriteToLogFile("Connector.cs -  DownloadFile()  " + Ex.Message, LoggingLevel.Level3);
            }
            finally
            {
                if (lobjStream != null)
                {
                    lobjStream.Close();
                }
                if (lobjFileStream != null)
                {
                    lobjFileStream.Close();
                }
            }
            return lstrResult;
        }

        /// <summary>
        /// To download latest version of file
        /// </summary>
        public int DownloadLatestVersion(string pstrFileURL, string pstrFileName, string pstrCookie, out string pstrLatestFileLocalPath)
        {
            string lstrFileLocation = string.Empty;
            string lstrDownloadResult = string.Empty;
            // Stays -1 until DownloadFile assigns the server's version. It is returned on every
            // path, including failed downloads.
            int lintVersionNo = -1;
            try
            {
                //Get the Merge file name
                lstrFileLocation = Path.GetFileNameWithoutExtension(pstrFileName) + "_MergeFile" + Path.GetExtension(pstrFileName);
                //Get the merge file path
                lstrFileLocation = Path.Combine(Helper.GetDirectoryPath(this.mobjSite.Name, this.mstrParentFolderID), lstrFileLocation);
                //Downalod the merge file
                lstrDownloadResult = DownloadFile(pstrFileURL, lstrFileLocation, pstrCookie, out lintVersionNo);
                //Check for result
                if (lstrDownloadResult == string.Empty)
                {
                    // An empty download result means success, so the merge file's path is handed
                    // back. For a file named Budget.xlsx the path ends in Budget_MergeFile.xlsx,
                    // inside the directory that Helper.GetDirectoryPath returns for the site name
                    // and parent folder ID.
                    pstrLatestFileLocalPath = lstrFileLocation;
                    return lintVersionNo;
                }
                else
                {
                    // Any non-empty result, such as a server message or "Operation Cancelled",
                    // counts as failure and clears the path, but the version number is still
                    // returned.
                    pstrLatestFileLocalPath = string.Empty;
                    return lintVersionNo;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector -  DownloadLatestVersion " + Ex.Message, LoggingLevel.Level3);
                pstrLatestFileLocalPath = string.Empty;
                return lintVersionNo;
            }
        }

        #endregion

        #region Upload a File

        /// <summary>
        ///  Upload file from local path to FileServer
        /// </summary>
        /// <param name="pstrLocalFile">local File path that has to be uploaded</param>
        /// <param name="pstrFolderID">Folder ID where the file has to be saved</param>
        /// <param name="pstrHeaderFileName">File Name that has to be saved in server with extenstion</param>
        /// <param name="pstrCookie">Cookie value used for maintaining session</param>
        /// <returns>Returns the result of upload (Success/Failure)</returns>
        public string UploadFile(string pstrLocalFile, string pstrFolderID, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            MangoRequestWrapper _serviceProxy;
            string lstrResult = string.Empty;
            string lstrExtension = string.Empty;
            // The extension, including its leading dot, is passed to Helper.GetContentType to
            // choose the content type of the upload.
            lstrExtension = Path.GetExtension(pstrLocalFile);
            try
            {
                // Uploads go to the /fu path rather than /api. The query string carries the target
                // folder, attachment_type=FA and the coauthor flag.
                _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, mstrServerURL + "/fu?folder_id=" + pstrFolderID + "&attachment_type=FA&coauthor=office");
                // The form field is named "file", and the stored name is pstrHeaderFileName. The
                // worker is passed on by reference. The wrapper's reply text is returned, or an
                // empty string if it throws.
                lstrResult = _serviceProxy.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(lstrExtension), pstrCookie, ref pobjBackgroundWorker);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFile()  " + Ex.Message, LoggingLevel.Level3);
            }
            return lstrResult;
        }

        /// <summary>
        /// To Upload file has New Version
        /// </summary>
        public string UploadFileNewVersion(string pstrLocalFile, string pstrFileID, string pstrClientVersionNo, string pstrHeaderFileName, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            MangoRequestWrapper _serviceProxy;
            string lstrResult = string.Empty;
            string lstrExtension = string.Empty;
            lstrExtension = Path.GetExtension(pstrLocalFile);
            try
            {
                // Replaces an existing attachment. fileAction=upload_new_version names the action,
                // replace_attachment_id carries the file ID and client_version_no carries
                // pstrClientVersionNo.
                _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, mstrServerURL + "/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo + "&coauthor=office");
                lstrResult = _serviceProxy.HttpUploadFile(pstrLocalFile, pstrHeaderFileName, "file", Helper.GetContentType(lstrExtension), pstrCookie, ref pobjBackgroundWorker);
                // Logs a copy of the URL built above. The two strings must be changed together if
                // the query ever changes.
                Helper.WriteToLogFile("Connector.UploadFileNewVersion Request : " + mstrServerURL + "/fu?fileAction=upload_new_version&replace_attachment_id=" + pstrFileID + "&client_version_no=" + pstrClientVersionNo + "&coauthor=office", LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.UploadFileNewVersion Response :" + lstrResult, LoggingLevel.Level4);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  UploadFileNewVersion()  " + Ex.Message, LoggingLevel.Level3);
            }
            return lstrResult;
        }
        #endregion

        #region Document Information

        public DataSet GetRelatedFiles(string pstrFileID, string pstrCookie, string pstrFileType)
        {
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    // The query is fixed to param=same_folder. The reply is parsed as it comes,
                    // and an empty reply returns null.
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/related.json?param=same_folder";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - GetRelatedFiles $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - GetRelatedFiles $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                if (lstrResult != string.Empty)
                {
                    return GetDataSetFromJSON(lstrResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetRelatedFiles " + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        /// <summary>
        /// Fetches /api/files/{id}.json and returns the parsed reply. Returns null when the reply
        /// is empty or cannot be parsed.
        /// </summary>
        public DataSet GetFileDetails(string pstrFileID, string pstrCookie)
        {
            string lstrResult = string.Empty;
            try
            {
                string lstrRequestURL = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + ".json";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                if (lstrResult != string.Empty)
                {
                    return GetDataSetFromJSON(lstrResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetFileDetails " + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        /// <summary>
        /// Same request as the overload above, but it also reports through pstrResponse: empty on
        /// success and "Network Error" otherwise.
        /// </summary>
        public DataSet GetFileDetails(string pstrFileID, string pstrCookie, ref string pstrResponse)
        {
            string lstrResult = string.Empty;
            try
            {
                string lstrRequestURL = string.Empty;
                if (mstrServerURL != string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + ".json";
                }
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - GetFileDetails $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                // The reply text is also checked for the WebException message about an unreachable
                // server, and such a reply is treated like an empty one.
                if (lstrResult != string.Empty && !lstrResult.Contains("System.Net.WebException: Unable to connect to the remote server"))
                {
                    pstrResponse = string.Empty;
                    return GetDataSetFromJSON(lstrResult);
                }
                else
                {
                    pstrResponse = "Network Error";
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetFileDetails " + Ex.Message, LoggingLevel.Level3);
                pstrResponse = "Network Error";
                return null;
            }
        }

        #endregion

        #region Comment Section

        /// <summary>
        /// Get the comments for a document from server
        /// </summary>
        /// <param name="pstrFileID">File ID of the document</param>
        /// <param name="pstrCookie">Cookie value to maintain session</param>
        /// <returns>DataSet containing the comments for the document</returns>
        public DataSet GetDocumentComments(string pstrFileID, string pstrCookie)
        {
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    // Comments are listed per file under /api/files/{id}/comments.json.
                    // AddDocumentComment posts to the same path.
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/comments.json";
                }
                // Get the response from server
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - GetDocumentComments $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - GetDocumentComments $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                if (lstrResult != string.Empty)
                {
                    return GetDataSetFromJSON(lstrResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - GetDocumentComments " + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        /// <summary>
        /// To add document comment
        /// </summary>
        public DataSet AddDocumentComment(string pstrFileID, string pstrComment, string pstrCookie)
        {
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/files/" + pstrFileID + "/comments.json";
                }
                // The body puts the text under ms_request.comment.body, with a single empty string
                // in attachments. The text is written as a JSON string, escaped.
                string lstrRequestData = "{\"ms_request\":{\"comment\":{\"attachments\":[\"\"],\"body\":" + JsonConvert.ToString(pstrComment) + "}}}";
                // Get the response from server
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                Helper.WriteToLogFile("Connector.cs - AddCoAuthors $$$JSON RequestData : " + lstrRequestData, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(POST_METHOD, lstrRequestData, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                // The server's reply is parsed into a DataSet and returned. An empty reply gives
                // null.
                if (lstrResult != string.Empty)
                {
                    return GetDataSetFromJSON(lstrResult);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - AddDocumentComment " + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        #endregion

        #region Get Searched details

        /// <summary>
        /// To get the searched files
        /// </summary>
        /// <param name="pstrFileType">Document type to get the files based on document type</param>
        public DataTable GetSearchedFiles(string pstrFileType, string pstrSearchText, string pstrCookie, out bool pblnIsSearchResultFound)
        {
            // The search text is stored on the instance before anything can fail.
            mstrSearchText = pstrSearchText;
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            string lstrParameter = string.Empty;
            DataSet lobjFileDS = new DataSet();
            DataTable lobjFileTable = null;
            XmlDocument lxmlDoc = null;
            int lintTotalCount = -1;
            try
            {
                // Maps pstrFileType, in any case, to the server's file_type code: WORD gives 1,
                // POWERPOINT gives 2 and EXCEL gives 3. Any other value sends an empty file_type.
                if (pstrFileType.Trim().ToUpper() == "WORD")
                {
                    lstrParameter = "1";
                }
                else if (pstrFileType.Trim().ToUpper() == "EXCEL")
                {
                    lstrParameter = "3";
                }
                else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    lstrParameter = "2";
                }
                // The search text is placed in the query string exactly as given.
                lstrRequestURL = mstrServerURL + "/api/files.json?search=" + pstrSearchText + "&file_type=" + lstrParameter;
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - GetSearchedFiles $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - GetSearchedFiles $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
                // Parses the reply directly rather than through GetXMLFromJSON, so a zero-count
                // reply still becomes a DataSet and its total_count can be read.
                lxmlDoc = JsonConvert.DeserializeXmlNode(lstrResult, string.Empty);
                lobjFileDS.ReadXml(GetXmlString(lxmlDoc));
                if (lobjFileDS != null && lobjFileDS.Tables.Count >= 1)
                {
                    lobjFileTable = lobjFileDS.Tables["ms_response"];
                    if (lobjFileTable != null && lobjFileTable.Rows.Count > 0)
                    {
                        if (lobjFileTable.Columns.Contains("total_count"))
                        {
                            // total_count decides the outcome. It stays -1 when the ms_response
                            // table, its rows or the total_count column are absent.
                            lintTotalCount = Convert.ToInt32(lobjFileTable.Rows[0]["total_count"].ToString().Trim());
                        }
                    }
                }
                if (lstrResult.Trim() != string.Empty && lintTotalCount > 0)
                {
                    pblnIsSearchResultFound = true;
                    // Hits go through GetFinalList with no folder JSON and pblnIsSearch set to
                    // true, so no ".." row is added and files are filtered by extension for
                    // pstrFileType.
                    return GetFinalList(string.Empty, lstrResult, pstrFileType, true, false);
                }
                else
                {
                    pblnIsSearchResultFound = false;
                    // No hits returns a table with the standard columns and no rows, because
                    // pblnIsSearch is true.
                    return AddColumnsToDtifNull(true, false);
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  GetSearchedFiles " + Ex.Message, LoggingLevel.Level3);
                pblnIsSearchResultFound = false;
                // A failure returns null, unlike the no-hit case, so callers can tell the two
                // apart.
                return null;
            }
        }

        #endregion

        #region Delete

        public string DeleteDocumentComment(string pstrCommentID, string pstrCookie)
        {
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            try
            {
                if (mstrServerURL != string.Empty)
                {
                    // Comments are deleted by their own ID under /api/comments, not under the
                    // file. The reply text is returned unparsed, or empty on failure.
                    lstrRequestURL = mstrServerURL + "/api/comments/" + pstrCommentID + ".json";
                }
                // Get the response from server
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment $$$JSON RequestURL : " + lstrRequestURL, LoggingLevel.Level4);
                lstrResult = _serviceProxy.GetResponse(DELETE, string.Empty, ref pstrCookie);
                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment $$$JSON Response : " + lstrResult, LoggingLevel.Level4);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - DeleteDocumentComment " + Ex.Message, LoggingLevel.Level3);
            }
            return lstrResult;
        }
        #endregion

        public string GetJSONNewFile(string pstrRelativeFolderPath, string pstrCookie, string pstrfileType)
        {
            string lstrResult = string.Empty;
            string lstrRequestURL = string.Empty;
            try
            {
                if (pstrRelativeFolderPath == string.Empty)
                {
                    lstrRequestURL = mstrServerURL + "/api/folders.json";
                }
                else
                {
                    lstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
                }
                // The request goes to the folder's files listing with include_folders=1,
                // pstrfileType passed through as the filter, and list_view=1. Unlike GetList, the
                // type is not mapped to a numeric code, and the reply is returned as raw JSON.
                lstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&filter=" + pstrfileType + "&list_view=1";
                MangoRequestWrapper _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                lstrResult = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs - GetJSONNewFile " + Ex.Message, LoggingLevel.Level3);
            }
            return lstrResult;
        }
        /// <summary>
        /// Get Folder Details from server
        /// </summary>
        /// <param name="pstrRelativeFolderPath">Relative folder path for which the request needs to be made</param>
        /// <param name="pstrCookie">Cookie value to maintain session</param>
        /// <returns>DataTable containing the details in FILE SERVER</returns>
        public DataTable GetList(string pstrRelativeFolderPath, string pstrCookie, string pstrFileType, string pstrSiteName, bool pblnIsRefresh)
        {
            // On a normal navigation the folder is pushed onto, or trimmed back in, the shared
            // folder stack, which sets the parent ID for the ".." row. A refresh leaves the stack
            // as it is.
            if (!pblnIsRefresh)
            {
                AddFolderID(pstrRelativeFolderPath);
            }
            MangoRequestWrapper _serviceProxy;
            string lstrRequestURL;
            string lstrFoldersJSON = string.Empty;
            string lstrFilesJSON = string.Empty;
            string lstrFileType = string.Empty;
            // Stored on the instance because GetFinalDataTable and AddColumnsToDtifNull read it to
            // decide whether to add a ".." row and which parent ID that row gets.
            mstrRelativeFolderPath = pstrRelativeFolderPath;
            // The empty path stands for the root. Any other path is placed in the URL as a folder
            // segment.
            if (pstrRelativeFolderPath == string.Empty)
            {
                lstrRequestURL = mstrServerURL + "/api/folders.json";
            }
            else
            {
                lstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + ".json";
            }
            _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
            //Get the folder
            if (mblnIsOpenClicked)
            {
                // Logs the delay between the open action recorded in mdtStart and this request,
                // then clears the flag so the delay is logged only once.
                this.mdtEnd = DateTime.Now;
                Helper.WriteToLogFile("End Time of Open Ribbon Clicked Before Sending Request  Time : " + this.mdtEnd.ToString(), LoggingLevel.Level4);
                Helper.WriteToLogFile("Difference between Open Ribbon Click and before Sending the Request  Time-Difference : " + (this.mdtEnd - Connector.mdtStart).ToString(), LoggingLevel.Level4);
                mblnIsOpenClicked = false;
            }
            // At the root only the folder listing is requested and the file JSON stays empty, so
            // the root list is built from folders alone.
            if (pstrRelativeFolderPath == string.Empty)
            {
                Connector.mdtStart = new DateTime();
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Level4);
                Connector.mdtStart = DateTime.Now;
                Helper.WriteToLogFile("Start Time for Sending the Request and getting the Response for Folder  Time : " + Connector.mdtStart.ToString(), LoggingLevel.Level4);
                // The cache is consulted only when mSiteDictionary already has an entry for this
                // site. Otherwise no request is sent and the folder JSON stays empty.
                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    Dictionary<string, string> lobjSiteCache;
                    mSiteDictionary.TryGetValue(pstrSiteName, out lobjSiteCache);
                    if (pblnIsRefresh == false)
                    {
                        // A cache hit returns the stored JSON immediately and queues a background
                        // list request for the same folder, so the display does not wait on the
                        // network.
                        if (lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjSiteCache.TryGetValue(pstrRelativeFolderPath, out lstrFoldersJSON);
                            mobjBackgroundManager.AddListRequest(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, true);
                        }
                        else
                        {
                            // A cache miss fetches from the server and stores the reply under the
                            // folder path, replacing any entry with the same key.
                            lstrFoldersJSON = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                            if (!lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                            {
                                lobjSiteCache.Add(pstrRelativeFolderPath, lstrFoldersJSON);
                            }
                            else
                            {
                                lobjSiteCache[pstrRelativeFolderPath] = lstrFoldersJSON;
                            }
                        }
                    }
                    else
                    {
                        // A refresh always goes to the server and overwrites the cached JSON.
                        lstrFoldersJSON = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                        if (!lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjSiteCache.Add(pstrRelativeFolderPath, lstrFoldersJSON);
                        }
                        else
                        {
                            lobjSiteCache[pstrRelativeFolderPath] = lstrFoldersJSON;
                        }
                    }
                }
                this.mdtEnd = DateTime.Now;
                Helper.WriteToLogFile("End Time for Sending the Request and getting the Response for Folder  Time : " + this.mdtEnd.ToString(), LoggingLevel.Level4);
                Helper.WriteToLogFile("Difference for Sending the Request and getting the Response for Folder  Time-Difference : " + (this.mdtEnd - Connector.mdtStart).ToString(), LoggingLevel.Level4);
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Level4);
                //Get the files
                lstrRequestURL = mstrServerURL + "/api/folders/files.json?limit=1000";
                lstrFilesJSON = string.Empty;
            }
            else
            {
                // Same type mapping as in GetSearchedFiles: WORD gives 1, POWERPOINT gives 2,
                // EXCEL gives 3, and anything else sends an empty filter.
                if (pstrFileType.Trim().ToUpper() == "WORD")
                {
                    lstrFileType = "1";
                }
                else if (pstrFileType.Trim().ToUpper() == "EXCEL")
                {
                    lstrFileType = "3";
                }
                else if (pstrFileType.Trim().ToUpper() == "POWERPOINT")
                {
                    lstrFileType = "2";
                }
                // Inside a folder, one request returns files with subfolders mixed in
                // (include_folders=1). The folder JSON stays empty, and GetFinalDataTable picks
                // out the folders by their is_folder value.
                lstrRequestURL = mstrServerURL + "/api/folders/" + pstrRelativeFolderPath + "/files.json?include_folders=1&filter=" + lstrFileType + "&list_view=1";
                _serviceProxy = new MangoRequestWrapper(mblnIsTimerRequest, mstrServerURL, lstrRequestURL);
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Level4);
                Connector.mdtStart = DateTime.Now;
                Helper.WriteToLogFile("Start Time for Sending the Request and getting the Response for Files  Time : " + Connector.mdtStart.ToString(), LoggingLevel.Level4);
                if (mSiteDictionary.ContainsKey(pstrSiteName))
                {
                    Dictionary<string, string> lobjSiteCache;
                    mSiteDictionary.TryGetValue(pstrSiteName, out lobjSiteCache);
                    if (pblnIsRefresh == false)
                    {
                        // Same cache rules as in the root branch, keyed by this folder's path,
                        // with a background request queued on a hit.
                        if (lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjSiteCache.TryGetValue(pstrRelativeFolderPath, out lstrFilesJSON);
                            mobjBackgroundManager.AddListRequest(pstrRelativeFolderPath, pstrCookie, pstrFileType, pstrSiteName, true);
                        }
                        else
                        {
                            lstrFilesJSON = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                            if (!lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                            {
                                lobjSiteCache.Add(pstrRelativeFolderPath, lstrFilesJSON);
                            }
                            else
                            {
                                lobjSiteCache[pstrRelativeFolderPath] = lstrFilesJSON;
                            }
                        }
                    }
                    else
                    {
                        lstrFilesJSON = _serviceProxy.GetResponse(GET_METHOD, string.Empty, ref pstrCookie);
                        if (!lobjSiteCache.ContainsKey(pstrRelativeFolderPath))
                        {
                            lobjSiteCache.Add(pstrRelativeFolderPath, lstrFilesJSON);
                        }
                        else
                        {
                            lobjSiteCache[pstrRelativeFolderPath] = lstrFilesJSON;
                        }
                    }
                }
                this.mdtEnd = DateTime.Now;
                Helper.WriteToLogFile("End Time for Sending the Request and getting the Response for Files  Time : " + this.mdtEnd.ToString(), LoggingLevel.Level4);
                Helper.WriteToLogFile("Difference for Sending the Request and getting the Response for Files  Time-Difference : " + (this.mdtEnd - Connector.mdtStart).ToString(), LoggingLevel.Level4);
                Helper.WriteToLogFile("====================================================================================", LoggingLevel.Level4);

            }
            // Times only the table building. mdtStart is reset so that the logged difference
            // leaves out the network call.
            Connector.mdtStart = DateTime.Now;
            // Builds the display table from whichever JSON was obtained and keeps it in
            // mdtFinalList before returning it.
            mdtFinalList = GetFinalList(lstrFoldersJSON, lstrFilesJSON, pstrFileType, false, pblnIsRefresh);
            this.mdtEnd = DateTime.Now;
            Helper.WriteToLogFile("Difference To Get Final list To Display in ListView  Time-Difference : " + (this.mdtEnd - Connector.mdtStart).ToString(), LoggingLevel.Level4);
            Helper.WriteToLogFile("====================================================================================", LoggingLevel.Level4);
            return mdtFinalList;
        }

        public DataTable GetFinalList(string pstrFoldersJSON, string pstrFilesJSON, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {
            DataTable lobjFinalList = new DataTable();
            DataTable lobjFolderList = new DataTable();
            DataTable lobjFileList = new DataTable();
            // Empty or unparsable folder JSON gives a null folder table, because GetXMLFromJSON
            // catches the parse error and returns null.
            lobjFolderList = GetDataFromJSON(pstrFoldersJSON);
            // Empty file JSON is not parsed at all and counts as no files.
            if (pstrFilesJSON.Trim() != string.Empty)
            {
                lobjFileList = GetDataFromJSON(pstrFilesJSON);
            }
            else
            {
                lobjFileList = null;
            }
            // If either table exists they are merged. Only when both are null is the empty list,
            // with its ".." row, returned.
            if (lobjFolderList != null || lobjFileList != null)
            {
                lobjFinalList = GetFinalDataTable(lobjFolderList, lobjFileList, pstrFileType, pblnIsSearch, pblnIsRefresh);
            }
            else // No Data in server
            {
                lobjFinalList = AddColumnsToDtifNull(pblnIsSearch, pblnIsRefresh);
            }
            return lobjFinalList;
        }

        #region Helper Methods

        #region JSON Parsing Methods

        /// <summary>
        /// Get the DataTable object from the JSON string
        /// </summary>
        /// <param name="pstrJSON">JSON string from which the DataTable object needs to be created</param>
        /// <returns>DataTable converted from JSON</returns>
        public DataTable GetDataFromJSON(string pstrJSON)
        {
            return GetDataFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Get the DataTable object from the JSON string
        /// </summary>
        /// <param name="pstrJSON">JSON string from which the DataTable object needs to be created</param>
        /// <param name="pstrRootElement">Root element name to be included in XML document while parsing</param>
        /// <returns>DataTable converted from JSON</returns>
        public DataTable GetDataFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataSet lobjDs = new DataSet();
            XmlDocument lxmlDoc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            // A null from GetXMLFromJSON is passed straight through. That happens for an
            // empty-folder reply, a zero total_count or text that cannot be parsed.
            if (lxmlDoc == null)
            {
                return null;
            }
            lobjDs.ReadXml(GetXmlString(lxmlDoc));
            // DataSet inference makes the ms_response object table 0 and the first nested list
            // table 1, linked by an ms_response_Id column.
            // {"ms_response":{"folders":[{...},{...}]}} gives a two-row folders table here. A
            // reply that infers only one table throws.
            return lobjDs.Tables[1];
        }

        /// <summary>
        /// Get the DataSet object from the JSON string
        /// </summary>
        /// <param name="pstrJSON">JSON string from which the DataSet object needs to be created</param>
        /// <returns>DataSet converted from JSON</returns>
        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            return GetDataSetFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// Get the DataSet object from the JSON string
        /// </summary>
        /// <param name="pstrJSON">JSON string from which the DataSet object needs to be created</param>
        /// <param name="pstrRootElement">Root element name to be included in XML document while parsing</param>
        /// <returns>DataSet converted from JSON</returns>
        public DataSet GetDataSetFromJSON(string pstrJSON, string pstrRootElement)
        {
            DataSet lobjDs = new DataSet();
            XmlDocument lxmlDoc = GetXMLFromJSON(pstrJSON, pstrRootElement);
            // There is no null check here, so an input that GetXMLFromJSON maps to null makes
            // GetXmlString throw. Every caller in this class calls this method inside a try block
            // that returns null.
            lobjDs.ReadXml(GetXmlString(lxmlDoc));
            return lobjDs;
        }

        /// <summary>
        /// To Get XML /Conver Json to XML
        /// </summary>
        public XmlDocument GetXMLFromJSON(string pstrJSON)
        {
            return GetXMLFromJSON(pstrJSON, string.Empty);
        }

        /// <summary>
        /// To Get XML /Conver Json to XML
        /// </summary>
        public XmlDocument GetXMLFromJSON(string pstrJSON, string pstrRootElement)
        {
            XmlDocument lxmlDoc = new XmlDocument();
            DataSet lobjDs = new DataSet();
            DataTable lobjDt = null;
            try
            {
                // Compares the trimmed, upper-cased reply with the empty-folder constant, whose
                // keys are already upper case, so that exact shape in any letter case counts as no
                // data.
                if (pstrJSON.Trim().ToUpper() == EMPTY_FOLDER_JSON.Replace("\\", string.Empty))
                {
                    return null;
                }
                // With an empty root name, Json.NET needs the JSON to have a single top-level
                // property, which becomes the document element. Any other shape throws and ends in
                // the catch.
                lxmlDoc = JsonConvert.DeserializeXmlNode(pstrJSON, pstrRootElement);
                // The DataSet built here is used only for the count check. The XML document itself
                // is what gets returned.
                lobjDs.ReadXml(GetXmlString(lxmlDoc));
                if (lobjDs != null)
                {
                    // A single inferred table means ms_response held only scalar fields, as when
                    // its list was empty. If total_count there reads "0", the reply counts as no
                    // data, so {"ms_response":{"files":[],"total_count":0}} gives null.
                    if (lobjDs.Tables.Count == 1)
                    {
                        lobjDt = lobjDs.Tables["ms_response"];
                        if (lobjDt != null)
                        {
                            if (lobjDt.Rows.Count > 0)
                            {
                                if (lobjDt.Columns.Contains("total_count"))
                                {
                                    if (lobjDt.Rows[0]["total_count"].ToString().Trim() == "0")
                                        return null;
                                }
                            }
                        }
                    }
                }
                return lxmlDoc;
            }
            catch (Exception)
            {
                // Parse failures, and JSON without a single root, give null rather than an
                // exception.
                return null;
            }
        }

        #endregion

        #region Display File list related methods

        /// <summary>
        /// To get final data table
        /// </summary>
        /// <param name="pdtFolderDatatable"></param>
        /// <param name="pdtFilesDatatable"></param>
        /// <returns></returns>
        private DataTable GetFinalDataTable(DataTable pdtFolderDatatable, DataTable pdtFilesDatatable, string pstrFileType, bool pblnIsSearch, bool pblnIsRefresh)
        {
            DataTable ldtFinalList = new DataTable();
            try
            {
                #region Format Date & Add Columns

                // Renames the folder table's name column to filename and adds the display columns
                // before any rows are copied.
                UpdateDtColumns(pdtFolderDatatable, pdtFilesDatatable);
                #endregion

                #region Format .. Folder
                // Three shapes are handled. When files and folders are both present,
                // AddDataToFinalList merges them. Files with no folder table, the normal case
                // inside a folder and for searches, are filtered here. With no files, the folder
                // table is shown on its own.
                if (pdtFilesDatatable != null && pdtFilesDatatable.Rows.Count > 0) // Files for that folder
                {

                    if (pdtFolderDatatable != null && pdtFolderDatatable.Rows.Count > 0) // And folders for that files folder
                    {
                        ldtFinalList = AddDataToFinalList(pdtFolderDatatable, pdtFilesDatatable, pstrFileType);
                    }
                    else
                    {
                        CheckColumns(pdtFilesDatatable);
                        // Clone copies the schema without any rows. Each row that is kept is
                        // copied in through ItemArray and then given its display values.
                        ldtFinalList = pdtFilesDatatable.Clone();
                        for (int i = 0; i < pdtFilesDatatable.Rows.Count; i++)
                        {
                            // Rows marked is_folder true are kept whatever the file type, with
                            // their names unescaped, the folder icon and a ModifiedDate from
                            // GetDateFormat. is_folder has to come from the reply, because
                            // CheckColumns does not add it.
                            if (pdtFilesDatatable.Rows[i]["is_folder"].ToString().Trim().ToUpper() == "TRUE")
                            {
                                DataRow dr = pdtFilesDatatable.Rows[i];
                                DataRow drnew = ldtFinalList.NewRow();
                                drnew.ItemArray = dr.ItemArray;
                                ldtFinalList.Rows.Add(drnew);
                                ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["filename"] = GetSpecialCharactersFromString(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["filename"].ToString().Trim());
                                ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["preview_url"] = "/WelleRen;component/Resources/folder_small.png";
                                ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Type"] = "Folder";
                                ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString())));
                            }
                            else
                            {
                                string filename = pdtFilesDatatable.Rows[i]["filename"].ToString().ToUpper();
                                string lstrExtension = string.Empty;
                                // The extension is the upper-cased text after the last dot, so
                                // "Plan.v2.docx" gives "DOCX". A name with no dot is compared as a
                                // whole.
                                lstrExtension = filename.Substring(filename.LastIndexOf('.') + 1);
                                // Only files whose extension belongs to the requested type are
                                // kept. Unlisted extensions, and any pstrFileType other than WORD,
                                // EXCEL or POWERPOINT, drop every file row.
                                if (pstrFileType.ToUpper().Trim() == "WORD")
                                {
                                    if (lstrExtension.ToUpper().Trim() == "DOC" ||
                                        lstrExtension.ToUpper().Trim() == "DOCX" ||
                                        lstrExtension.ToUpper().Trim() == "DOCM" ||
                                        lstrExtension.ToUpper().Trim() == "DOTX" ||
                                        lstrExtension.ToUpper().Trim() == "DOTM" ||
                                        lstrExtension.ToUpper().Trim() == "DOT" ||
                                        lstrExtension.ToUpper().Trim() == "RTF" ||
                                        lstrExtension.ToUpper().Trim() == "ODT")
                                    {
                                        pdtFilesDatatable.Rows[i]["preview_url"] = "/WelleRen;component/Resources/document.png";
                                        DataRow dr = pdtFilesDatatable.Rows[i];
                                        DataRow drnew = ldtFinalList.NewRow();
                                        drnew.ItemArray = dr.ItemArray;
                                        ldtFinalList.Rows.Add(drnew);
                                        // FileSize gets readable text from the numeric Size
                                        // column, and ModifiedDate comes from GetDateFormat
                                        // applied to updated_at.
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Size"]));
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString())));
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Type"] = "File";
                                    }
                                }
                                else if (pstrFileType.ToUpper().Trim() == "EXCEL")
                                {
                                    if (lstrExtension.ToUpper().Trim() == "XLS" ||
                                        lstrExtension.ToUpper().Trim() == "XLSX" ||
                                        lstrExtension.ToUpper().Trim() == "XL" ||
                                        lstrExtension.ToUpper().Trim() == "XLSM" ||
                                        lstrExtension.ToUpper().Trim() == "XLSB" ||
                                        lstrExtension.ToUpper().Trim() == "XLAM" ||
                                        lstrExtension.ToUpper().Trim() == "XLTX" ||
                                        lstrExtension.ToUpper().Trim() == "XLTM" ||
                                        lstrExtension.ToUpper().Trim() == "XLA" ||
                                        lstrExtension.ToUpper().Trim() == "XLT" ||
                                        lstrExtension.ToUpper().Trim() == "XLM" ||
                                        lstrExtension.ToUpper().Trim() == "XLW" ||
                                        lstrExtension.ToUpper().Trim() == "XLL" ||
                                        lstrExtension.ToUpper().Trim() == "XLB" ||
                                        lstrExtension.ToUpper().Trim() == "XLK" ||
                                        lstrExtension.ToUpper().Trim() == "ODS")
                                    {
                                        pdtFilesDatatable.Rows[i]["preview_url"] = "/WelleRen;component/Resources/exlSheet.png";
                                        DataRow dr = pdtFilesDatatable.Rows[i];
                                        DataRow drnew = ldtFinalList.NewRow();
                                        drnew.ItemArray = dr.ItemArray;
                                        ldtFinalList.Rows.Add(drnew);
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Size"]));
                                        int Seconds = int.Parse(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString());
                                        DateTime DateTimeValue = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Seconds);
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString())));
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Type"] = "File";
                                    }
                                }
                                else if (pstrFileType.ToUpper().Trim() == "POWERPOINT")
                                {
                                    if (lstrExtension.ToUpper().Trim() == "PPT" ||
                                        lstrExtension.ToUpper().Trim() == "PPTX" ||
                                        lstrExtension.ToUpper().Trim() == "PPTM" ||
                                        lstrExtension.ToUpper().Trim() == "PPSX" ||
                                        lstrExtension.ToUpper().Trim() == "PPS" ||
                                        lstrExtension.ToUpper().Trim() == "PPSM" ||
                                        lstrExtension.ToUpper().Trim() == "POTX" ||
                                        lstrExtension.ToUpper().Trim() == "POT" ||
                                        lstrExtension.ToUpper().Trim() == "POTM" ||
                                        lstrExtension.ToUpper().Trim() == "ODP" ||
                                        lstrExtension.ToUpper().Trim() == "PPAM" ||
                                        lstrExtension.ToUpper().Trim() == "PPA")
                                    {
                                        pdtFilesDatatable.Rows[i]["preview_url"] = "/WelleRen;component/Resources/ppt.png";
                                        DataRow dr = pdtFilesDatatable.Rows[i];
                                        DataRow drnew = ldtFinalList.NewRow();
                                        drnew.ItemArray = dr.ItemArray;
                                        ldtFinalList.Rows.Add(drnew);
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Size"]));
                                        int Seconds = int.Parse(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString());
                                        DateTime DateTimeValue = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Seconds);
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["ModifiedDate"] = GetDateFormat(Helper.GetDateTime(Convert.ToInt64(ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["updated_at"].ToString())));
                                        ldtFinalList.Rows[ldtFinalList.Rows.Count - 1]["Type"] = "File";
                                    }
                                }
                            }

                        }
                        // Searches and the root get no ".." row. Everywhere else the row is
                        // inserted at index 0 so that it heads the list.
                        if (pblnIsSearch == false && mstrRelativeFolderPath != string.Empty)
                        {
                            DataRow ldrowAdd = ldtFinalList.NewRow();
                            ldrowAdd["filename"] = "..";
                            // A numeric folder ID takes its parent from the folder stack. A
                            // non-numeric path gets an empty parent ID, the same value GetList
                            // treats as the root.
                            if (IsValueInDouble(mstrRelativeFolderPath))
                            {
                                // On a refresh AddFolderID was skipped, so the parent is taken as
                                // the stack entry just before the current path. With the stack
                                // ["", "12", "34"] and path "34", the ".." row gets "12".
                                if (pblnIsRefresh)
                                {
                                    for (int intindex = 0; intindex < marrLastFolderID.Count; intindex++)
                                    {
                                        if (marrLastFolderID[intindex].ToString().Trim() == mstrRelativeFolderPath)
                                        {
                                            ldrowAdd["id"] = marrLastFolderID[intindex - 1].ToString();
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // On a normal navigation AddFolderID has just set
                                    // mstrLastFolderIDFromArray to the parent of the current
                                    // folder.
                                    ldrowAdd["id"] = mstrLastFolderIDFromArray;
                                }
                                mstrLastFolderID = mstrRelativeFolderPath;
                            }
                            else
                            {
                                ldrowAdd["id"] = "";
                                mstrLastFolderIDFromArray = mstrRelativeFolderPath;
                            }
                            ldrowAdd["preview_url"] = "/WelleRen;component/Resources/folder-up.png";
                            ldrowAdd["Type"] = "FolderUp";
                            ldrowAdd["is_virtual_folder"] = "false";
                            ldtFinalList.Rows.InsertAt(ldrowAdd, 0);
                        }
                    }
                }
                else
                {
                    // With no files only the folder table is shown, and CheckColumns adds the
                    // columns that the file path would otherwise have supplied.
                    CheckColumns(pdtFolderDatatable);
                    // Inside a folder, each folder row gets a short date computed from its epoch
                    // seconds, with no local time-zone adjustment and formatted for the current
                    // culture, plus the Folder type and the folder icon.
                    if (mstrRelativeFolderPath != string.Empty)
                    {
                        for (int intIndex = 0; intIndex < pdtFolderDatatable.Rows.Count; intIndex++)
                        {
                            int Seconds = int.Parse(pdtFolderDatatable.Rows[intIndex]["updated_at"].ToString());
                            DateTime DateTimeValue = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Seconds);
                            pdtFolderDatatable.Rows[intIndex]["ModifiedDate"] = DateTimeValue.ToShortDateString();
                            pdtFolderDatatable.Rows[intIndex]["Type"] = "Folder";
                            pdtFolderDatatable.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_small.png";
                        }
                    }
                    // Copy, unlike Clone, takes the rows as well, so the formatted folder rows
                    // carry over.
                    ldtFinalList = pdtFolderDatatable.Copy();
                    if (mstrRelativeFolderPath != string.Empty)
                    {
                        DataRow ldrowAdd = ldtFinalList.NewRow();
                        ldrowAdd["filename"] = "..";
                        if (IsValueInDouble(mstrRelativeFolderPath))
                        {
                            ldrowAdd["id"] = mstrLastFolderIDFromArray;
                            mstrLastFolderID = mstrRelativeFolderPath;
                        }
                        else
                        {
                            ldrowAdd["id"] = "";
                            mstrLastFolderID = mstrRelativeFolderPath;
                        }
                        ldrowAdd["preview_url"] = "/WelleRen;component/Resources/folder-up.png";
                        ldrowAdd["Type"] = "FolderUp";
                        ldrowAdd["is_virtual_folder"] = "false";
                        ldtFinalList.Rows.InsertAt(ldrowAdd, 0);
                    }
                    else
                    {
                        // At the root, each row is typed Folder and its icon is chosen from its
                        // id. CLOUD, SHARED, GROUP, PROJECT, UPLOADED, VIEWED and OWNED match in
                        // any case, and any other id keeps the preview_url it already had.
                        for (int intIndex = 0; intIndex < ldtFinalList.Rows.Count; intIndex++)
                        {
                            ldtFinalList.Rows[intIndex]["Type"] = "Folder";
                            switch (ldtFinalList.Rows[intIndex]["id"].ToString().Trim().ToUpper())
                            {
                                case "CLOUD":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_files-in-cloud.png";
                                    break;
                                case "SHARED":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_recently-shared.png";
                                    break;
                                case "GROUP":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_group-files.png";
                                    break;
                                case "PROJECT":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_project-files.png";
                                    break;
                                case "UPLOADED":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_recently-uploaded.png";
                                    break;
                                case "VIEWED":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_recently-viewed.png";
                                    break;
                                case "OWNED":
                                    ldtFinalList.Rows[intIndex]["preview_url"] = "/WelleRen;component/Resources/folder_recently-uploaded.png";
                                    break;
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception Ex)
            {
                // An exception is logged, and the rows built up to that point are still returned.
                Helper.WriteToLogFile("Connector.cs -  GetFinalDataTable()  " + Ex.Message, LoggingLevel.Level3);
            }
            // The numeric size conversion runs outside the try, so a failure there reaches the
            // caller. It runs only when a size column exists, and because DataTable name lookups
            // fall back to ignoring case, a Size column counts.
            if (ldtFinalList != null)
            {
                if (ldtFinalList.Rows.Count > 0)
                {
                    if (ldtFinalList.Columns.Contains("size"))
                    {
                        UpdateColumnDataType(ldtFinalList);
                    }
                }
            }
            return ldtFinalList;
        }

        /// <summary>
        /// Turns six entity escapes in folder names back into characters: &amp;#92; becomes a
        /// backslash, &amp;#39; an apostrophe, &amp;#34; a double quote, &amp;#47; a slash, and
        /// &amp;gt; and &amp;lt; angle brackets. Each check looks at the original name while the
        /// replacement is applied to the working copy, so "A&amp;#47;B &amp;gt; C" becomes "A/B
        /// &gt; C". The result is trimmed, and other entities are left as they are.
        /// </summary>
        public string GetSpecialCharactersFromString(string pstrFolderName)
        {
            string lstrRequiredString = string.Empty;
            lstrRequiredString = pstrFolderName.Trim();
            if (pstrFolderName.Trim().Contains("&#92;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&#92;", "\\");
            }
            if (pstrFolderName.Trim().Contains("&#39;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&#39;", "'");
            }
            if (pstrFolderName.Trim().Contains("&#34;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&#34;", "\"");
            }
            if (pstrFolderName.Trim().Contains("&#47;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&#47;", "/");
            }
            if (pstrFolderName.Trim().Contains("&gt;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&gt;", ">");
            }
            if (pstrFolderName.Trim().Contains("&lt;"))
            {
                lstrRequiredString = lstrRequiredString.Replace("&lt;", "<");
            }
            return lstrRequiredString;
        }

        /// <summary>
        /// Turns a timestamp into list text. A time earlier today reads "N hours ago" once it is at
        /// least an hour old, so 2 h 25 min gives "2 hours ago" and 1 h 10 min gives "1 hours ago".
        /// Below an hour it reads "1 min ago" or "N mins ago", and under a minute or in the future
        /// it reads "a moment ago". Other days show the abbreviated month, a two-digit day and a
        /// four-digit year.
        /// </summary>
        private string GetDateFormat(DateTime pdtFileDate)
        {
            string lstrDate = string.Empty;
            if (pdtFileDate.Date == DateTime.Now.Date)
            {
                TimeSpan tDiff = DateTime.Now.Subtract(pdtFileDate);
                if (tDiff.Hours > 0)
                {
                    lstrDate = tDiff.Hours + " hours ago";
                }
                else if (tDiff.Minutes == 1)
                {
                    lstrDate = tDiff.Minutes + " min ago";
                }
                else if (tDiff.Minutes > 1)
                {
                    lstrDate = tDiff.Minutes + " mins ago";
                }
                else
                {
                    lstrDate = "a moment ago";
                }
            }
            else
            {
                lstrDate = pdtFileDate.ToString("MMM dd, yyyy");
            }
            return lstrDate;
        }

        /// <summary>
        /// Merges a folder table and a file table into the file table's schema: a ".." row first,
        /// then every folder, then the files whose extension matches pstrFileType.
        /// </summary>
        private DataTable AddDataToFinalList(DataTable pdtFolderList, DataTable pdtFileList, string pstrFileType)
        {
            DataTable ldtFinalDataList = new DataTable();
            CheckColumns(pdtFileList);
            ldtFinalDataList = pdtFileList.Clone();
            // The ".." row comes first, and its id follows the same numeric-path rule as in
            // GetFinalDataTable.
            ldtFinalDataList.Rows.Add();
            ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["filename"] = "..";
            if (IsValueInDouble(mstrRelativeFolderPath))
            {
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            else
            {
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["id"] = "";
                mstrLastFolderID = mstrRelativeFolderPath;
            }
            ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["preview_url"] = "/WelleRen;component/Resources/folder-up.png";
            ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["Type"] = "FolderUp";
            ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["is_virtual_folder"] = "false";
            int Seconds;
            DateTime DateTimeValue = new DateTime();
            for (int i = 0; i < pdtFolderList.Rows.Count; i++)
            {
                ldtFinalDataList.Rows.Add();
                // Folder rows copy a fixed set of columns by name, so the folder table must hold
                // conversation_id, user_id, is_virtual_folder, id, ms_response_Id and updated_at,
                // or the assignment throws.
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["filename"] = pdtFolderList.Rows[i]["filename"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["conversation_id"] = pdtFolderList.Rows[i]["conversation_id"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["user_id"] = pdtFolderList.Rows[i]["user_id"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["is_virtual_folder"] = pdtFolderList.Rows[i]["is_virtual_folder"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["mlink"] = pdtFolderList.Rows[i]["mlink"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["id"] = pdtFolderList.Rows[i]["id"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["ms_response_Id"] = pdtFolderList.Rows[i]["ms_response_Id"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["updated_at"] = pdtFolderList.Rows[i]["updated_at"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["uploader_name"] = pdtFolderList.Rows[i]["uploader_name"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["FileSize"] = pdtFolderList.Rows[i]["FileSize"];
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["preview_url"] = "/WelleRen;component/Resources/folder_small.png";
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["Type"] = "Folder";
                Seconds = int.Parse(pdtFolderList.Rows[i]["updated_at"].ToString());
                DateTimeValue = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Seconds);
                // Folder dates here use the short date form, not the relative text that
                // GetDateFormat produces.
                ldtFinalDataList.Rows[ldtFinalDataList.Rows.Count - 1]["ModifiedDate"] = DateTimeValue.ToShortDateString();
            }
            for (int i = 0; i < pdtFileList.Rows.Count; i++)
            {
                string filename = pdtFileList.Rows[i]["filename"].ToString().ToUpper();
                string lstrExtension = string.Empty;
                lstrExtension = filename.Substring(filename.LastIndexOf('.') + 1);

                if (pstrFileType.ToUpper().Trim() == "WORD")
                {
                    if (lstrExtension.ToUpper().Trim() == "DOC" ||
                            lstrExtension.ToUpper().Trim() == "DOCX" ||
                            lstrExtension.ToUpper().Trim() == "DOCM" ||
                            lstrExtension.ToUpper().Trim() == "DOTX" ||
                            lstrExtension.ToUpper().Trim() == "DOTM" ||
                            lstrExtension.ToUpper().Trim() == "DOT" ||
                        lstrExtension.ToUpper().Trim() == "RTF" ||
                        lstrExtension.ToUpper().Trim() == "ODT")
                    {
                        AddFileToDataTable(ldtFinalDataList, pdtFileList, i, "/WelleRen;component/Resources/document.png");
                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "EXCEL")
                {
                    if (lstrExtension.ToUpper().Trim() == "XLS" ||
                            lstrExtension.ToUpper().Trim() == "XLSX" ||
                            lstrExtension.ToUpper().Trim() == "XL" ||
                            lstrExtension.ToUpper().Trim() == "XLSM" ||
                            lstrExtension.ToUpper().Trim() == "XLSB" ||
                            lstrExtension.ToUpper().Trim() == "XLAM" ||
                            lstrExtension.ToUpper().Trim() == "XLTX" ||
                            lstrExtension.ToUpper().Trim() == "XLTM" ||
                            lstrExtension.ToUpper().Trim() == "XLA" ||
                            lstrExtension.ToUpper().Trim() == "XLT" ||
                            lstrExtension.ToUpper().Trim() == "XLM" ||
                            lstrExtension.ToUpper().Trim() == "XLW" ||
                            lstrExtension.ToUpper().Trim() == "XLL" ||
                            lstrExtension.ToUpper().Trim() == "XLB" ||
                            lstrExtension.ToUpper().Trim() == "XLK" ||
                        lstrExtension.ToUpper().Trim() == "ODS")
                    {
                        AddFileToDataTable(ldtFinalDataList, pdtFileList, i, "/WelleRen;component/Resources/exlSheet.png");
                    }
                }
                else if (pstrFileType.ToUpper().Trim() == "POWERPOINT")
                {
                    if (lstrExtension.ToUpper().Trim() == "PPT" ||
                            lstrExtension.ToUpper().Trim() == "PPTX" ||
                            lstrExtension.ToUpper().Trim() == "PPTM" ||
                            lstrExtension.ToUpper().Trim() == "PPSX" ||
                            lstrExtension.ToUpper().Trim() == "PPS" ||
                            lstrExtension.ToUpper().Trim() == "PPSM" ||
                            lstrExtension.ToUpper().Trim() == "POTX" ||
                            lstrExtension.ToUpper().Trim() == "POT" ||
                            lstrExtension.ToUpper().Trim() == "POTM" ||
                            lstrExtension.ToUpper().Trim() == "ODP" ||
                            lstrExtension.ToUpper().Trim() == "PPAM" ||
                        lstrExtension.ToUpper().Trim() == "PPA")
                    {
                        AddFileToDataTable(ldtFinalDataList, pdtFileList, i, "/WelleRen;component/Resources/ppt.png");
                    }
                }
            }
            return ldtFinalDataList;
        }

        private bool IsValueInDouble(string pstrValue)
        {
            try
            {
                Convert.ToDouble(pstrValue);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Adds any absent column that the list code later assigns by name, each as a string
        /// column, so assignments such as row["Type"] do not throw. Existing columns keep their
        /// inferred type.
        /// </summary>
        private void CheckColumns(DataTable pdtFinalList)
        {
            if (!pdtFinalList.Columns.Contains("filename"))
            {
                AddNewColumn(pdtFinalList, "filename");
            }
            if (!pdtFinalList.Columns.Contains("conversation_id"))
            {
                AddNewColumn(pdtFinalList, "conversation_id");
            }
            if (!pdtFinalList.Columns.Contains("user_id"))
            {
                AddNewColumn(pdtFinalList, "user_id");
            }
            if (!pdtFinalList.Columns.Contains("mlink"))
            {
                AddNewColumn(pdtFinalList, "mlink");
            }
            if (!pdtFinalList.Columns.Contains("id"))
            {
                AddNewColumn(pdtFinalList, "id");
            }
            if (!pdtFinalList.Columns.Contains("ms_response_Id"))
            {
                AddNewColumn(pdtFinalList, "ms_response_Id");
            }
            if (!pdtFinalList.Columns.Contains("updated_at"))
            {
                AddNewColumn(pdtFinalList, "updated_at");
            }
            if (!pdtFinalList.Columns.Contains("ModifiedDate"))
            {
                AddNewColumn(pdtFinalList, "ModifiedDate");
            }
            if (!pdtFinalList.Columns.Contains("uploader_name"))
            {
                AddNewColumn(pdtFinalList, "uploader_name");
            }
            if (!pdtFinalList.Columns.Contains("FileSize"))
            {
                AddNewColumn(pdtFinalList, "FileSize");
            }
            if (!pdtFinalList.Columns.Contains("Size"))
            {
                AddNewColumn(pdtFinalList, "Size");
            }
            if (!pdtFinalList.Columns.Contains("tasks_count"))
            {
                AddNewColumn(pdtFinalList, "tasks_count");
            }
            if (!pdtFinalList.Columns.Contains("preview_url"))
            {
                AddNewColumn(pdtFinalList, "preview_url");
            }
            if (!pdtFinalList.Columns.Contains("short_url"))
            {
                AddNewColumn(pdtFinalList, "short_url");
            }
            if (!pdtFinalList.Columns.Contains("checkout_user_id"))
            {
                AddNewColumn(pdtFinalList, "checkout_user_id");
            }
            if (!pdtFinalList.Columns.Contains("privacy_type"))
            {
                AddNewColumn(pdtFinalList, "privacy_type");
            }
            if (!pdtFinalList.Columns.Contains("followers_count"))
            {
                AddNewColumn(pdtFinalList, "followers_count");
            }
            if (!pdtFinalList.Columns.Contains("description"))
            {
                AddNewColumn(pdtFinalList, "description");
            }
            if (!pdtFinalList.Columns.Contains("checked_out_at"))
            {
                AddNewColumn(pdtFinalList, "checked_out_at");
            }
            if (!pdtFinalList.Columns.Contains("version_no"))
            {
                AddNewColumn(pdtFinalList, "version_no");
            }
            if (!pdtFinalList.Columns.Contains("is_checkedout"))
            {
                AddNewColumn(pdtFinalList, "is_checkedout");
            }
            if (!pdtFinalList.Columns.Contains("Type"))
            {
                AddNewColumn(pdtFinalList, "Type");
            }
            if (!pdtFinalList.Columns.Contains("doc_type"))
            {
                AddNewColumn(pdtFinalList, "doc_type");
            }
        }

        public void AddNewColumn(DataTable pdtFinalList, string pstrColumnName)
        {
            DataColumn dcNew = new DataColumn(pstrColumnName);
            dcNew.DataType = typeof(string);
            pdtFinalList.Columns.Add(dcNew);
        }

        /// <summary>
        /// To Add Folder ID to an Array
        /// </summary>
        /// <param name="pstrFolderID"></param>
        private void AddFolderID(string pstrFolderID)
        {
            try
            {
                // Keeps marrLastFolderID as the path from the first visited folder to the current
                // one. A new ID is appended. An ID already in the list, compared
                // case-insensitively, drops everything after it. With ["", "12", "34"], visiting
                // "56" gives ["", "12", "34", "56"], and returning to "12" gives ["", "12"].
                if (marrLastFolderID.Count > 0)
                {
                    bool Id = false;
                    int intIndex = 0;
                    for (int i = 0; i < marrLastFolderID.Count; i++)
                    {
                        if (marrLastFolderID[i].ToString().ToUpper() == pstrFolderID.ToUpper())
                        {
                            intIndex = i;
                            Id = true;
                            break;
                        }
                    }
                    if (!Id)
                    {
                        marrLastFolderID.Add(pstrFolderID);
                    }
                    else
                    {
                        marrLastFolderID.RemoveRange(intIndex + 1, marrLastFolderID.Count - intIndex - 1);
                    }
                    // mstrLastFolderIDFromArray becomes the second-to-last entry, which is the
                    // parent of the current folder. With a single entry it becomes that entry. For
                    // ["", "12"] the parent is "".
                    if (marrLastFolderID.Count > 0)
                    {
                        if (marrLastFolderID.Count == 1)
                        {
                            mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                        }
                        else if (Id)
                            mstrLastFolderIDFromArray = marrLastFolderID[marrLastFolderID.Count - 2].ToString();
                        else
                            mstrLastFolderIDFromArray = marrLastFolderID[marrLastFolderID.Count - 2].ToString();
                    }
                    else
                    {
                        marrLastFolderID.Add(pstrFolderID);
                        mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                    }
                }
                else
                {
                    // The first folder visited starts the list and is its own parent.
                    marrLastFolderID.Add(pstrFolderID);
                    mstrLastFolderIDFromArray = marrLastFolderID[0].ToString();
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.cs -  AddFolderID()  " + Ex.Message, LoggingLevel.Level3);
            }
        }

        private void AddFileToDataTable(DataTable pdtFinalDataList, DataTable pdtFileList, int pintIndex, string pstrImageURL)
        {
            // Appends one file row by copying named columns, so the source table must have every
            // one of them. ModifiedDate is a short date from updated_at read as epoch seconds, and
            // FileSize comes from GetFileSize applied to Size.
            pdtFinalDataList.Rows.Add();
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["filename"] = pdtFileList.Rows[pintIndex]["filename"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["conversation_id"] = pdtFileList.Rows[pintIndex]["conversation_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["user_id"] = pdtFileList.Rows[pintIndex]["user_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["mlink"] = pdtFileList.Rows[pintIndex]["mlink"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["id"] = pdtFileList.Rows[pintIndex]["id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ms_response_Id"] = pdtFileList.Rows[pintIndex]["ms_response_Id"];
            int Seconds;
            DateTime DateTimeValue = new DateTime();
            // int.Parse requires updated_at to be a whole number within int range. Anything else
            // throws and ends the try block in GetFinalDataTable.
            Seconds = int.Parse(pdtFileList.Rows[pintIndex]["updated_at"].ToString());
            DateTimeValue = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Seconds);
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["ModifiedDate"] = DateTimeValue.ToShortDateString();
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["updated_at"] = pdtFileList.Rows[pintIndex]["updated_at"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["uploader_name"] = pdtFileList.Rows[pintIndex]["uploader_name"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["FileSize"] = GetFileSize(Convert.ToInt64(pdtFileList.Rows[pintIndex]["Size"]));
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["Size"] = pdtFileList.Rows[pintIndex]["Size"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["tasks_count"] = pdtFileList.Rows[pintIndex]["tasks_count"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["preview_url"] = pstrImageURL;
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["short_url"] = pdtFileList.Rows[pintIndex]["short_url"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["checkout_user_id"] = pdtFileList.Rows[pintIndex]["checkout_user_id"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["privacy_type"] = pdtFileList.Rows[pintIndex]["privacy_type"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["followers_count"] = pdtFileList.Rows[pintIndex]["followers_count"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["description"] = pdtFileList.Rows[pintIndex]["description"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["checked_out_at"] = pdtFileList.Rows[pintIndex]["checked_out_at"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["version_no"] = pdtFileList.Rows[pintIndex]["version_no"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["is_checkedout"] = pdtFileList.Rows[pintIndex]["is_checkedout"];
            pdtFinalDataList.Rows[pdtFinalDataList.Rows.Count - 1]["Type"] = "File";
        }

        /// <summary>
        /// Update the DataTable Columns (Rename + ADD)
        /// </summary>
        /// <param name="pdtFolder">Folder Table</param>
        /// <param name="pdtFiles">File Table</param>
        public void UpdateDtColumns(DataTable pdtFolder, DataTable pdtFiles)
        {
            // Rename folder column to file name coulmn
            if (pdtFolder != null && pdtFolder.Rows.Count > 0)
            {
                // The folder reply names its title column "name". Renaming it to filename lets
                // folder rows and file rows share one column. Tables that are null or have no rows
                // are left unchanged.
                if (pdtFolder.Columns.Contains("name"))
                    pdtFolder.Columns["name"].ColumnName = "filename";
                AddColumnsToDT(true, pdtFolder);
            }
            if (pdtFiles != null && pdtFiles.Rows.Count > 0)
            {
                AddColumnsToDT(false, pdtFiles);
            }
        }

        /// <summary>
        /// To add columns to datatable - If not found
        /// </summary>
        /// <param name="pblnIsFolder"></param>
        /// <param name="pdtDatatable"></param>
        private void AddColumnsToDT(bool pblnIsFolder, DataTable pdtDatatable)
        {
            DataColumn lobjColumn;
            if (!pdtDatatable.Columns.Contains("FileSize"))
            {
                lobjColumn = new DataColumn("FileSize");
                lobjColumn.DataType = typeof(string);
                pdtDatatable.Columns.Add(lobjColumn);
            }
            if (!pdtDatatable.Columns.Contains("ModifiedDate"))
            {
                lobjColumn = new DataColumn("ModifiedDate");
                lobjColumn.DataType = typeof(string);
                pdtDatatable.Columns.Add(lobjColumn);
            }
            if (!pdtDatatable.Columns.Contains("Type"))
            {
                lobjColumn = new DataColumn("Type");
                lobjColumn.DataType = typeof(string);
                pdtDatatable.Columns.Add(lobjColumn);
            }
            // Folder tables get uploader_name, preview_url and mlink, which AddDataToFinalList
            // copies. File tables get is_virtual_folder, which the ".." row sets.
            if (pblnIsFolder)
            {
                if (!pdtDatatable.Columns.Contains("uploader_name"))
                {
                    lobjColumn = new DataColumn("uploader_name");
                    lobjColumn.DataType = typeof(string);
                    pdtDatatable.Columns.Add(lobjColumn);
                }
                if (!pdtDatatable.Columns.Contains("preview_url"))
                {
                    lobjColumn = new DataColumn("preview_url");
                    lobjColumn.DataType = typeof(string);
                    pdtDatatable.Columns.Add(lobjColumn);
                }
                if (!pdtDatatable.Columns.Contains("mlink"))
                {
                    lobjColumn = new DataColumn("mlink");
                    lobjColumn.DataType = typeof(string);
                    pdtDatatable.Columns.Add(lobjColumn);
                }
            }
            else
            {
                if (!pdtDatatable.Columns.Contains("is_virtual_folder"))
                {
                    lobjColumn = new DataColumn("is_virtual_folder");
                    lobjColumn.DataType = typeof(string);
                    pdtDatatable.Columns.Add(lobjColumn);
                }
            }
        }

        /// <summary>
        /// To create an empty list with the required columns (and the folder-up row when not searching)
        /// </summary>
        public DataTable AddColumnsToDtifNull(bool pblnIsSearch, bool pblnIsRefresh)
        {
            // Builds the minimal schema of twelve string columns. It has no Size or FileSize
            // column, so it only ever holds the ".." row or nothing.
            DataTable ldtFinal = new DataTable();
            ldtFinal.Columns.Add(SetNewColumn("filename"));
            ldtFinal.Columns.Add(SetNewColumn("conversation_id"));
            ldtFinal.Columns.Add(SetNewColumn("user_id"));
            ldtFinal.Columns.Add(SetNewColumn("is_virtual_folder"));
            ldtFinal.Columns.Add(SetNewColumn("mlink"));
            ldtFinal.Columns.Add(SetNewColumn("id"));
            ldtFinal.Columns.Add(SetNewColumn("ms_response_Id"));
            ldtFinal.Columns.Add(SetNewColumn("updated_at"));
            ldtFinal.Columns.Add(SetNewColumn("uploader_name"));
            ldtFinal.Columns.Add(SetNewColumn("preview_url"));
            ldtFinal.Columns.Add(SetNewColumn("Type"));
            ldtFinal.Columns.Add(SetNewColumn("ModifiedDate"));
            // Outside searches the ".." row is added with the same parent-ID rules as in
            // GetFinalDataTable, including the refresh lookup in marrLastFolderID.
            if (!pblnIsSearch)
            {
                ldtFinal.Rows.Add();
                ldtFinal.Rows[ldtFinal.Rows.Count - 1]["filename"] = "..";
                if (IsValueInDouble(mstrRelativeFolderPath))
                {
                    if (pblnIsRefresh)
                    {
                        for (int intIndex = 0; intIndex < marrLastFolderID.Count; intIndex++)
                        {
                            if (marrLastFolderID[intIndex].ToString().Trim() == mstrRelativeFolderPath)
                            {
                                ldtFinal.Rows[ldtFinal.Rows.Count - 1]["id"] = marrLastFolderID[intIndex - 1].ToString();
                                break;
                            }
                        }
                    }
                    else
                    {
                        ldtFinal.Rows[ldtFinal.Rows.Count - 1]["id"] = mstrLastFolderIDFromArray;
                    }
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                else
                {
                    ldtFinal.Rows[ldtFinal.Rows.Count - 1]["id"] = "";
                    mstrLastFolderID = mstrRelativeFolderPath;
                }
                ldtFinal.Rows[ldtFinal.Rows.Count - 1]["preview_url"] = "/WelleRen;component/Resources/folder-up.png";
                ldtFinal.Rows[ldtFinal.Rows.Count - 1]["Type"] = "FolderUp";
                ldtFinal.Rows[ldtFinal.Rows.Count - 1]["is_virtual_folder"] = "false";
            }
            return ldtFinal;
        }

        public DataColumn SetNewColumn(string pstrColumnName)
        {
            return new DataColumn(pstrColumnName) { DataType = typeof(string) };
        }

        /// <summary>
        /// Get the XML string from the XMLDocument
        /// </summary>
        /// <param name="xmlDoc">Document of which XML string needs to be retrieved</param>
        /// <returns>Reader over the XML string of the document</returns>
        private StringReader GetXmlString(XmlDocument xmlDoc)
        {
            // Serialises the document to indented XML text and wraps it in a StringReader, the
            // form the DataSet.ReadXml calls in this class take.
            StringWriter lswriter = new StringWriter();
            XmlTextWriter xwriter = new XmlTextWriter(lswriter);
            xwriter.Formatting = System.Xml.Formatting.Indented;
            xmlDoc.WriteTo(xwriter);
            return new StringReader(lswriter.ToString());
        }

        /// <summary>
        /// To get File Size Text to Display
        /// </summary>
        /// <param name="pFileSize"></param>
        /// <returns></returns>
        public string GetFileSize(long pFileSize)
        {
            long FSize = pFileSize;
            try
            {
                // Divides by powers of 1024 and rounds to two decimal places: 1536 gives "1.5 KB",
                // 5242880 gives "5 MB", and 1023 gives "1023 bytes". The decimal separator follows
                // the current culture.
                if (FSize >= Constants.GIGABYTES)
                {
                    double size = Convert.ToDouble(FSize) / Constants.GIGABYTES;
                    return Math.Round(size, 2) + " GB";
                }
                else if (FSize >= Constants.MEGABYTES)
                {
                    double size = Convert.ToDouble(FSize) / Constants.MEGABYTES;
                    return Math.Round(size, 2) + " MB";
                }
                else if (FSize >= Constants.KILOBYTES)
                {
                    double size = Convert.ToDouble(FSize) / Constants.KILOBYTES;
                    return Math.Round(size, 2) + " KB";
                }
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("Connector.GetFileSize_" + Ex.Message, LoggingLevel.Level3);
            }
            // Values under 1 KB, negative sizes and any failure all end here with the raw byte
            // count.
            return FSize + " bytes";
        }

        public byte[] GetBinaryDataFromImage(string pstrDocumentType)
        {
            try
            {
                System.Drawing.Bitmap bitmap = null;
                // Maps a list Type value, in any case, to a bundled bitmap. FolderUp gets the
                // up-folder image, and the folder kinds all get the small folder image. Other
                // values, including OWNED and file types, return null.
                switch (pstrDocumentType.Trim().ToUpper())
                {
                    case "FOLDERUP":
                        bitmap = Resources.folder_up;
                        break;
                    case "FOLDER":
                        bitmap = Resources.folder_small;
                        break;
                    case "CLOUD":
                        bitmap = Resources.folder_small;
                        break;
                    case "SHARED":
                        bitmap = Resources.folder_small;
                        break;
                    case "GROUP":
                        bitmap = Resources.folder_small;
                        break;
                    case "PROJECT":
                        bitmap = Resources.folder_small;
                        break;
                    case "UPLOADED":
                        bitmap = Resources.folder_small;
                        break;
                    case "VIEWED":
                        bitmap = Resources.folder_small;
                        break;
                }
                MemoryStream ms = new MemoryStream();
                if (bitmap != null)
                {
                    // Encodes the bitmap as PNG into a new MemoryStream and returns that stream's
                    // buffer.
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    return ms.GetBuffer();
                }
                return null;
            }
            catch (Exception Ex)
            {
                Helper.WriteToLogFile("ListViewUI.GetBinarydataFromImage_" + Ex.Message, LoggingLevel.Level3);
                return null;
            }
        }

        /// <summary>
        /// To change the Column Data type - convert to Number
        /// </summary>
        /// <param name="pdtFinalList"></param>
        public void UpdateColumnDataType(DataTable pdtFinalList)
        {
            // Replaces the string size column with a Decimal one. Values are copied into a
            // one-column scratch table, the old column is dropped, and a new one is added, which
            // ends up last in the column order.
            DataColumn dtFileSizeColumn;
            DataTable ldtFinalListClone = new DataTable();
            DataColumn dtFileSizeNumeric = new DataColumn("size");
            dtFileSizeNumeric.DataType = typeof(Decimal);
            ldtFinalListClone.Columns.Add(dtFileSizeNumeric);
            for (int i = 0; i < pdtFinalList.Rows.Count; i++)
            {
                ldtFinalListClone.Rows.Add();
                // Blank sizes, as on folder rows and the ".." row, become -1. Every other value
                // must convert to Decimal, or the assignment throws.
                if (pdtFinalList.Rows[i]["size"].ToString().Trim() == string.Empty)
                {
                    ldtFinalListClone.Rows[ldtFinalListClone.Rows.Count - 1]["size"] = -1;
                }
                else
                {
                    ldtFinalListClone.Rows[ldtFinalListClone.Rows.Count - 1]["size"] = pdtFinalList.Rows[i]["size"];
                }
            }

            pdtFinalList.Columns.Remove("size");
            dtFileSizeColumn = new DataColumn("size");
            dtFileSizeColumn.DataType = typeof(Decimal);
            pdtFinalList.Columns.Add(dtFileSizeColumn);
            for (int i = 0; i < ldtFinalListClone.Rows.Count; i++)
            {
                // Rows are matched by index. This works because the scratch table received exactly
                // one row per list row, in the same order.
                pdtFinalList.Rows[i]["size"] = ldtFinalListClone.Rows[i]["size"];
            }
        }

        #endregion

        #endregion
    }
}
