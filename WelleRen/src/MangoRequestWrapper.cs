/*
 * Wraps each MangoRequest call behind two static flags that every instance shares, and builds a
 * fresh MangoRequest for each call. GetResponse also lets a request through when the network flag
 * is set but online mode is off, provided the request URL contains "coauthor_end". A WebException
 * becomes a message box unless the wrapper was created for a timer request or, in GetResponse, a
 * form name has been set. Most failures then come back as an empty string, the error text or null
 * instead of an exception.
 */
using System;
using System.Net;
using System.IO;
using Utility;
using System.ComponentModel;
using System.Windows.Forms;

namespace WelleRen 
{
    public class MangoRequestWrapper
    {
        /// <summary>
        /// A true value stops WebException handling from showing any message box.
        /// </summary>
        private bool mblnIsTimerRequest;
        /// <summary>
        /// Both flags start false, so every call returns an empty or null result until other code
        /// sets them.
        /// </summary>
        public static bool mblnIsNetWorkConnected = false;
        public static bool mblnIsOnlineMode = false;
        private string mstrServerURL;
        private string mstrRequestURL;
        /// <summary>
        /// Only GetResponse reads this field: a non-empty value hides its error dialogs. The
        /// FormName property has separate storage and is not this field.
        /// </summary>
        public string mstrFormName = string.Empty;

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pstrServerURL">FenroDor partner URL</param>
        /// <param name="pstrRequestURL">FenroDor Edit Services URL</param>
        public MangoRequestWrapper(bool pblnIsTimerRequest, string pstrServerURL, string pstrRequestURL)
        {
            ServerURL = pstrServerURL;
            RequestURL = pstrRequestURL;
            this.mblnIsTimerRequest = pblnIsTimerRequest;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets ServerURL.
        /// </summary>
        /// <value>FenroDor partner URL. This will be used to set to cookies.</value>
        public string ServerURL
        {
            get
            {
                return mstrServerURL;
            }
            set
            {
                mstrServerURL = value;
            }
        }

        public string FormName { get; set; }
        /// <summary>
        /// Gets or sets RequestURL.
        /// </summary>
        /// <value>FenroDor Edit Services URL</value>
        public string RequestURL
        {
            get
            {
                return mstrRequestURL;
            }
            set
            {
                mstrRequestURL = value;
            }
        }

        #endregion

        #region Public Method
     

        /// <summary>
        /// To get web response from the specific request URL
        /// </summary>
        /// <param name="pstrRequestMethod">GET OR POST</param>
        /// <param name="pstrRequestText">Query String</param>
        /// <param name="pstrCookie">Cookies</param>
        /// <returns>message</returns>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie)
        {
            // Receives MangoRequest's error text through the out parameter, so the WebException
            // catch below can return it.
            string strResponse = string.Empty;
            try
            {
                if (MangoRequestWrapper.mblnIsNetWorkConnected && MangoRequestWrapper.mblnIsOnlineMode)
                {
                    MangoRequest objRequest = new MangoRequest(mstrServerURL, mstrRequestURL);
                    return objRequest.GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out strResponse);
                }
                else if (MangoRequestWrapper.mblnIsNetWorkConnected && !MangoRequestWrapper.mblnIsOnlineMode && this.mstrRequestURL.Trim().Contains("coauthor_end"))
                {
                    MangoRequest objRequest = new MangoRequest(mstrServerURL, mstrRequestURL);
                    return objRequest.GetResponse(pstrRequestMethod, pstrRequestText, ref pstrCookie, out strResponse);
                }
                return string.Empty;
            }
            catch (WebException objException)
            {
                if (MangoRequestWrapper.mblnIsNetWorkConnected && !this.mblnIsTimerRequest && mstrFormName == string.Empty)
                {
                    // The status enum name is compared in upper case, so
                    // WebExceptionStatus.Timeout matches "TIMEOUT". Protocol errors such as HTTP
                    // 500 fall to the generic dialog.
                    if (objException.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("Request canceled. Please try again.", "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (objException.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(" An unexpected error has caused your request to fail.  Please try again making sure your credentials and URL are correct.  Please contact support@vendor.example if the failure continues.", "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // Returns the server's error body or the exception text where a successful call
                // would return the body, so callers cannot tell the two apart by type.
                return strResponse;
            }
            catch (Exception objEx)
            {
                // Any other exception is logged at Level3 and turned into an empty string.
                Helper.WriteToLogFile("MangoRequestWrapper.cs - GetResponse " + objEx.Message, LoggingLevel.Level3);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the response for a specific request and returns stream
        /// </summary>
        /// <param name="pstrRequestMethod">GET OR POST</param>
        /// <param name="pstrRequestText">Query String</param>
        /// <param name="pstrCookie">Authetication cookie</param>
        /// <param name="pstrResponse">Ouput error message</param>
        /// <param name="plngContentLength">Content length</param>
        /// <returns></returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int intVersion;
            // Same call with the parsed file version discarded.
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out intVersion, ref pstrResponse, out plngContentLength);
        }

        /// <summary>
        /// Gets the response for a specific request and returns stream
        /// </summary>
        /// <param name="pstrRequestMethod">GET OR POST</param>
        /// <param name="pstrRequestText">Query String</param>
        /// <param name="pstrCookie">Authetication cookie</param>
        /// <param name="pstrResponse">Ouput error message</param>
        /// <param name="plngContentLength">Content length</param>
        /// <returns></returns>
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, out int pintCurrentVersion, ref string pstrResponse, out long plngContentLength)
        {

            try
            {
                if (MangoRequestWrapper.mblnIsNetWorkConnected && MangoRequestWrapper.mblnIsOnlineMode)
                {
                    MangoRequest objRequest = new MangoRequest(mstrServerURL, mstrRequestURL);
                    return objRequest.GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus, out pintCurrentVersion, ref pstrResponse, out plngContentLength);
                }
                else
                {
                    // No request is made while offline or disconnected, and the outputs take the
                    // failure values -1, -1 and 0.
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    plngContentLength = 0;
                    return null;
                }
            }
            catch (WebException objException)
            {
                // Unlike GetResponse, mstrFormName is not checked here, so only timer requests
                // suppress the dialogs.
                if (MangoRequestWrapper.mblnIsNetWorkConnected && !this.mblnIsTimerRequest)
                {

                    if (objException.Status.ToString().ToUpper() == "REQUESTCANCELED")
                    {
                        // A cancelled request propagates to the caller; its status and version
                        // variables already hold -1, written by MangoRequest before it rethrew.
                        throw;
                    }
                    else if (objException.Status.ToString().ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(" An unexpected error has caused your request to fail.  Please try again making sure your credentials and URL are correct.  Please contact support@vendor.example if the failure continues.", "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        
                    }
                }
                pintStatus = -1;
                pintCurrentVersion = -1;
                plngContentLength = 0;
                if (objException.Response != null)
                {
                    // The error response body is returned as a stream, so a non-null result does
                    // not mean success; pintStatus is -1 in that case.
                    return objException.Response.GetResponseStream();
                }
                return null;
            }
        }

        /// <summary>
        /// File upload to FenroDor
        /// </summary>
        /// <param name="file">Full physical path of the file</param>
        /// <param name="pstrHeaderFileName">Actual name of the file to be shown in FenroDor</param>
        /// <param name="paramName">File</param>
        /// <param name="contentType">Content type</param>
        /// <param name="pstrCookie">Authentication cookie</param>
        /// <returns>Upload status</returns>
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Filled through the ref parameter before MangoRequest rethrows, so the catch below
            // can inspect it.
            string strResponse = string.Empty;
            try
            {
                if (MangoRequestWrapper.mblnIsNetWorkConnected && MangoRequestWrapper.mblnIsOnlineMode)
                {
                    MangoRequest objRequest = new MangoRequest(mstrServerURL, mstrRequestURL);
                    return objRequest.HttpUploadFile(file, pstrHeaderFileName, paramName, contentType, pstrCookie, ref strResponse, ref pobjBackgroundWorker);
                }
                // Offline or disconnected, no upload happens and the empty string is returned.
                return strResponse;
            }
            catch (WebException)
            {
                

                if (MangoRequestWrapper.mblnIsNetWorkConnected && !this.mblnIsTimerRequest)
                {

                    // strResponse holds either the WebExceptionStatus name, such as
                    // "RequestCanceled" or "Timeout", or the server's error body, compared here in
                    // upper case.
                    if (strResponse.ToUpper() == "REQUESTCANCELED")
                    {
                        MessageBox.Show("An unknown error has occurred. The file " + pstrHeaderFileName + "' could not be uploaded. Please try again", "Request Canceled", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (strResponse.ToUpper() == "TIMEOUT")
                    {
                        MessageBox.Show("Operation timed out. Please try again.", "Operation Timedout", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else if (strResponse.ToUpper() == "OPERATION CANCELLED")
                    {
                        return string.Empty;
                    }
                    else
                    {
                        MessageBox.Show(" An unexpected error has caused your request to fail.  Please try again making sure your credentials and URL are correct.  Please contact support@vendor.example if the failure continues.", "Unable To Connect", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                // Failures end with the error text returned in place of the server's reply.
                return strResponse;
            }
        }
        #endregion
    }
}
