/*
 * Stand-in for the document server's storage (the real server cannot be had): users, folders,
 * files with their versions, co-authors, comments, co-author sessions and login sessions, held in
 * memory and seeded from a small JSON data file (see docserver-data.json). Every answer the
 * server gives is read from this state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace DocServer
{
    public class ServerUser
    {
        public int ID;
        public string Name;
        public string Email;
        public string Password;
    }

    public class ServerFolder
    {
        public string ID;
        public string Name;
        public string ParentID;
        public int OwnerID;
        public bool IsVirtual;
        public long UpdatedAt;
    }

    public class ServerFile
    {
        public int ID;
        public string FolderID;
        public string FileName;
        public int OwnerID;
        public int UploaderID;
        public string Description;
        public long UpdatedAt;
        /// <summary>Stored bytes per version; version N is Versions[N - 1].</summary>
        public List<byte[]> Versions = new List<byte[]>();
        public int VersionNo { get { return Versions.Count; } }
        public long Size { get { return Versions[Versions.Count - 1].LongLength; } }
    }

    public class ServerCoAuthor
    {
        public int FileID;
        public int UserID;
        public string Role;
    }

    public class ServerComment
    {
        public int ID;
        public int FileID;
        public int UserID;
        public string Body;
        public long CreatedAt;
    }

    /// <summary>Something that happened to a file, reported by check_coauthor_status.</summary>
    public class ServerFileEvent
    {
        public int FileID;
        public int UserID;
        public string Action;
        public int VersionNo;
        public long CreatedAt;
    }

    public class ServerState
    {
        /// <summary>AES key and IV shared with the client's AESCrypto (the login password).</summary>
        private static readonly byte[] AES_KEY = Encoding.UTF8.GetBytes("A1b2C3d4E5f6G7h8I9j0K1l2M3n4O5p6");
        private static readonly byte[] AES_IV = Encoding.UTF8.GetBytes("Q7r8S9t0U1v2W3x4");

        public static readonly string[] WORD_EXTENSIONS = { "doc", "docx", "docm", "dotx", "dotm", "dot", "rtf", "odt" };
        public static readonly string[] POWERPOINT_EXTENSIONS = { "ppt", "pptx", "pptm", "ppsx", "pps", "ppsm", "potx", "pot", "potm", "odp", "ppam", "ppa" };
        public static readonly string[] EXCEL_EXTENSIONS = { "xls", "xlsx", "xl", "xlsm", "xlsb", "xlam", "xltx", "xltm", "xla", "xlt", "xlm", "xlw", "xll", "xlb", "xlk", "ods" };

        public readonly object SyncRoot = new object();
        public List<ServerUser> Users = new List<ServerUser>();
        public List<ServerFolder> Folders = new List<ServerFolder>();
        public List<ServerFile> Files = new List<ServerFile>();
        public List<ServerCoAuthor> CoAuthors = new List<ServerCoAuthor>();
        public List<ServerComment> Comments = new List<ServerComment>();
        public List<ServerFileEvent> Events = new List<ServerFileEvent>();
        /// <summary>File id to the users who have a co-author session open on it.</summary>
        public Dictionary<int, HashSet<int>> ActiveEditors = new Dictionary<int, HashSet<int>>();
        /// <summary>Session cookie value to user id. Sessions do not expire.</summary>
        public Dictionary<string, int> Sessions = new Dictionary<string, int>();
        private int mintNextFileID;
        private int mintNextCommentID;

        public static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>Reads users, folders, files, co-authors and comments from the data file.</summary>
        public static ServerState Load(string pstrDataFile)
        {
            ServerState lobjState = new ServerState();
            JObject lobjData = JObject.Parse(File.ReadAllText(pstrDataFile));
            foreach (JObject u in lobjData["users"] ?? new JArray())
                lobjState.Users.Add(new ServerUser { ID = (int)u["id"], Name = (string)u["name"], Email = (string)u["email"], Password = (string)u["password"] });
            foreach (JObject f in lobjData["folders"] ?? new JArray())
                lobjState.Folders.Add(new ServerFolder
                {
                    ID = (string)f["id"], Name = (string)f["name"], ParentID = (string)f["parent"] ?? string.Empty,
                    OwnerID = (int?)f["owner"] ?? 0, IsVirtual = (bool?)f["virtual"] ?? false, UpdatedAt = (long?)f["updated_at"] ?? Now()
                });
            foreach (JObject f in lobjData["files"] ?? new JArray())
            {
                ServerFile lobjFile = new ServerFile
                {
                    ID = (int)f["id"], FolderID = (string)f["folder"], FileName = (string)f["filename"], OwnerID = (int)f["owner"],
                    Description = (string)f["description"] ?? string.Empty, UpdatedAt = (long?)f["updated_at"] ?? Now()
                };
                lobjFile.UploaderID = lobjFile.OwnerID;
                lobjFile.Versions.Add(Encoding.UTF8.GetBytes((string)f["content"] ?? string.Empty));
                lobjState.Files.Add(lobjFile);
            }
            foreach (JObject c in lobjData["coauthors"] ?? new JArray())
                lobjState.CoAuthors.Add(new ServerCoAuthor { FileID = (int)c["file"], UserID = (int)c["user"], Role = (string)c["role"] ?? "editor" });
            foreach (JObject c in lobjData["comments"] ?? new JArray())
                lobjState.Comments.Add(new ServerComment { ID = (int)c["id"], FileID = (int)c["file"], UserID = (int)c["user"], Body = (string)c["body"], CreatedAt = (long?)c["created_at"] ?? Now() });
            lobjState.mintNextFileID = lobjState.Files.Count == 0 ? 1 : lobjState.Files.Max(x => x.ID) + 1;
            lobjState.mintNextCommentID = lobjState.Comments.Count == 0 ? 1 : lobjState.Comments.Max(x => x.ID) + 1;
            return lobjState;
        }

        #region Users and sessions

        /// <summary>Decrypts the password the client's AESCrypto.Encrypt sent; null if it is not such a text.</summary>
        public static string DecryptPassword(string pstrEncrypted)
        {
            try
            {
                using (Aes lobjAes = Aes.Create())
                {
                    lobjAes.Key = AES_KEY;
                    lobjAes.IV = AES_IV;
                    lobjAes.Mode = CipherMode.CBC;
                    lobjAes.Padding = PaddingMode.PKCS7;
                    byte[] larrCipher = Convert.FromBase64String(pstrEncrypted);
                    using (ICryptoTransform lobjDecryptor = lobjAes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(lobjDecryptor.TransformFinalBlock(larrCipher, 0, larrCipher.Length));
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Checks the user name (the e-mail) and the encrypted password; returns a new session cookie value or null.</summary>
        public string LogIn(string pstrUserName, string pstrEncryptedPassword, out ServerUser pobjUser)
        {
            pobjUser = FindUserByEmail(pstrUserName);
            string lstrPassword = DecryptPassword(pstrEncryptedPassword ?? string.Empty);
            if (pobjUser == null || lstrPassword == null || lstrPassword != pobjUser.Password)
            {
                pobjUser = null;
                return null;
            }
            string lstrSession = Guid.NewGuid().ToString("N");
            Sessions[lstrSession] = pobjUser.ID;
            return lstrSession;
        }

        public ServerUser FindUserByEmail(string pstrEmail)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, (pstrEmail ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public ServerUser FindUser(int pintID)
        {
            return Users.FirstOrDefault(u => u.ID == pintID);
        }

        public ServerUser GetSessionUser(string pstrSession)
        {
            int lintUserID;
            if (pstrSession != null && Sessions.TryGetValue(pstrSession, out lintUserID))
                return FindUser(lintUserID);
            return null;
        }

        #endregion

        #region Folders and files

        public ServerFolder FindFolder(string pstrID)
        {
            return Folders.FirstOrDefault(f => string.Equals(f.ID, pstrID, StringComparison.OrdinalIgnoreCase));
        }

        public ServerFile FindFile(int pintID)
        {
            return Files.FirstOrDefault(f => f.ID == pintID);
        }

        /// <summary>The virtual root (CLOUD, GROUP, PROJECT) a folder lies under.</summary>
        public string GetRootID(string pstrFolderID)
        {
            ServerFolder lobjFolder = FindFolder(pstrFolderID);
            int lintGuard = 0;
            while (lobjFolder != null && !lobjFolder.IsVirtual && lintGuard++ < 100)
                lobjFolder = FindFolder(lobjFolder.ParentID);
            return lobjFolder == null ? string.Empty : lobjFolder.ID;
        }

        /// <summary>A user sees his own folders under CLOUD and every folder under GROUP and PROJECT.</summary>
        public bool CanSeeFolder(ServerUser pobjUser, ServerFolder pobjFolder)
        {
            if (pobjFolder.IsVirtual)
                return true;
            string lstrRoot = GetRootID(pobjFolder.ID);
            if (lstrRoot == "GROUP" || lstrRoot == "PROJECT")
                return true;
            return pobjFolder.OwnerID == pobjUser.ID;
        }

        /// <summary>A user sees a file in a folder he sees, or one he is a co-author of.</summary>
        public bool CanSeeFile(ServerUser pobjUser, ServerFile pobjFile)
        {
            if (pobjFile.OwnerID == pobjUser.ID || IsCoAuthor(pobjFile.ID, pobjUser.ID))
                return true;
            ServerFolder lobjFolder = FindFolder(pobjFile.FolderID);
            return lobjFolder != null && !lobjFolder.IsVirtual && CanSeeFolder(pobjUser, lobjFolder);
        }

        public bool IsCoAuthor(int pintFileID, int pintUserID)
        {
            return CoAuthors.Any(c => c.FileID == pintFileID && c.UserID == pintUserID);
        }

        /// <summary>Sub-folders of a folder that the user sees.</summary>
        public List<ServerFolder> GetChildFolders(ServerUser pobjUser, string pstrFolderID)
        {
            return Folders.Where(f => !f.IsVirtual && string.Equals(f.ParentID, pstrFolderID, StringComparison.OrdinalIgnoreCase) && CanSeeFolder(pobjUser, f)).ToList();
        }

        /// <summary>Files of a folder that the user sees; SHARED holds the files shared with the user.</summary>
        public List<ServerFile> GetFolderFiles(ServerUser pobjUser, string pstrFolderID)
        {
            if (string.Equals(pstrFolderID, "SHARED", StringComparison.OrdinalIgnoreCase))
                return Files.Where(f => f.OwnerID != pobjUser.ID && IsCoAuthor(f.ID, pobjUser.ID)).ToList();
            return Files.Where(f => string.Equals(f.FolderID, pstrFolderID, StringComparison.OrdinalIgnoreCase) && CanSeeFile(pobjUser, f)).ToList();
        }

        /// <summary>True when the file name's extension belongs to the client's filter code (1 Word, 2 PowerPoint, 3 Excel); an empty code lets every file pass.</summary>
        public static bool MatchesFileType(string pstrFileName, string pstrFilter)
        {
            string lstrExtension = Path.GetExtension(pstrFileName ?? string.Empty).TrimStart('.').ToLowerInvariant();
            switch ((pstrFilter ?? string.Empty).Trim())
            {
                case "1": return WORD_EXTENSIONS.Contains(lstrExtension);
                case "2": return POWERPOINT_EXTENSIONS.Contains(lstrExtension);
                case "3": return EXCEL_EXTENSIONS.Contains(lstrExtension);
                default: return true;
            }
        }

        /// <summary>Adds a new file to a folder as version 1.</summary>
        public ServerFile AddFile(ServerUser pobjUser, string pstrFolderID, string pstrFileName, byte[] parrContent)
        {
            ServerFile lobjFile = new ServerFile
            {
                ID = mintNextFileID++, FolderID = pstrFolderID, FileName = pstrFileName, OwnerID = pobjUser.ID,
                UploaderID = pobjUser.ID, Description = string.Empty, UpdatedAt = Now()
            };
            lobjFile.Versions.Add(parrContent);
            Files.Add(lobjFile);
            ServerFolder lobjFolder = FindFolder(pstrFolderID);
            if (lobjFolder != null)
                lobjFolder.UpdatedAt = lobjFile.UpdatedAt;
            return lobjFile;
        }

        /// <summary>Adds a version to a file and tells the co-authors about it.</summary>
        public void AddVersion(ServerUser pobjUser, ServerFile pobjFile, byte[] parrContent)
        {
            pobjFile.Versions.Add(parrContent);
            pobjFile.UpdatedAt = Now();
            pobjFile.UploaderID = pobjUser.ID;
            Events.Add(new ServerFileEvent { FileID = pobjFile.ID, UserID = pobjUser.ID, Action = "EDIT_PUBLISHED", VersionNo = pobjFile.VersionNo, CreatedAt = pobjFile.UpdatedAt });
        }

        /// <summary>Files the user sees whose name holds the text, of the given type.</summary>
        public List<ServerFile> SearchFiles(ServerUser pobjUser, string pstrText, string pstrFilter)
        {
            string lstrText = (pstrText ?? string.Empty).Trim();
            return Files.Where(f => CanSeeFile(pobjUser, f)
                && f.FileName.IndexOf(lstrText, StringComparison.OrdinalIgnoreCase) >= 0
                && MatchesFileType(f.FileName, pstrFilter)).ToList();
        }

        /// <summary>Users whose name or e-mail holds the text.</summary>
        public List<ServerUser> SearchUsers(string pstrText)
        {
            string lstrText = (pstrText ?? string.Empty).Trim();
            if (lstrText == string.Empty)
                return new List<ServerUser>();
            return Users.Where(u => u.Name.IndexOf(lstrText, StringComparison.OrdinalIgnoreCase) >= 0
                || u.Email.IndexOf(lstrText, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        #endregion

        #region Comments

        public ServerComment AddComment(ServerUser pobjUser, ServerFile pobjFile, string pstrBody)
        {
            ServerComment lobjComment = new ServerComment { ID = mintNextCommentID++, FileID = pobjFile.ID, UserID = pobjUser.ID, Body = pstrBody ?? string.Empty, CreatedAt = Now() };
            Comments.Add(lobjComment);
            return lobjComment;
        }

        #endregion

        #region Co-authoring

        public void StartSession(ServerUser pobjUser, ServerFile pobjFile)
        {
            HashSet<int> lobjEditors;
            if (!ActiveEditors.TryGetValue(pobjFile.ID, out lobjEditors))
                ActiveEditors[pobjFile.ID] = lobjEditors = new HashSet<int>();
            if (lobjEditors.Add(pobjUser.ID))
                Events.Add(new ServerFileEvent { FileID = pobjFile.ID, UserID = pobjUser.ID, Action = "EDIT_STARTED", VersionNo = pobjFile.VersionNo, CreatedAt = Now() });
        }

        public void EndSession(ServerUser pobjUser, ServerFile pobjFile)
        {
            HashSet<int> lobjEditors;
            if (ActiveEditors.TryGetValue(pobjFile.ID, out lobjEditors) && lobjEditors.Remove(pobjUser.ID))
                Events.Add(new ServerFileEvent { FileID = pobjFile.ID, UserID = pobjUser.ID, Action = "coauthor_end", VersionNo = pobjFile.VersionNo, CreatedAt = Now() });
        }

        /// <summary>What other users did to the file since the given time.</summary>
        public List<ServerFileEvent> GetEventsSince(ServerUser pobjUser, ServerFile pobjFile, long plngSince)
        {
            return Events.Where(e => e.FileID == pobjFile.ID && e.UserID != pobjUser.ID && e.CreatedAt >= plngSince).ToList();
        }

        #endregion
    }
}
