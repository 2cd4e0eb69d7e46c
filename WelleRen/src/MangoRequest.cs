/*
 * Sends HTTP requests to one request URL and returns the result in one of three forms. GetResponse
 * returns the body as text and captures a session cookie from the first reply. GetResponseStream
 * returns the open response stream, with a status code, a version number parsed from the final URI
 * and the content length. HttpUploadFile streams a local file as multipart form data and reports
 * progress through a BackgroundWorker. All three attach the caller's "name=value" cookie through
 * SetCookie, scoped to the server URL. On a WebException they put the server's error body or the
 * exception text into the caller's string before rethrowing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Utility;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO.Compression;
namespace WelleRen
{
    public class MangoRequest
    {
        #region Private Variables
		/// <summary>
		/// Request methods other than this one get the request text written as a body, so any
		/// non-GET verb is treated like POST.
		/// </summary>
		private const string GET_METHOD="GET";
        private const string POST_METHOD="POST";
        /// <summary>
        /// ReadCookie looks up this header name on the response.
        /// </summary>
        private const string COOKIE_HEADER="Set-Cookie";
        /// <summary>
        /// Only used as the URI the cookie is attached to in SetCookie; requests are always sent to
        /// the request URL, so the cookie goes out only when that URL matches this one's host and
        /// path.
        /// </summary>
        private string mstrServerURL;
        /// <summary>
        /// Every request targets this URL, and the upload loop also passes it to the connection
        /// check.
        /// </summary>
        private string mstrRequestURL;
        #endregion

        #region Public Method
        #region DLL import from WinInet.dll

        
        /// <summary>
        /// Called with flag 1 before each upload chunk, which asks WinInet to attempt a real
        /// connection to the URL; a false result ends the write loop.
        /// </summary>
        [DllImport("wininet.dll")]
        private extern static bool InternetCheckConnection(string url, int flag, int ReservedValue);
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pstrServerURL">FenroDor partner URL</param>
        /// <param name="pstrRequestURL">FenroDor Edit Services URL</param>
        public MangoRequest(string pstrServerURL, string pstrRequestURL)
        {
            // Nothing is validated here, so a null or malformed URL only fails later, in
            // WebRequest.Create or in new Uri inside SetCookie.
            ServerURL=pstrServerURL;
            RequestURL=pstrRequestURL;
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
        /// Sets the security protocol and the server certificate validation callback.
        /// </summary>
        static void SetCertificateValidationCallback()
        {
            // ServicePointManager settings are process-wide, so this protocol choice and the
            // callback below apply to every HttpWebRequest in the application, not just this
            // class's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
            ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
                // A certificate is accepted only when the platform reported no chain, name or
                // availability problem.
                return sslPolicyErrors == SslPolicyErrors.None;
            };
        }
        /// <summary>
        /// To get web response from the specific request URL
        /// </summary>
        /// <param name="pstrRequestMethod">GET OR POST</param>
        /// <param name="pstrRequestText">Query String</param>
        /// <param name="pstrCookie">Cookies</param>
        /// <returns>message</returns>
        public string GetResponse(string pstrRequestMethod, string pstrRequestText, ref string pstrCookie, out string pstrResponse)
        {
            // The body is read fully into this string, and pstrResponse is left empty on success.
            // On failure the error text goes into pstrResponse and the WebException is rethrown,
            // so the caller receives both.
            string strResponseXML = string.Empty;
            HttpWebRequest objWebRequest;
            StreamWriter objWriter = null;
            
            objWebRequest = (HttpWebRequest)WebRequest.Create(RequestURL);
            objWebRequest.Method = pstrRequestMethod;
            // Must equal the bytes actually written: the StreamWriter below encodes as UTF-8
            // without a byte-order mark, so "a=é" counts as 4 bytes, not 3 characters.
            objWebRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
            objWebRequest.ContentType = "application/x-www-form-urlencoded";

            // An empty cookie means no session yet; besides skipping SetCookie, it makes the
            // response step below store the server's cookie back into the ref argument.
            if (pstrCookie != string.Empty)
            {
                SetCookie(objWebRequest, pstrCookie);
            }
            SetCertificateValidationCallback();

            // The framework decompresses gzip or deflate bodies itself, so DecompressStream only
            // has to read plain bytes.
            objWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    objWriter = new StreamWriter(objWebRequest.GetRequestStream());
                    if (objWriter != null)
                        objWriter.Write(pstrRequestText);

                }
                catch (WebException objWEx)
                {
                    if (objWEx.Response != null)
                    {
                        StreamReader objReader = new StreamReader(objWEx.Response.GetResponseStream());
                        pstrResponse = objReader.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = objWEx.ToString();
                    }
                    throw;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Closing the writer also closes the request stream, which completes the body;
                    // this has to happen before GetResponse below sends the request.
                    if (objWriter != null)
                    {
                        objWriter.Flush();
                        objWriter.Close();
                    }
                }
            }

            HttpWebResponse objResponse;
            try
            {
                // HttpWebRequest throws a WebException for error statuses such as 404 or 500, so
                // those arrive in the catch below with the server's body in objWEx.Response.
                objResponse = (HttpWebResponse)objWebRequest.GetResponse();

                if (objWebRequest != null && objWebRequest.HaveResponse && objResponse != null)
                {
                    // A cookie the caller already has is kept even if the server sends a new
                    // Set-Cookie.
                    if (pstrCookie == string.Empty)
                    {
                        pstrCookie = ReadCookie(objResponse);
                    }
                    strResponseXML = DecompressStream(objResponse.GetResponseStream());

                    // A blank body is replaced by the reason phrase, for example "OK", so a
                    // successful call never returns an empty string from here.
                    if (strResponseXML.Trim() == string.Empty)
                    {
                        strResponseXML = objResponse.StatusDescription;
                    }
                }
            }
            catch (WebException objWEx)
            {
                if (objWEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(objWEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = objWEx.ToString();
                }
                throw;
            }

            pstrResponse = string.Empty;
            return strResponseXML;

        }
        /// <summary>
        /// Despite the name, this only reads the already-decompressed stream to its end and decodes
        /// it as UTF-8. Any read or decode error yields an empty string, and the stream is closed
        /// in every case.
        /// </summary>
        private string DecompressStream(Stream pobjResponseStream)
        {
            string result = "";
            try
            {
                using (Stream decompressionStream = pobjResponseStream)
                {
                    byte[] buffer = new byte[4096];
                    using (MemoryStream memory = new MemoryStream())
                    {
                        int count = 0;
                        do
                        {
                            // Read returns 0 only at end of stream; a short read is not treated as
                            // the end.
                            count = decompressionStream.Read(buffer, 0, 4096);
                            if (count > 0)
                            {
                                memory.Write(buffer, 0, count);
                            }
                        }
                        while (count > 0);

                        // Decoding once over the whole buffer keeps multi-byte UTF-8 characters
                        // intact even when they straddle two 4096-byte reads.
                        result = Encoding.UTF8.GetString(memory.ToArray());
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                pobjResponseStream.Close();
            }
            return result;
        }
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus, ref string pstrResponse, out long plngContentLength)
        {
            int intVersion;
            // Same call with the parsed file version discarded.
            return GetResponseStream(pstrRequestMethod, pstrRequestText, pstrCookie, out pintStatus,out intVersion, ref pstrResponse, out plngContentLength);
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
        public Stream GetResponseStream(string pstrRequestMethod, string pstrRequestText, string pstrCookie, out int pintStatus,out int pintCurrentVersion,  ref string pstrResponse, out long plngContentLength)
        {
            // Unlike GetResponse, this sets no content type, no automatic decompression and no
            // certificate settings. It returns the live stream instead of reading it, and reports
            // pintStatus 0 for HTTP 200, 1 for another non-throwing status, and -1 for failure.
            string strResponseXML = string.Empty;
            HttpWebRequest objWebRequest;
            StreamWriter objWriter = null;
            objWebRequest = (HttpWebRequest)WebRequest.Create(RequestURL);
            objWebRequest.Method = pstrRequestMethod;
            objWebRequest.ContentLength = Encoding.UTF8.GetByteCount(pstrRequestText);
            // Int32.MaxValue milliseconds is roughly 24.8 days, which in practice means the
            // request waits as long as the server keeps it open.
            objWebRequest.Timeout = Int32.MaxValue;
                
            if (pstrCookie != string.Empty)
            {
                SetCookie(objWebRequest, pstrCookie);
            }
            if (pstrRequestMethod != GET_METHOD)
            {
                try
                {
                    objWriter = new StreamWriter(objWebRequest.GetRequestStream());
                    if (objWriter != null)
                        objWriter.Write(pstrRequestText);

                }
                catch (WebException objWEx)
                {

                    // Out parameters are written through the caller's variables, so the caller
                    // sees -1 and 0 even though the exception is rethrown.
                    pintStatus = -1;
                    pintCurrentVersion = -1;
                    if (objWEx.Response != null)
                    {
                        StreamReader objReader = new StreamReader(objWEx.Response.GetResponseStream());
                        pstrResponse = objReader.ReadToEnd();
                    }
                    else
                    {
                        pstrResponse = objWEx.ToString();
                    }

                    
                    plngContentLength = 0;
                    throw;
                }
                catch (Exception)
                {
                    // Other write failures are swallowed, and the request still goes on to
                    // GetResponse below.
                    plngContentLength = 0;
                }
                finally
                {
                    if (objWriter != null)
                    {
                        objWriter.Flush();
                        objWriter.Close();
                    }
                }
            }

            HttpWebResponse objResponse;
            try
            {
                if (objWebRequest != null)
                {
                    objResponse = (HttpWebResponse)objWebRequest.GetResponse();
                    if (objWebRequest.HaveResponse && objResponse != null)
                    {
                        
                        if (objResponse.StatusCode == HttpStatusCode.OK)
                        {
                            pintStatus = 0;
                            pintCurrentVersion = -1;
                            string strURI = string.Empty;
                            string[] strParameters;
                            // ResponseUri is the address after any redirects. For
                            // "…?id=7&file_version_no=12" the split yields "file_version_no=12",
                            // which becomes 12; without that parameter the version stays -1.
                            strURI = objResponse.ResponseUri.ToString().Trim();
                            strParameters = (strURI.Split('&'));
                            for (int i = 0; i < strParameters.Length; i++)
                            {
                                if (strParameters[i].Contains("file_version_no="))
                                {
                                    pintCurrentVersion = Convert.ToInt32(strParameters[i].Replace("file_version_no=", ""));
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Statuses that did not throw but are not 200 give status 1 and
                            // version 0, and the stream is still returned.
                            pintStatus = 1;
                            pintCurrentVersion = 0;
                        }
                        // HttpWebResponse reports -1 here when the server sent no Content-Length
                        // header.
                        plngContentLength = objResponse.ContentLength;
                        pstrResponse = string.Empty;
                        // The response object is not closed here; the caller owns the returned
                        // stream and must close it to release the connection.
                        return objResponse.GetResponseStream();
                    }
                }
            }
            catch (WebException objWEx)
            {

                pintStatus = -1;
                pintCurrentVersion = -1;
                if (objWEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(objWEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = objWEx.ToString();
                }

                plngContentLength = 0;
                throw;
            }
            catch (Exception objEx)
            {
                pintStatus = -1;
                pintCurrentVersion = -1;
                pstrResponse = objEx.Message;
                plngContentLength = 0;
                return null;
            } 
            // Reached only when GetResponse produced no usable response object.
            pintCurrentVersion = -1;
            pintStatus = -1;
            plngContentLength = 0;
            return null;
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
        public string HttpUploadFile(string file, string pstrHeaderFileName, string paramName, string contentType, string pstrCookie, ref string pstrResponse, ref BackgroundWorker pobjBackgroundWorker)
        {

            // Sends a first form part, then the file part streamed in chunks, then the closing
            // boundary, in one POST whose total length is computed up front. Cancellation, a lost
            // connection and non-web errors end the upload early, and the server's reply body is
            // returned as text.
            FileStream objInFileStream = null;
            Stream objRequestStream = null;
            String strHtmlContent = String.Empty;
            WebResponse objResponse = null;
            Boolean blnIsConnected = true;
            String strStatus = string.Empty;

            long Current = 0;
            long lngContentLength = 0;
            long[] lngProgress = new long[2];

            HttpWebRequest objRequest = null;

            // The boundary is built from the current tick count in hex, so each call uses a
            // different separator.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");

            Int64 ContentLength = 0;

            // Starts with CRLF so each part delimiter sits on its own line; with a boundary of B
            // characters this is B+6 bytes.
            byte[] boundaryLine = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            string formFieldFormat;
            string formField;
            byte[] data;
            string fileHeaderFormat;
            string fileHeader;

           

            {


                formFieldFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";

                // A fixed form field sent ahead of the file; its name and value are literals.
                formField = string.Format(formFieldFormat, "abc", "abc-val");

                data = Encoding.UTF8.GetBytes(formField);



                fileHeaderFormat = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";

                // The file name shown to the server comes from pstrHeaderFileName, not from the
                // local path in file.
                fileHeader = string.Format(fileHeaderFormat, paramName, pstrHeaderFileName, contentType);

            }
            byte[] header = Encoding.UTF8.GetBytes(fileHeader);





            // The closing delimiter ends with "--" and is B+8 bytes for a boundary of B
            // characters.
            byte[] trailer = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            try
            {

                objInFileStream = new FileStream(file,
                            FileMode.Open,
                            FileAccess.Read);

                // The sum has to match the bytes written exactly, since ContentLength is fixed
                // before writing starts: boundary line, field, boundary line, file header, file
                // bytes and trailer, in that order.
                ContentLength += boundaryLine.Length;
                ContentLength += data.Length;
                ContentLength += boundaryLine.Length;
                ContentLength += header.Length;
                ContentLength += objInFileStream.Length;
                ContentLength += trailer.Length;

                objRequest = (HttpWebRequest)WebRequest.Create(mstrRequestURL);
                objRequest.ContentType = "multipart/form-data; boundary=" +
                                        boundary;
                objRequest.ContentLength = ContentLength;
                objRequest.Method = POST_METHOD;
                objRequest.KeepAlive = true;
                objRequest.Timeout = Int32.MaxValue;

                if (pstrCookie != string.Empty)
                {
                    SetCookie(objRequest, pstrCookie);
                }

                // Writing starts the request; from here on every byte counts against the
                // ContentLength declared above.
                objRequestStream = objRequest.GetRequestStream();
                objRequestStream.WriteTimeout = Int32.MaxValue;
                // Write the values 
                objRequestStream.Write(boundaryLine, 0, boundaryLine.Length);
                objRequestStream.Write(data, 0, data.Length);
                objRequestStream.Write(boundaryLine, 0, boundaryLine.Length);
                objRequestStream.Write(header, 0, header.Length);

                // Write the file 
                int size = 0;
                // Chunk size, and therefore how often cancellation, connectivity and progress are
                // checked, comes from Constants.UPLOAD_PACKET_SIZE.
                byte[] buffer = new byte[Constants.UPLOAD_PACKET_SIZE];
                // This is the whole body length, not the file length, so the percentage uses file
                // bytes over body bytes: 500 bytes of a file in a 1200-byte body reports
                // 100*500/1200 = 41.
                lngContentLength = objRequest.ContentLength;

                // The progress user state holds the total in slot 0 and the file bytes sent so far
                // in slot 1.
                lngProgress[0] = lngContentLength;
                while ((size = objInFileStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    // Cancellation is checked before each chunk and throws a plain Exception, so
                    // it is handled by the general catch and not rethrown.
                    if (!pobjBackgroundWorker.CancellationPending)
                    {

                        // A failed check leaves blnIsConnected false, which skips the trailer
                        // below and raises a WebException instead.
                        blnIsConnected = InternetCheckConnection(mstrRequestURL, 1, 0);
                        if (!blnIsConnected)
                            break;


                        Current = Current + size;
                        objRequestStream.Write(buffer, 0, size);
                        if (Current > lngContentLength)
                            Current = lngContentLength;
                        lngProgress[1] = Current;
                        // Update the DoWork to notify progress with visual elements on the UI thread
                        if (pobjBackgroundWorker.WorkerReportsProgress)
                            pobjBackgroundWorker.ReportProgress(Convert.ToInt32((100 * Current) / lngContentLength), lngProgress);
                    }
                    else
                    {

                        throw new Exception("Operation Cancelled");
                    }
                }

                objInFileStream.Close();
                if (blnIsConnected)
                {
                    objRequestStream.Write(trailer, 0, trailer.Length);
                    objRequestStream.Close();
                }
                else
                {
                    // With no server response attached, the catch below stores the status name
                    // "NameResolutionFailure" in pstrResponse.
                    throw new WebException("Network Error", new Exception("Network Failure"), WebExceptionStatus.NameResolutionFailure, null);
                }

            }
            catch (WebException WEx)
            {

                if (WEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(WEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    // Status.ToString gives the enum name, such as "Timeout" or "RequestCanceled",
                    // which the wrapper compares in upper case.
                    pstrResponse = WEx.Status.ToString();
                }
                throw;
            }
            catch (Exception Ex)
            {
                // Non-web failures such as a missing file or cancellation are kept as the message,
                // and the method still goes on to request the response.
                pstrResponse = Ex.Message;
            }
            finally
            {

                // Closing the request stream completes the upload before GetResponse is called.
                if (objInFileStream != null)
                    objInFileStream.Close();
                if (objRequestStream != null)
                {
                    objRequestStream.Flush();
                    objRequestStream.Close();
                }

            }

            try
            {
                // If the file could not be opened, objRequest is still null here; the exception
                // that follows is absorbed by the general catch, so the method returns an empty
                // string.
                objResponse = objRequest.GetResponse();

                if (objRequest != null && objRequest.HaveResponse && objResponse != null)
                {
                    using (StreamReader objReader = new StreamReader(objResponse.GetResponseStream()))
                    {
                        strHtmlContent = objReader.ReadToEnd();
                        objReader.Close();
                    }
                }
            }
            catch (WebException WEx)
            {
                if (WEx.Response != null)
                {
                    StreamReader objReader = new StreamReader(WEx.Response.GetResponseStream());
                    pstrResponse = objReader.ReadToEnd();
                }
                else
                {
                    pstrResponse = WEx.Status.ToString();
                }
                throw;
            }
            catch (Exception)
            {
            }
            finally
            {
                // The response is always closed, because only its text is handed back.
                if (objResponse != null)
                {
                    objResponse.Close();
                    objResponse = null;
                }
                objRequest = null;
            }
            return strHtmlContent;
        }
        #endregion


        /// <summary>
        /// To set the authentication cookie in request
        /// </summary>
        /// <param name="pobjRequest">HttpWebRequest object</param>
        /// <param name="pstrCookie">FenroDor authentication cookie</param>
        private void SetCookie(HttpWebRequest pobjRequest, string pstrCookie)
        {
            // Splits at the first '=', so "SID=ab=c" gives name "SID" and value "ab=c". Text
            // without '=' makes Substring throw, which is swallowed, and the request then goes out
            // with no cookie.
            try
            {
                CookieContainer objCookieContainer = new CookieContainer();
                // The cookie is bound to ServerURL, and the container sends it only to requests
                // whose URI matches that domain and path.
                objCookieContainer.Add(new Uri(ServerURL),
                    new Cookie(pstrCookie.Substring(0, pstrCookie.IndexOf("=")),
                                            pstrCookie.Substring(pstrCookie.IndexOf("=")+1)));
                pobjRequest.CookieContainer = objCookieContainer;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// To read authentication cookie
        /// </summary>
        /// <param name="pobjResponse">WebResponse object</param>
        /// <returns>FenroDor authentication cookie</returns>
        private string ReadCookie(HttpWebResponse pobjResponse)
        {
            try
            {
                // Keeps only the text before the first ';', so "SID=abc; path=/; HttpOnly" becomes
                // "SID=abc", the form SetCookie expects.
                return pobjResponse.Headers[COOKIE_HEADER].Substring(0, pobjResponse.Headers[COOKIE_HEADER].IndexOf(";")).Trim();
            }
            catch (Exception)
            {
                // A missing header, or one with no ';', makes the expression throw and results in
                // no cookie.
                return string.Empty;
            }
        }
    }
}
