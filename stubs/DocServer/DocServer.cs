/*
 * Stand-in for the document server that WelleRen's Connector and MangoRequest talk to (the real
 * server cannot be had). It listens on http://127.0.0.1:PORT/ and serves every request the client
 * sends, in the form the client sends it and reads the reply:
 *  - JSON calls (MangoRequest.GetResponse) get a gzip-compressed body on success, since the
 *    client asks for gzip; errors come back uncompressed;
 *  - downloads (MangoRequest.GetResponseStream) are redirected once so that the final URL carries
 *    "&file_version_no=N", and are sent uncompressed with a Content-Length;
 *  - uploads (MangoRequest.HttpUploadFile) are multipart and answered with plain JSON
 *    {"status":...,"info":...}, the shape the add-ins parse with the root "UploadError".
 * The session is the cookie "sid" handed out at login (or "sid" in the query, as photo URLs carry it).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public class DocumentServer
    {
        private const string SESSION_COOKIE = "sid";
        /// <summary>A blank 1x1 transparent PNG served as every user's photo.</summary>
        private static readonly byte[] BLANK_PHOTO = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private readonly ServerState mobjState;
        private readonly HttpListener mobjListener = new HttpListener();
        private Thread mobjThread;
        private volatile bool mblnRunning;

        public DocumentServer(string pstrDataFile, int pintPort)
        {
            mobjState = ServerState.Load(pstrDataFile);
            mobjListener.Prefixes.Add("http://127.0.0.1:" + pintPort + "/");
        }

        public void Start()
        {
            mobjListener.Start();
            mblnRunning = true;
            mobjThread = new Thread(ListenLoop) { IsBackground = true, Name = "DocServer" };
            mobjThread.Start();
        }

        public void Stop()
        {
            mblnRunning = false;
            try { mobjListener.Stop(); mobjListener.Close(); } catch (Exception) { }
        }

        private void ListenLoop()
        {
            while (mblnRunning)
            {
                HttpListenerContext lobjContext;
                try
                {
                    lobjContext = mobjListener.GetContext();
                }
                catch (Exception)
                {
                    if (!mblnRunning) return;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(lobjContext));
            }
        }

        #region Request dispatch

        private void Handle(HttpListenerContext pobjContext)
        {
            HttpListenerRequest lobjRequest = pobjContext.Request;
            try
            {
                string lstrRaw = lobjRequest.RawUrl ?? "/";
                int lintQuery = lstrRaw.IndexOf('?');
                string lstrPath = Regex.Replace(lintQuery >= 0 ? lstrRaw.Substring(0, lintQuery) : lstrRaw, "/{2,}", "/");
                Dictionary<string, string> lobjQuery = ParseQuery(lintQuery >= 0 ? lstrRaw.Substring(lintQuery + 1) : string.Empty);
                string lstrMethod = lobjRequest.HttpMethod.ToUpperInvariant();
                string lstrBase = "http://" + lobjRequest.Headers["Host"];
                byte[] larrBody = ReadBody(lobjRequest);
                Match m;

                if (lstrPath == "/" && (lstrMethod == "HEAD" || lstrMethod == "GET"))
                {
                    SendPlain(pobjContext, 200, "Document server stand-in");
                    return;
                }
                if (lstrPath == "/api/login.json" && lstrMethod == "POST")
                {
                    LogIn(pobjContext, larrBody);
                    return;
                }

                lock (mobjState.SyncRoot)
                {
                    ServerUser lobjUser = mobjState.GetSessionUser(GetSession(lobjRequest, lobjQuery));
                    if ((m = Regex.Match(lstrPath, @"^/photos/(\d+)\.png$")).Success && lstrMethod == "GET")
                    {
                        if (lobjUser == null) SendPlain(pobjContext, 401, "{\"info\":\"Not logged in\"}");
                        else SendBytes(pobjContext, 200, "image/png", BLANK_PHOTO);
                        return;
                    }
                    if ((m = Regex.Match(lstrPath, @"^/d/(\d+)(/content)?$")).Success && lstrMethod == "GET")
                    {
                        Download(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), m.Groups[2].Success, lobjQuery, lstrBase);
                        return;
                    }
                    if (lstrPath == "/fu" && lstrMethod == "POST")
                    {
                        Upload(pobjContext, lobjUser, lobjQuery, lobjRequest.ContentType, larrBody);
                        return;
                    }
                    if (lobjUser == null)
                    {
                        SendPlain(pobjContext, 401, "{\"info\":\"Not logged in\"}");
                        return;
                    }
                    if (lstrPath == "/api/folders.json" && lstrMethod == "GET")
                        RootFolders(pobjContext, lobjUser);
                    else if ((m = Regex.Match(lstrPath, @"^/api/folders/([^/]+)/files\.json$")).Success && lstrMethod == "GET")
                        FolderContents(pobjContext, lobjUser, Uri.UnescapeDataString(m.Groups[1].Value), Get(lobjQuery, "filter"), Get(lobjQuery, "include_folders") == "1", lstrBase);
                    else if (lstrPath == "/api/files.json" && lstrMethod == "GET")
                        SearchFiles(pobjContext, lobjUser, Get(lobjQuery, "search"), Get(lobjQuery, "file_type"), lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)\.json$")).Success && lstrMethod == "GET")
                        FileDetails(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/related\.json$")).Success && lstrMethod == "GET")
                        RelatedFiles(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/comments\.json$")).Success && lstrMethod == "GET")
                        ListComments(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/comments\.json$")).Success && lstrMethod == "POST")
                        AddComment(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), larrBody);
                    else if ((m = Regex.Match(lstrPath, @"^/api/comments/(\d+)\.json$")).Success && lstrMethod == "DELETE")
                        DeleteComment(pobjContext, lobjUser, int.Parse(m.Groups[1].Value));
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/file_editors\.json$")).Success && lstrMethod == "GET")
                        ListEditors(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/file_editors\.json$")).Success && lstrMethod == "POST")
                        AddEditors(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), larrBody, lstrBase);
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/file_editors/(\d+)\.json$")).Success && lstrMethod == "DELETE")
                        RemoveEditor(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/coauthor_start\.json$")).Success && lstrMethod == "GET")
                        CoAuthorStart(pobjContext, lobjUser, int.Parse(m.Groups[1].Value));
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/check_coauthor_status\.json$")).Success && lstrMethod == "GET")
                        CoAuthorStatus(pobjContext, lobjUser, int.Parse(m.Groups[1].Value), Get(lobjQuery, "last_poll_time"));
                    else if ((m = Regex.Match(lstrPath, @"^/api/files/(\d+)/coauthor_end\.json$")).Success && lstrMethod == "DELETE")
                        CoAuthorEnd(pobjContext, lobjUser, int.Parse(m.Groups[1].Value));
                    else if (lstrPath == "/autocomplete" && lstrMethod == "GET")
                        AutoComplete(pobjContext, Get(lobjQuery, "q"));
                    else
                        SendPlain(pobjContext, 404, "{\"info\":\"No such request\"}");
                }
            }
            catch (Exception ex)
            {
                try { SendPlain(pobjContext, 500, JsonConvert.SerializeObject(new { info = ex.Message })); } catch (Exception) { }
            }
        }

        #endregion

        #region Handlers

        private void LogIn(HttpListenerContext pobjContext, byte[] parrBody)
        {
            JObject lobjUserJson = null;
            try
            {
                lobjUserJson = JObject.Parse(Encoding.UTF8.GetString(parrBody))["ms_request"]?["user"] as JObject;
            }
            catch (JsonException) { }
            if (lobjUserJson == null)
            {
                SendPlain(pobjContext, 400, "{\"info\":\"Bad login request\"}");
                return;
            }
            ServerUser lobjUser;
            string lstrSession;
            lock (mobjState.SyncRoot)
            {
                lstrSession = mobjState.LogIn((string)lobjUserJson["username"], (string)lobjUserJson["password"], out lobjUser);
            }
            if (lstrSession == null)
            {
                SendPlain(pobjContext, 401, "{\"info\":\"Invalid user name or password\"}");
                return;
            }
            pobjContext.Response.Headers.Add("Set-Cookie", SESSION_COOKIE + "=" + lstrSession + "; path=/");
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null),
                new JProperty("user", new JObject(new JProperty("id", lobjUser.ID), new JProperty("name", lobjUser.Name), new JProperty("email", lobjUser.Email)))));
        }

        private void RootFolders(HttpListenerContext pobjContext, ServerUser pobjUser)
        {
            JArray larrFolders = new JArray(mobjState.Folders.Where(f => f.IsVirtual).Select(f => new JObject(
                new JProperty("id", f.ID), new JProperty("name", f.Name), new JProperty("is_virtual_folder", true),
                new JProperty("updated_at", f.UpdatedAt), new JProperty("user_id", pobjUser.ID))));
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("folders", larrFolders)));
        }

        private void FolderContents(HttpListenerContext pobjContext, ServerUser pobjUser, string pstrFolderID, string pstrFilter, bool pblnIncludeFolders, string pstrBase)
        {
            ServerFolder lobjFolder = mobjState.FindFolder(pstrFolderID);
            if (lobjFolder == null || !mobjState.CanSeeFolder(pobjUser, lobjFolder))
            {
                SendPlain(pobjContext, 404, "{\"info\":\"Folder not found\"}");
                return;
            }
            JArray larrRows = new JArray();
            if (pblnIncludeFolders)
            {
                foreach (ServerFolder f in mobjState.GetChildFolders(pobjUser, lobjFolder.ID))
                    larrRows.Add(FolderRow(f));
            }
            foreach (ServerFile f in mobjState.GetFolderFiles(pobjUser, lobjFolder.ID).Where(x => ServerState.MatchesFileType(x.FileName, pstrFilter)))
                larrRows.Add(FileRow(f, pstrBase));
            SendList(pobjContext, larrRows);
        }

        private void SearchFiles(HttpListenerContext pobjContext, ServerUser pobjUser, string pstrText, string pstrFilter, string pstrBase)
        {
            SendList(pobjContext, new JArray(mobjState.SearchFiles(pobjUser, pstrText, pstrFilter).Select(f => FileRow(f, pstrBase))));
        }

        private void FileDetails(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, string pstrBase)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("file", FileRow(lobjFile, pstrBase))));
        }

        private void RelatedFiles(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, string pstrBase)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            SendList(pobjContext, new JArray(mobjState.Files.Where(f => f.ID != lobjFile.ID && string.Equals(f.FolderID, lobjFile.FolderID, StringComparison.OrdinalIgnoreCase)
                && mobjState.CanSeeFile(pobjUser, f)).Select(f => FileRow(f, pstrBase))));
        }

        private void ListComments(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, string pstrBase)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            JArray larrComments = new JArray(mobjState.Comments.Where(c => c.FileID == lobjFile.ID).OrderBy(c => c.ID).Select(c => new JObject(
                new JProperty("id", c.ID), new JProperty("body", c.Body), new JProperty("created_at", c.CreatedAt),
                new JProperty("user", UserJson(mobjState.FindUser(c.UserID), pstrBase)))));
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("coauthers", larrComments)));
        }

        private void AddComment(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, byte[] parrBody)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            string lstrBody = null;
            try
            {
                lstrBody = (string)JObject.Parse(Encoding.UTF8.GetString(parrBody))["ms_request"]?["comment"]?["body"];
            }
            catch (JsonException) { }
            if (string.IsNullOrWhiteSpace(lstrBody))
            {
                SendPlain(pobjContext, 400, "{\"info\":\"A comment needs a text\"}");
                return;
            }
            ServerComment lobjComment = mobjState.AddComment(pobjUser, lobjFile, lstrBody);
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("comment", new JObject(
                new JProperty("id", lobjComment.ID), new JProperty("body", lobjComment.Body), new JProperty("created_at", lobjComment.CreatedAt)))));
        }

        private void DeleteComment(HttpListenerContext pobjContext, ServerUser pobjUser, int pintCommentID)
        {
            ServerComment lobjComment = mobjState.Comments.FirstOrDefault(c => c.ID == pintCommentID);
            if (lobjComment == null)
            {
                SendPlain(pobjContext, 404, "{\"info\":\"Comment not found\"}");
                return;
            }
            if (lobjComment.UserID != pobjUser.ID)
            {
                SendPlain(pobjContext, 403, "{\"info\":\"Only the author can delete a comment\"}");
                return;
            }
            mobjState.Comments.Remove(lobjComment);
            SendPlain(pobjContext, 200, string.Empty);
        }

        private void ListEditors(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, string pstrBase)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("users", EditorsJson(lobjFile, pstrBase))));
        }

        private void AddEditors(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, byte[] parrBody, string pstrBase)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            JArray larrCoAuthors = null;
            try
            {
                larrCoAuthors = JObject.Parse(Encoding.UTF8.GetString(parrBody))["ms_request"]?["coauthors"] as JArray;
            }
            catch (JsonException) { }
            if (larrCoAuthors == null)
            {
                SendPlain(pobjContext, 400, "{\"info\":\"Bad co-author request\"}");
                return;
            }
            JArray larrNotFound = new JArray();
            foreach (JObject lobjEntry in larrCoAuthors.OfType<JObject>())
            {
                ServerUser lobjNew = lobjEntry["user_id"] != null ? mobjState.FindUser((int)lobjEntry["user_id"]) : mobjState.FindUserByEmail((string)lobjEntry["email_id"]);
                if (lobjNew == null)
                {
                    larrNotFound.Add((string)lobjEntry["email_id"] ?? (string)lobjEntry["user_id"]);
                    continue;
                }
                string lstrRole = (string)lobjEntry["role"] ?? "editor";
                ServerCoAuthor lobjExisting = mobjState.CoAuthors.FirstOrDefault(c => c.FileID == lobjFile.ID && c.UserID == lobjNew.ID);
                if (lobjNew.ID == lobjFile.OwnerID)
                    continue;
                if (lobjExisting != null)
                    lobjExisting.Role = lstrRole;
                else
                    mobjState.CoAuthors.Add(new ServerCoAuthor { FileID = lobjFile.ID, UserID = lobjNew.ID, Role = lstrRole });
            }
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("not_found", string.Join(",", larrNotFound)),
                new JProperty("users", EditorsJson(lobjFile, pstrBase))));
        }

        private void RemoveEditor(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, int pintUserID)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            ServerCoAuthor lobjCoAuthor = mobjState.CoAuthors.FirstOrDefault(c => c.FileID == lobjFile.ID && c.UserID == pintUserID);
            if (lobjCoAuthor == null)
            {
                SendPlain(pobjContext, 404, "{\"info\":\"Not a co-author of this file\"}");
                return;
            }
            mobjState.CoAuthors.Remove(lobjCoAuthor);
            SendPlain(pobjContext, 200, string.Empty);
        }

        private void CoAuthorStart(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            mobjState.StartSession(pobjUser, lobjFile);
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("next_poll_time", ServerState.Now()), new JProperty("version_no", lobjFile.VersionNo)));
        }

        /// <summary>
        /// Reports what other users did to the file since last_poll_time: the rows of "coauthors"
        /// carry user_id, name, action (EDIT_STARTED, EDIT_PUBLISHED, coauthor_end), version_no and
        /// created_at. version_no and updated_at at the top are the file's current ones.
        /// </summary>
        private void CoAuthorStatus(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, string pstrLastPollTime)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            long llngSince;
            if (!long.TryParse((pstrLastPollTime ?? string.Empty).Trim(), out llngSince))
                llngSince = 0;
            long llngNow = ServerState.Now();
            JArray larrEvents = new JArray(mobjState.GetEventsSince(pobjUser, lobjFile, llngSince).Select(e => new JObject(
                new JProperty("user_id", e.UserID), new JProperty("name", mobjState.FindUser(e.UserID).Name), new JProperty("action", e.Action),
                new JProperty("version_no", e.VersionNo), new JProperty("created_at", e.CreatedAt))));
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("next_poll_time", llngNow),
                new JProperty("version_no", lobjFile.VersionNo), new JProperty("updated_at", lobjFile.UpdatedAt), new JProperty("coauthors", larrEvents)));
        }

        private void CoAuthorEnd(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID)
        {
            ServerFile lobjFile = GetVisibleFile(pobjContext, pobjUser, pintFileID);
            if (lobjFile == null) return;
            mobjState.EndSession(pobjUser, lobjFile);
            SendPlain(pobjContext, 200, string.Empty);
        }

        /// <summary>The client wraps this reply itself, so it is a bare array.</summary>
        private void AutoComplete(HttpListenerContext pobjContext, string pstrText)
        {
            SendJson(pobjContext, new JArray(mobjState.SearchUsers(pstrText).Select(u => new JObject(
                new JProperty("id", u.ID), new JProperty("name", u.Name), new JProperty("email", u.Email)))));
        }

        /// <summary>
        /// The short URL (/d/{id}) redirects to /d/{id}/content with the current version as a
        /// later query parameter, which is where the client reads the version from; the content
        /// URL sends the bytes of that version. Errors are a 202 with {"info":...}, which the
        /// client reads as text (root DownloadError).
        /// </summary>
        private void Download(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID, bool pblnContent, Dictionary<string, string> pobjQuery, string pstrBase)
        {
            ServerFile lobjFile = mobjState.FindFile(pintFileID);
            if (pobjUser == null)
            {
                SendPlain(pobjContext, 202, "{\"info\":\"Your session has ended. Please log in again.\"}");
                return;
            }
            if (lobjFile == null || !mobjState.CanSeeFile(pobjUser, lobjFile))
            {
                SendPlain(pobjContext, 202, "{\"info\":\"The file is not available on the server.\"}");
                return;
            }
            if (!pblnContent)
            {
                pobjContext.Response.Redirect(pstrBase + "/d/" + lobjFile.ID + "/content?coauthor=office&file_version_no=" + lobjFile.VersionNo);
                pobjContext.Response.ContentLength64 = 0;
                pobjContext.Response.Close();
                return;
            }
            int lintVersion;
            if (!int.TryParse(Get(pobjQuery, "file_version_no"), out lintVersion) || lintVersion < 1 || lintVersion > lobjFile.VersionNo)
                lintVersion = lobjFile.VersionNo;
            SendBytes(pobjContext, 200, "application/octet-stream", lobjFile.Versions[lintVersion - 1]);
        }

        /// <summary>
        /// New file: folder_id names the folder. New version: replace_attachment_id names the file
        /// and client_version_no must be the file's current version, else status 409.
        /// </summary>
        private void Upload(HttpListenerContext pobjContext, ServerUser pobjUser, Dictionary<string, string> pobjQuery, string pstrContentType, byte[] parrBody)
        {
            if (pobjUser == null)
            {
                SendUploadReply(pobjContext, 401, "Your session has ended. Please log in again.", null);
                return;
            }
            string lstrFileName;
            byte[] larrContent = GetUploadedFile(pstrContentType, parrBody, out lstrFileName);
            if (larrContent == null || string.IsNullOrWhiteSpace(lstrFileName))
            {
                SendUploadReply(pobjContext, 400, "No file was sent.", null);
                return;
            }
            if (Get(pobjQuery, "fileAction") == "upload_new_version")
            {
                int lintFileID;
                ServerFile lobjFile = int.TryParse(Get(pobjQuery, "replace_attachment_id"), out lintFileID) ? mobjState.FindFile(lintFileID) : null;
                if (lobjFile == null || !mobjState.CanSeeFile(pobjUser, lobjFile))
                {
                    SendUploadReply(pobjContext, 404, "The file is not available on the server.", null);
                    return;
                }
                int lintClientVersion;
                if (!int.TryParse(Get(pobjQuery, "client_version_no"), out lintClientVersion) || lintClientVersion != lobjFile.VersionNo)
                {
                    SendUploadReply(pobjContext, 409, "A newer version of " + lobjFile.FileName + " exists on the server.", lobjFile);
                    return;
                }
                mobjState.AddVersion(pobjUser, lobjFile, larrContent);
                SendUploadReply(pobjContext, 200, "A new version of " + lobjFile.FileName + " was published.", lobjFile);
                return;
            }
            ServerFolder lobjFolder = mobjState.FindFolder(Get(pobjQuery, "folder_id"));
            if (lobjFolder == null || !mobjState.CanSeeFolder(pobjUser, lobjFolder) || (lobjFolder.IsVirtual && lobjFolder.ID != "CLOUD"))
            {
                SendUploadReply(pobjContext, 404, "The folder is not available for saving.", null);
                return;
            }
            SendUploadReply(pobjContext, 200, "File uploaded.", mobjState.AddFile(pobjUser, lobjFolder.ID, lstrFileName, larrContent));
        }

        #endregion

        #region JSON rows

        private JObject FolderRow(ServerFolder pobjFolder)
        {
            return new JObject(new JProperty("id", pobjFolder.ID), new JProperty("filename", pobjFolder.Name), new JProperty("is_folder", true),
                new JProperty("is_virtual_folder", false), new JProperty("updated_at", pobjFolder.UpdatedAt), new JProperty("user_id", pobjFolder.OwnerID));
        }

        private JObject FileRow(ServerFile pobjFile, string pstrBase)
        {
            ServerUser lobjUploader = mobjState.FindUser(pobjFile.UploaderID);
            return new JObject(new JProperty("id", pobjFile.ID), new JProperty("filename", pobjFile.FileName), new JProperty("is_folder", false),
                new JProperty("size", pobjFile.Size), new JProperty("updated_at", pobjFile.UpdatedAt), new JProperty("version_no", pobjFile.VersionNo),
                new JProperty("short_url", pstrBase + "/d/" + pobjFile.ID), new JProperty("uploader_name", lobjUploader == null ? string.Empty : lobjUploader.Name),
                new JProperty("description", pobjFile.Description), new JProperty("user_id", pobjFile.OwnerID), new JProperty("folder_id", pobjFile.FolderID));
        }

        private JObject UserJson(ServerUser pobjUser, string pstrBase)
        {
            return new JObject(new JProperty("id", pobjUser.ID), new JProperty("name", pobjUser.Name), new JProperty("email", pobjUser.Email),
                new JProperty("photo", pstrBase + "/photos/" + pobjUser.ID + ".png"));
        }

        /// <summary>The owner first, then the co-authors with their roles.</summary>
        private JArray EditorsJson(ServerFile pobjFile, string pstrBase)
        {
            JArray larrUsers = new JArray();
            JObject lobjOwner = UserJson(mobjState.FindUser(pobjFile.OwnerID), pstrBase);
            lobjOwner.Add("role", "owner");
            larrUsers.Add(lobjOwner);
            foreach (ServerCoAuthor c in mobjState.CoAuthors.Where(x => x.FileID == pobjFile.ID))
            {
                JObject lobjUser = UserJson(mobjState.FindUser(c.UserID), pstrBase);
                lobjUser.Add("role", c.Role);
                larrUsers.Add(lobjUser);
            }
            return larrUsers;
        }

        private static JObject Wrap(params JProperty[] parrProperties)
        {
            return new JObject(new JProperty("ms_response", new JObject(parrProperties)));
        }

        /// <summary>A list of folders and files; an empty one is all scalars with total_count 0, as the client expects.</summary>
        private void SendList(HttpListenerContext pobjContext, JArray parrRows)
        {
            SendJson(pobjContext, Wrap(new JProperty("transaction_id", null), new JProperty("total_count", parrRows.Count), new JProperty("files", parrRows)));
        }

        private ServerFile GetVisibleFile(HttpListenerContext pobjContext, ServerUser pobjUser, int pintFileID)
        {
            ServerFile lobjFile = mobjState.FindFile(pintFileID);
            if (lobjFile == null || !mobjState.CanSeeFile(pobjUser, lobjFile))
            {
                SendPlain(pobjContext, 404, "{\"info\":\"The file is not available on the server.\"}");
                return null;
            }
            return lobjFile;
        }

        #endregion

        #region HTTP helpers

        private static string GetSession(HttpListenerRequest pobjRequest, Dictionary<string, string> pobjQuery)
        {
            string lstrCookies = pobjRequest.Headers["Cookie"] ?? string.Empty;
            foreach (string lstrPart in lstrCookies.Split(';'))
            {
                int lintEq = lstrPart.IndexOf('=');
                if (lintEq > 0 && lstrPart.Substring(0, lintEq).Trim() == SESSION_COOKIE)
                    return lstrPart.Substring(lintEq + 1).Trim().Trim('"');
            }
            return Get(pobjQuery, SESSION_COOKIE);
        }

        private static Dictionary<string, string> ParseQuery(string pstrQuery)
        {
            Dictionary<string, string> lobjQuery = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string lstrPair in pstrQuery.Split('&'))
            {
                if (lstrPair.Length == 0) continue;
                int lintEq = lstrPair.IndexOf('=');
                string lstrName = Uri.UnescapeDataString(lintEq >= 0 ? lstrPair.Substring(0, lintEq) : lstrPair);
                lobjQuery[lstrName] = lintEq >= 0 ? Uri.UnescapeDataString(lstrPair.Substring(lintEq + 1)) : string.Empty;
            }
            return lobjQuery;
        }

        private static string Get(Dictionary<string, string> pobjQuery, string pstrName)
        {
            string lstrValue;
            return pobjQuery.TryGetValue(pstrName, out lstrValue) ? lstrValue : string.Empty;
        }

        private static byte[] ReadBody(HttpListenerRequest pobjRequest)
        {
            if (!pobjRequest.HasEntityBody) return new byte[0];
            using (MemoryStream lobjMemory = new MemoryStream())
            {
                pobjRequest.InputStream.CopyTo(lobjMemory);
                return lobjMemory.ToArray();
            }
        }

        /// <summary>Finds the part named "file" in a multipart/form-data body.</summary>
        private static byte[] GetUploadedFile(string pstrContentType, byte[] parrBody, out string pstrFileName)
        {
            pstrFileName = null;
            Match lobjBoundary = Regex.Match(pstrContentType ?? string.Empty, "boundary=\"?([^\";]+)\"?");
            if (!lobjBoundary.Success) return null;
            byte[] larrDelimiter = Encoding.ASCII.GetBytes("--" + lobjBoundary.Groups[1].Value);
            List<int> lobjPositions = new List<int>();
            for (int i = IndexOf(parrBody, larrDelimiter, 0); i >= 0; i = IndexOf(parrBody, larrDelimiter, i + larrDelimiter.Length))
                lobjPositions.Add(i);
            for (int p = 0; p + 1 < lobjPositions.Count; p++)
            {
                int lintStart = lobjPositions[p] + larrDelimiter.Length + 2;
                int lintEnd = lobjPositions[p + 1] - 2;
                int lintHeaderEnd = IndexOf(parrBody, Encoding.ASCII.GetBytes("\r\n\r\n"), lintStart);
                if (lintHeaderEnd < 0 || lintHeaderEnd > lintEnd) continue;
                string lstrHeaders = Encoding.UTF8.GetString(parrBody, lintStart, lintHeaderEnd - lintStart);
                if (!Regex.IsMatch(lstrHeaders, "name=\"file\"")) continue;
                Match lobjName = Regex.Match(lstrHeaders, "filename=\"([^\"]*)\"");
                pstrFileName = lobjName.Success ? Path.GetFileName(lobjName.Groups[1].Value.Replace('\\', '/')) : null;
                int lintContent = lintHeaderEnd + 4;
                byte[] larrContent = new byte[Math.Max(0, lintEnd - lintContent)];
                Buffer.BlockCopy(parrBody, lintContent, larrContent, 0, larrContent.Length);
                return larrContent;
            }
            return null;
        }

        private static int IndexOf(byte[] parrHaystack, byte[] parrNeedle, int pintStart)
        {
            for (int i = Math.Max(0, pintStart); i <= parrHaystack.Length - parrNeedle.Length; i++)
            {
                int j = 0;
                while (j < parrNeedle.Length && parrHaystack[i + j] == parrNeedle[j]) j++;
                if (j == parrNeedle.Length) return i;
            }
            return -1;
        }

        private void SendUploadReply(HttpListenerContext pobjContext, int pintStatus, string pstrInfo, ServerFile pobjFile)
        {
            JObject lobjReply = new JObject(new JProperty("status", pintStatus), new JProperty("info", pstrInfo));
            if (pobjFile != null)
            {
                lobjReply.Add("id", pobjFile.ID);
                lobjReply.Add("version_no", pobjFile.VersionNo);
            }
            SendPlain(pobjContext, 200, lobjReply.ToString(Formatting.None));
        }

        /// <summary>Success replies of JSON calls: gzip, which the client asks for.</summary>
        private static void SendJson(HttpListenerContext pobjContext, JToken pobjJson)
        {
            byte[] larrPlain = Encoding.UTF8.GetBytes(pobjJson.ToString(Formatting.None));
            using (MemoryStream lobjMemory = new MemoryStream())
            {
                using (GZipStream lobjZip = new GZipStream(lobjMemory, CompressionMode.Compress, true))
                    lobjZip.Write(larrPlain, 0, larrPlain.Length);
                pobjContext.Response.AddHeader("Content-Encoding", "gzip");
                SendBytes(pobjContext, 200, "application/json; charset=utf-8", lobjMemory.ToArray());
            }
        }

        private static void SendPlain(HttpListenerContext pobjContext, int pintStatus, string pstrText)
        {
            SendBytes(pobjContext, pintStatus, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(pstrText));
        }

        private static void SendBytes(HttpListenerContext pobjContext, int pintStatus, string pstrContentType, byte[] parrBytes)
        {
            HttpListenerResponse lobjResponse = pobjContext.Response;
            lobjResponse.StatusCode = pintStatus;
            lobjResponse.ContentType = pstrContentType;
            lobjResponse.ContentLength64 = parrBytes.Length;
            if (pobjContext.Request.HttpMethod != "HEAD")
                lobjResponse.OutputStream.Write(parrBytes, 0, parrBytes.Length);
            lobjResponse.Close();
        }

        #endregion
    }
}
