/*
 * Runs WelleRen's Connector against a local document server, one new server per test. xUnit builds
 * the class again for every test, so the field initializer starts a server on its own port and
 * Dispose stops it. Each test logs in, calls Connector methods the way the add-ins do, and checks
 * the DataTables, reply strings and files that come back. Static state is shared across tests: the
 * Connector site cache, the MangoRequestWrapper online flag, Constants packet sizes and the
 * thread's SynchronizationContext. Tests that change one of these put it back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Utility;
using WelleRen;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WelleRen's Connector, called as the add-ins call it, against the document server
    /// replacement (a fresh one per test). "AppData": the settings and sites files are shared.
    /// </summary>
    [Collection("AppData")]
    public class ConnectorTests : IDisposable
    {
        /// <summary>
        /// Built once per test instance, so each test gets a fresh copy of the shipped data, a new
        /// port and a site name of its own.
        /// </summary>
        private readonly ConnectorFixture mobjServer = new ConnectorFixture();

        public void Dispose()
        {
            // Removes this server's entry from the static site cache before stopping the server,
            // so the next test's fixture starts from an empty listing cache.
            mobjServer.Dispose();
        }

        private Site LogInAnn()
        {
            // The fixture's login reaches the server's /api/login.json and stores the returned
            // cookie on the Site.
            Site lobjSite = mobjServer.LogIn(ConnectorFixture.ANN, ConnectorFixture.ANN_PASSWORD);
            // Fails at login when the cookie isn't a "sid=" session. Otherwise a bad login would
            // only show up later as an empty or wrong listing.
            Assert.StartsWith("sid=", lobjSite.Cookies);
            return lobjSite;
        }

        private static DataRow Row(DataTable pdtList, string pstrFileName)
        {
            // Returns null when no row has that filename, and several tests assert absence that
            // way. When names repeat, the first matching row wins.
            return pdtList.Rows.Cast<DataRow>().FirstOrDefault(r => r["filename"].ToString() == pstrFileName);
        }

        private static string UploadStatus(Connector pobjConnector, string pstrReply)
        {
            // The add-ins read the upload reply as "UploadError" with status and info.
            return pobjConnector.GetDataSetFromJSON(pstrReply, "UploadError").Tables["UploadError"].Rows[0]["status"].ToString();
        }

        private static string TempFile(string pstrName, string pstrText)
        {
            // A new directory for each call lets several tests use the same file name (Plan.docx,
            // Budget.xlsx) without clashing. The file keeps exactly the name it is given.
            string lstrDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lstrDir);
            string lstrPath = Path.Combine(lstrDir, pstrName);
            File.WriteAllText(lstrPath, pstrText);
            return lstrPath;
        }

        /// <summary>A UI thread's context: what a worker posts to it waits for RunPosted while Hold is set, else runs at once.</summary>
        private class UIThread : SynchronizationContext
        {
            /// <summary>
            /// A concurrent queue, because BackgroundWorker threads post into it while the test
            /// thread drains it.
            /// </summary>
            private readonly ConcurrentQueue<Action> mobjPosted = new ConcurrentQueue<Action>();
            /// <summary>
            /// When false, Post runs the callback at once on the posting thread. BackgroundWorker's
            /// progress and completion events then fire on the worker thread itself.
            /// </summary>
            public bool Hold;
            /// <summary>
            /// Lets a test spin until the worker has posted something, such as its completion,
            /// before releasing it.
            /// </summary>
            public int Waiting { get { return mobjPosted.Count; } }
            public override void Post(SendOrPostCallback d, object state) { if (Hold) mobjPosted.Enqueue(() => d(state)); else d(state); }
            /// <summary>
            /// Drains in posting order on the calling thread. This includes anything posted while
            /// the drain runs, since the loop stops only when TryDequeue finds the queue empty.
            /// </summary>
            public void RunPosted() { Action a; while (mobjPosted.TryDequeue(out a)) a(); }
        }

        [Fact]
        public void LogIn_GivesSessionCookieThatOpensTheRoot()
        {
            Site lobjSite = LogInAnn();
            // An empty folder id lists the root. The four rows come from the server's data file,
            // and a cookie that didn't open a session would not list them.
            DataTable ldtRoot = new Connector(lobjSite.URL).GetList(string.Empty, lobjSite.Cookies, "Word", lobjSite.Name, false);
            Assert.Equal(4, ldtRoot.Rows.Count);
        }

        [Fact]
        public void LogIn_WrongPassword_GivesNoSession()
        {
            Site lobjSite = mobjServer.LogIn(ConnectorFixture.ANN, "not-the-password");
            // A rejected login does not throw. Authenticate leaves the cookie empty, and the
            // fixture stores that empty string on the Site.
            Assert.Equal(string.Empty, lobjSite.Cookies);
        }

        [Fact]
        public void OpenDialog_ListsRootAndFolder_WithUpRowSizesDatesAndIcons()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            DataTable ldtRoot = lobjConnector.GetList(string.Empty, lobjSite.Cookies, "Word", lobjSite.Name, false);
            // Single throws when there is no "CLOUD" row or more than one. So the root must hold
            // exactly one such virtual folder.
            DataRow ldrCloud = ldtRoot.Rows.Cast<DataRow>().Single(r => r["id"].ToString() == "CLOUD");
            Assert.Equal("My Files", ldrCloud["filename"]);
            Assert.Equal("true", ldrCloud["is_virtual_folder"]);
            Assert.Equal("/WelleRen;component/Resources/folder_files-in-cloud.png", ldrCloud["preview_url"]);

            DataTable ldtFolder = lobjConnector.GetList("101", lobjSite.Cookies, "Word", lobjSite.Name, false);
            // Row 0 of a folder listing is the ".." entry. Its id is empty here because folder
            // 101's parent is the root.
            Assert.Equal("..", ldtFolder.Rows[0]["filename"]);
            Assert.Equal("FolderUp", ldtFolder.Rows[0]["Type"]);
            Assert.Equal(string.Empty, ldtFolder.Rows[0]["id"]);
            Assert.Equal("Folder", Row(ldtFolder, "Drafts")["Type"]);
            DataRow ldrPlan = Row(ldtFolder, "Plan.docx");
            // The same size appears twice: as display text in FileSize ("18 bytes") and as a
            // decimal in size (18m).
            Assert.Equal("18 bytes", ldrPlan["FileSize"]);
            Assert.Equal(18m, ldrPlan["size"]);
            // The expected text is built with the same Helper.GetDateTime and format, so the check
            // holds whatever the machine's time zone.
            Assert.Equal(Helper.GetDateTime(1700010000).ToString("MMM dd, yyyy"), ldrPlan["ModifiedDate"]);
            // Budget.xlsx sits in folder 101 but is missing from the "Word" listing. The Excel
            // listing in the download test finds it, so listings are filtered by application.
            Assert.Null(Row(ldtFolder, "Budget.xlsx"));

            // Sub-folder: ".." leads back to 101.
            DataTable ldtDrafts = lobjConnector.GetList("102", lobjSite.Cookies, "Word", lobjSite.Name, false);
            // In sub-folder 102 the ".." row carries the parent's id, 101, so going up returns to
            // the folder above.
            Assert.Equal("101", ldtDrafts.Rows[0]["id"]);
            Assert.NotNull(Row(ldtDrafts, "Notes.docx"));

            // Every icon the table names is a resource of WelleRen, and the bitmaps load.
            ResourceSet lobjIcons = new ResourceSet(typeof(Connector).Assembly.GetManifestResourceStream("WelleRen.g.resources"));
            // WPF compiled resources are keyed by lowercase relative path. Each preview_url is a
            // pack URI, so its "/WelleRen;component/" prefix is removed and the rest lowercased
            // before lookup. For example "/WelleRen;component/Resources/folder_files-in-cloud.png"
            // becomes "resources/folder_files-in-cloud.png".
            foreach (DataRow ldrRow in ldtRoot.Rows.Cast<DataRow>().Concat(ldtFolder.Rows.Cast<DataRow>()))
            {
                string lstrIcon = ldrRow["preview_url"].ToString().Replace("/WelleRen;component/", string.Empty).ToLowerInvariant();
                Assert.True(lobjIcons.GetObject(lstrIcon) != null, lstrIcon);
            }
            Assert.NotNull(lobjConnector.GetBinaryDataFromImage("FolderUp"));
        }

        [Fact]
        public void DownloadFile_WritesTheFileAndReadsItsVersion()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            lobjConnector.GetList(string.Empty, lobjSite.Cookies, "Excel", lobjSite.Name, false);
            DataRow ldrBudget = Row(lobjConnector.GetList("101", lobjSite.Cookies, "Excel", lobjSite.Name, false), "Budget.xlsx");
            string lstrLocal = TempFile("Budget.xlsx", string.Empty);
            int lintVersion = 0;
            // InWorker runs the download on a BackgroundWorker and waits for it to finish. An
            // empty result string means success, and the out parameter takes the server's version
            // number.
            string lstrResult = ConnectorFixture.InWorker(w => lobjConnector.DownloadFile(ldrBudget["short_url"].ToString(), lstrLocal, lobjSite.Cookies, out lintVersion, ref w));
            Assert.Equal(string.Empty, lstrResult);
            Assert.Equal(1, lintVersion);
            Assert.Equal("Budget, version one.", File.ReadAllText(lstrLocal));

            // A download that can't be written is no success.
            string lstrNoFolder = Path.Combine(Path.GetDirectoryName(lstrLocal), "gone", "Budget.xlsx");
            // The target's directory "gone" doesn't exist, so the file can't be written. Both the
            // worker overload and the plain overload must report this with a non-empty message.
            Assert.NotEqual(string.Empty, ConnectorFixture.InWorker(w => lobjConnector.DownloadFile(ldrBudget["short_url"].ToString(), lstrNoFolder, lobjSite.Cookies, out lintVersion, ref w)));
            Assert.NotEqual(string.Empty, lobjConnector.DownloadFile(ldrBudget["short_url"].ToString(), lstrNoFolder, lobjSite.Cookies, out lintVersion));

            // A file above 21 MB: no percent reported is below 0.
            Constants.UPLOAD_PACKET_SIZE = 1048576;
            // The file is uploaded first so there is something large to download. The reply's "id"
            // then gives its address.
            string lstrBig = TempFile("Big.xlsx", new string('b', 22000000));
            string lstrReply = ConnectorFixture.InWorker(w => lobjConnector.UploadFile(lstrBig, "101", "Big.xlsx", lobjSite.Cookies, ref w));
            // Builds the download address in the same form as a file's short_url: site URL, "/d/",
            // id (compare "/d/1001" in the file details test).
            string lstrBigURL = lobjSite.URL + "/d/" + lobjConnector.GetDataSetFromJSON(lstrReply, "UploadError").Tables["UploadError"].Rows[0]["id"];
            // Starts at 0 and can only fall through Math.Min, so it stays 0 exactly when no
            // reported percentage was negative.
            int lintLeast = 0;
            SynchronizationContext lobjTestContext = SynchronizationContext.Current;
            // BackgroundWorker posts progress through the context that is current when it starts.
            // With Hold false, every ProgressChanged runs at once on the worker thread, so
            // lintLeast is final before DownloadFile returns.
            SynchronizationContext.SetSynchronizationContext(new UIThread());
            try
            {
                lstrResult = ConnectorFixture.InWorker(w =>
                {
                    // Subscribed inside DoWork, before the download starts, so no progress report
                    // is missed.
                    w.ProgressChanged += (s, e) => lintLeast = Math.Min(lintLeast, e.ProgressPercentage);
                    // Downloads over the same local file that was uploaded, writing the 22,000,000
                    // bytes back in place.
                    return lobjConnector.DownloadFile(lstrBigURL, lstrBig, lobjSite.Cookies, out lintVersion, ref w);
                });
            }
            finally
            {
                // Restored even when an assertion throws, so later tests on this thread don't post
                // to the test's UIThread.
                SynchronizationContext.SetSynchronizationContext(lobjTestContext);
            }
            Assert.Equal(string.Empty, lstrResult);
            Assert.Equal(0, lintLeast);
        }

        [Fact]
        public void UploadFile_NewFileIsListedInTheFolder()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            // The local file name differs from the name given to UploadFile. The listing must show
            // the given name, "Minutes.docx".
            string lstrLocal = TempFile("_18-Dec-2026_Minutes.docx", new string('m', 25000));
            string lstrReply = ConnectorFixture.InWorker(w => lobjConnector.UploadFile(lstrLocal, "102", "Minutes.docx", lobjSite.Cookies, ref w));
            Assert.Equal("200", UploadStatus(lobjConnector, lstrReply));

            lobjConnector.GetList(string.Empty, lobjSite.Cookies, "Word", lobjSite.Name, false);
            lobjConnector.GetList("101", lobjSite.Cookies, "Word", lobjSite.Name, false);
            // Browses root, then 101, then 102, walking down to the new file's folder as a user
            // opening folders would.
            DataRow ldrMinutes = Row(lobjConnector.GetList("102", lobjSite.Cookies, "Word", lobjSite.Name, false), "Minutes.docx");
            // size is compared as a decimal, while version_no is text: a new file starts at
            // version "1".
            Assert.Equal(25000m, ldrMinutes["size"]);
            Assert.Equal("1", ldrMinutes["version_no"]);
        }

        [Fact]
        public void UploadFileNewVersion_Publishes_AndAStaleVersionIsRefusedWith409()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            // The file's details supply its short_url, which is needed for downloading.
            DataTable ldtFile = lobjConnector.GetFileDetails("1003", lobjSite.Cookies).Tables["File"];
            string lstrShortURL = ldtFile.Rows[0]["short_url"].ToString();
            string lstrLocal = TempFile("Pitch.pptx", string.Empty);
            int lintVersion = 0;
            // The download sets lintVersion to the server's current version. The later uploads
            // send it as their base version.
            ConnectorFixture.InWorker(w => lobjConnector.DownloadFile(lstrShortURL, lstrLocal, lobjSite.Cookies, out lintVersion, ref w));
            File.WriteAllText(lstrLocal, "Pitch, version two.");

            string lstrReply = ConnectorFixture.InWorker(w => lobjConnector.UploadFileNewVersion(lstrLocal, "1003", lintVersion.ToString(), "Pitch.pptx", lobjSite.Cookies, ref w));
            Assert.Equal("200", UploadStatus(lobjConnector, lstrReply));
            // The same base version is sent again after it has already been replaced. The server
            // refuses with status 409 instead of overwriting the newer version.
            string lstrStale = ConnectorFixture.InWorker(w => lobjConnector.UploadFileNewVersion(lstrLocal, "1003", lintVersion.ToString(), "Pitch.pptx", lobjSite.Cookies, ref w));
            Assert.Equal("409", UploadStatus(lobjConnector, lstrStale));

            string lstrLatest;
            // DownloadLatestVersion is called with the connector's site and parent-folder fields
            // set, as they are when the add-ins call it.
            lobjConnector.objSite = lobjSite;
            lobjConnector.strParentFolderID = "101";
            // Returns the latest version number, 2 after one publish over version 1, and puts the
            // path of a file holding that version's content in the out parameter.
            Assert.Equal(2, lobjConnector.DownloadLatestVersion(lstrShortURL, "Pitch.pptx", lobjSite.Cookies, out lstrLatest));
            Assert.Equal("Pitch, version two.", File.ReadAllText(lstrLatest));

            // Offline, no merge file is handed back.
            MangoRequestWrapper.mblnIsOnlineMode = false;
            try
            {
                // With the shared static online flag off, the out path is empty. The finally block
                // turns it back on for every later test.
                lobjConnector.DownloadLatestVersion(lstrShortURL, "Pitch.pptx", lobjSite.Cookies, out lstrLatest);
                Assert.Equal(string.Empty, lstrLatest);
            }
            finally
            {
                MangoRequestWrapper.mblnIsOnlineMode = true;
            }
        }

        [Fact]
        public void FileDetails_AndFilesInTheSameFolder()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            string lstrResponse = null;
            // lstrResponse goes in as null and comes back empty when the details request succeeds.
            DataRow ldrFile = lobjConnector.GetFileDetails("1001", lobjSite.Cookies, ref lstrResponse).Tables["File"].Rows[0];
            Assert.Equal(string.Empty, lstrResponse);
            Assert.Equal("Plan.docx", ldrFile["FileName"]);
            // Size arrives here as text ("18"), unlike the decimal size column in folder listings.
            Assert.Equal("18", ldrFile["Size"]);
            Assert.Equal("Quarterly plan", ldrFile["description"]);
            Assert.Equal(lobjSite.URL + "/d/1001", ldrFile["Short_url"]);

            DataTable ldtRelated = lobjConnector.GetRelatedFiles("1001", lobjSite.Cookies, "Word").Tables["files"];
            // The names are sorted before comparing, so the server's order doesn't matter. The
            // file asked about, Plan.docx, is not among them.
            Assert.Equal(new[] { "Budget.xlsx", "Pitch.pptx" }, ldtRelated.Rows.Cast<DataRow>().Select(r => r["filename"].ToString()).OrderBy(s => s));
        }

        [Fact]
        public void Comments_AddListAndDelete()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            // The body contains HTML entity text, which is checked below to come back exactly as
            // sent, with no decoding.
            Assert.NotNull(lobjConnector.AddDocumentComment("1001", "Shall we say &#34;done&#34;?", lobjSite.Cookies));

            DataSet ldsComments = lobjConnector.GetDocumentComments("1001", lobjSite.Cookies);
            // The comments table is named "coauthers", spelled as it stands; author details are in
            // "User".
            DataTable ldtComments = ldsComments.Tables["coauthers"];
            DataTable ldtUsers = ldsComments.Tables["User"];
            // One comment comes from the shipped data and one was just added. The new one is last,
            // at index 1.
            Assert.Equal(2, ldtComments.Rows.Count);
            Assert.Equal("Shall we say &#34;done&#34;?", ldtComments.Rows[1]["body"]);
            // The email is compared without regard to case.
            Assert.Equal(lobjSite.UserID.ToUpper(), ldtUsers.Rows[1]["email"].ToString().ToUpper());

            Assert.Equal("OK", lobjConnector.DeleteDocumentComment(ldtComments.Rows[1]["id"].ToString(), lobjSite.Cookies));
            // After the delete only the comment from the shipped data remains.
            Assert.Single(lobjConnector.GetDocumentComments("1001", lobjSite.Cookies).Tables["coauthers"].Rows.Cast<DataRow>());

            // Quotes, backslashes and line breaks are posted as typed.
            Assert.NotNull(lobjConnector.AddDocumentComment("1001", "Say \"done\"\nin C:\\Plans", lobjSite.Cookies));
            // The string holds a double quote, a line feed and a backslash. All must arrive
            // intact, so the posted JSON has to escape them.
            Assert.Equal("Say \"done\"\nin C:\\Plans", lobjConnector.GetDocumentComments("1001", lobjSite.Cookies).Tables["coauthers"].Rows[1]["body"]);

            // A posted stream request is as long as its UTF-8 bytes.
            int lintStatus;
            long lngSize;
            string lstrMessage = string.Empty;
            // "é" is one char but two UTF-8 bytes, so this body's byte length is one more than its
            // string length. A Content-Length counted in chars would cut the body short. The
            // returned stream is closed at once so the connection is released.
            new MangoRequest(lobjSite.URL, lobjSite.URL + "/api/files/1001/comments.json").GetResponseStream("POST", "{\"ms_request\":{\"comment\":{\"body\":\"Café\"}}}", lobjSite.Cookies, out lintStatus, ref lstrMessage, out lngSize).Close();
            Assert.Equal(0, lintStatus);
            // Index 2, because the list now holds the shipped comment, the escaped comment and
            // this one.
            Assert.Equal("Café", lobjConnector.GetDocumentComments("1001", lobjSite.Cookies).Tables["coauthers"].Rows[2]["body"]);
        }

        [Fact]
        public void GetResponse_ReadsAnUncompressedReply()
        {
            string lstrCookie = string.Empty, lstrMessage;
            // An empty cookie is passed by ref. The root path answers with fixed plain text, which
            // GetResponse must return unchanged.
            Assert.Equal("Document server stand-in", new MangoRequest(mobjServer.URL, mobjServer.URL + "/").GetResponse("GET", string.Empty, ref lstrCookie, out lstrMessage));
        }

        [Fact]
        public void CoAuthorSession_StartStatusListAddRemoveEnd()
        {
            Site lobjAnn = LogInAnn();
            Site lobjBob = mobjServer.LogIn(ConnectorFixture.BOB, ConnectorFixture.BOB_PASSWORD);
            Connector lobjConnector = new Connector(lobjAnn.URL);
            string lstrPollTime;
            // The out value is the poll time that later status checks ask from; an empty value
            // would make those checks meaningless.
            lobjConnector.StartCoAuthor(lobjAnn.URL, "1001", lobjAnn.Cookies, out lstrPollTime);
            Assert.NotEqual(string.Empty, lstrPollTime);

            // Bob edits the file: he opens it and publishes a new version.
            Connector lobjBobConnector = new Connector(lobjBob.URL);
            string lstrBobCopy = TempFile("Plan.docx", string.Empty);
            int lintVersion = 0;
            // The second user downloads to learn the current version and joins the session, then
            // publishes a new version on top of it.
            ConnectorFixture.InWorker(w => lobjBobConnector.DownloadFile(lobjBob.URL + "/d/1001", lstrBobCopy, lobjBob.Cookies, out lintVersion, ref w));
            string lstrBobPollTime;
            lobjBobConnector.StartCoAuthor(lobjBob.URL, "1001", lobjBob.Cookies, out lstrBobPollTime);
            File.WriteAllText(lstrBobCopy, "Plan, Bob's version.");
            ConnectorFixture.InWorker(w => lobjBobConnector.UploadFileNewVersion(lstrBobCopy, "1001", lintVersion.ToString(), "Plan.docx", lobjBob.Cookies, ref w));

            string lstrNextPollTime;
            // Asks for events since the first user's start poll time, so the second user's publish
            // must appear, together with the new version number 2.
            DataSet ldsStatus = lobjConnector.CoAuthorCheckStatus(lobjAnn.URL, "1001", lstrPollTime, lobjAnn.Cookies, out lstrNextPollTime);
            Assert.Equal("2", ldsStatus.Tables["ms_response"].Rows[0]["version_no"]);
            Assert.Contains(ldsStatus.Tables["coauthors"].Rows.Cast<DataRow>(), r => r["action"].ToString() == Constants.EDIT_PUBLISH && r["name"].ToString() == "Bob Example");
            // The poll times are compared as numbers: the next one may equal the previous one but
            // must not go back.
            Assert.True(long.Parse(lstrNextPollTime) >= long.Parse(lstrPollTime));

            // Adds the user with id 3 as an editor. The reply text names the added user.
            Assert.Contains("Cara Sample", lobjConnector.AddCoAuthors("1001", new[] { new CoAuthor(3, "editor") }, lobjAnn.Cookies));
            DataTable ldtEditors = lobjConnector.CoAuthorList(lobjAnn.URL, "1001", lobjAnn.Cookies).Tables["users"];
            // The exact order of the editor list is checked, not just its contents.
            Assert.Equal(new[] { "Ann Example", "Bob Example", "Cara Sample" }, ldtEditors.Rows.Cast<DataRow>().Select(r => r["name"].ToString()));
            Assert.Equal("OK", lobjConnector.RemoveCoAuthor("1001", "3", lobjAnn.Cookies));
            Assert.Equal(2, lobjConnector.CoAuthorList(lobjAnn.URL, "1001", lobjAnn.Cookies).Tables["users"].Rows.Count);

            Assert.NotNull(lobjConnector.EndCoAuthor("1001", lobjAnn.Cookies));
            // The second user asks from their own start poll time, so the first user's ending of
            // the session shows up as a "coauthor_end" action.
            DataSet ldsBobStatus = lobjBobConnector.CoAuthorCheckStatus(lobjBob.URL, "1001", lstrBobPollTime, lobjBob.Cookies, out lstrNextPollTime);
            Assert.Contains(ldsBobStatus.Tables["coauthors"].Rows.Cast<DataRow>(), r => r["action"].ToString() == "coauthor_end" && r["name"].ToString() == "Ann Example");
        }

        [Fact]
        public void Search_UsersAndFiles()
        {
            Site lobjSite = LogInAnn();
            Connector lobjConnector = new Connector(lobjSite.URL);
            DataRow ldrUser = lobjConnector.SearchUsers("bob", lobjSite.Cookies).Tables["users"].Rows[0];
            Assert.Equal("Bob Example", ldrUser["name"]);
            // Convert.ToInt32 makes the check hold whether the id column comes back as a number or
            // as text.
            Assert.Equal(2, Convert.ToInt32(ldrUser["id"]));

            bool lblnFound;
            // "cast" matches inside "Forecast.xlsx". Searches are filtered by application the same
            // way listings are.
            DataTable ldtHits = lobjConnector.GetSearchedFiles("Excel", "cast", lobjSite.Cookies, out lblnFound);
            Assert.True(lblnFound);
            Assert.Equal("Forecast.xlsx", ldtHits.Rows.Cast<DataRow>().Single()["filename"]);
            ldtHits = lobjConnector.GetSearchedFiles("Word", "cast", lobjSite.Cookies, out lblnFound);
            // With no hits the found flag is false and the table is empty, not null.
            Assert.False(lblnFound);
            Assert.Empty(ldtHits.Rows.Cast<DataRow>());
        }

        [Fact]
        public void BackgroundManager_RefreshesAFolderAlreadyCached()
        {
            Site lobjSite = LogInAnn();
            FenroDorSites lobjSites = new FenroDorSites();
            // Registered in the shared sites file for this test and removed in the finally block,
            // so no other test sees the account.
            Assert.True(lobjSites.AddSite(lobjSite));
            try
            {
                Connector lobjConnector = new Connector(lobjSite.URL);
                lobjConnector.GetList(string.Empty, lobjSite.Cookies, "Word", lobjSite.Name, false);
                lobjConnector.GetList("101", lobjSite.Cookies, "Word", lobjSite.Name, false);
                // Folder 102 is listed, and so cached, before the upload. The cache then misses
                // Agenda.docx.
                Assert.Null(Row(lobjConnector.GetList("102", lobjSite.Cookies, "Word", lobjSite.Name, false), "Agenda.docx"));
                string lstrLocal = TempFile("Agenda.docx", "agenda");
                ConnectorFixture.InWorker(w => lobjConnector.UploadFile(lstrLocal, "102", "Agenda.docx", lobjSite.Cookies, ref w));

                DataTable ldtRefreshed = null;
                ManualResetEvent lobjRefreshed = new ManualResetEvent(false);
                BackgroundManager.NotifyRefreshEvent lobjHandler = (s, pstrFolderID, pdtList) =>
                {
                    // Other folders may also be refreshed, so only folder 102's result is kept and
                    // signalled.
                    if (pstrFolderID == "102") { ldtRefreshed = pdtList; lobjRefreshed.Set(); }
                };
                // The background manager is static and shared. The handler is removed in the
                // finally block so it can't fire into a later test.
                Connector.mobjBackgroundManager.RefreshEvent += lobjHandler;
                try
                {
                    // The cached listing comes back at once; the refresh brings the new file.
                    Assert.Null(Row(lobjConnector.GetList("102", lobjSite.Cookies, "Word", lobjSite.Name, false), "Agenda.docx"));
                    // Waits for the background refresh of the stale cached folder. Its table must
                    // contain the uploaded file and keep the ".." row pointing at 101.
                    Assert.True(lobjRefreshed.WaitOne(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    Connector.mobjBackgroundManager.RefreshEvent -= lobjHandler;
                }
                Assert.NotNull(Row(ldtRefreshed, "Agenda.docx"));
                Assert.Equal("101", ldtRefreshed.Rows[0]["id"]);
            }
            finally
            {
                lobjSites.RemoveAccount(lobjSite.URL, lobjSite.UserID);
            }
        }

        [Fact]
        public void BackgroundManager_FetchesARequestQueuedAsTheWorkerFinishes()
        {
            Site lobjSite = LogInAnn();
            FenroDorSites lobjSites = new FenroDorSites();
            Assert.True(lobjSites.AddSite(lobjSite));
            SynchronizationContext lobjTestContext = SynchronizationContext.Current;
            // With Hold set, anything the worker posts, including its completion, waits in the
            // queue until RunPosted.
            UIThread lobjUIThread = new UIThread { Hold = true };
            try
            {
                // The worker finds its queue empty; its completion waits for the busy UI thread.
                SynchronizationContext.SetSynchronizationContext(lobjUIThread);
                // Created while the UIThread is current, so its worker posts completion to that
                // context.
                BackgroundManager lobjManager = new BackgroundManager();
                // Waits until the worker has finished and its completion is queued, so the next
                // request arrives in the gap between the two.
                Assert.True(SpinWait.SpinUntil(() => lobjUIThread.Waiting > 0, TimeSpan.FromSeconds(10)));
                ManualResetEvent lobjRefreshed = new ManualResetEvent(false);
                lobjManager.RefreshEvent += (s, pstrFolderID, pdtList) => lobjRefreshed.Set();
                // Queued after the worker has stopped but before its completion has run. The
                // refresh must still arrive once the held completion runs.
                lobjManager.AddListRequest("101", lobjSite.Cookies, "Word", lobjSite.Name, true);
                // Running the held completion on this thread has to lead to the queued folder
                // being fetched.
                lobjUIThread.RunPosted();
                Assert.True(lobjRefreshed.WaitOne(TimeSpan.FromSeconds(20)));
            }
            finally
            {
                // Puts the test's own context back even when a wait times out.
                SynchronizationContext.SetSynchronizationContext(lobjTestContext);
                lobjSites.RemoveAccount(lobjSite.URL, lobjSite.UserID);
            }
        }
    }
}
