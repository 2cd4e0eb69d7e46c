// Stand-in of the Office host (Word, Excel, PowerPoint): not the real product. Written from the add-ins' calls.
// HostFile is the file behind a stand-in document: read from its path on open, written to a path on save.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.Office
{
    /// <summary>The contents and path of one document of the stand-in host.</summary>
    internal sealed class HostFile
    {
        private string mstrFullName;
        private byte[] mbytContent;

        /// <summary>Reads the file at the path; throws FileNotFoundException as the host does for a missing file.</summary>
        internal static HostFile Open(string pstrPath)
        {
            string lstrFullName = FullPath(pstrPath);
            HostFile lobjFile = new HostFile();
            lobjFile.mbytContent = File.ReadAllBytes(lstrFullName);
            lobjFile.mstrFullName = lstrFullName;
            return lobjFile;
        }

        /// <summary>An untitled document that has no file yet.</summary>
        internal static HostFile CreateNew(string pstrName, byte[] pbytContent)
        {
            HostFile lobjFile = new HostFile();
            lobjFile.mbytContent = pbytContent ?? new byte[0];
            lobjFile.UntitledName = pstrName;
            return lobjFile;
        }

        internal string UntitledName { get; private set; }

        internal byte[] Content
        {
            get { return mbytContent; }
            set { mbytContent = value ?? new byte[0]; }
        }

        /// <summary>True once the document has a file on disk.</summary>
        internal bool HasPath
        {
            get { return mstrFullName != null; }
        }

        internal string FullName
        {
            get { return mstrFullName ?? UntitledName; }
        }

        internal string Name
        {
            get { return mstrFullName == null ? UntitledName : mstrFullName.Substring(LastSeparator(mstrFullName) + 1); }
        }

        /// <summary>The folder of the file; empty while the document was never saved, as in the host.</summary>
        internal string Path
        {
            get { return mstrFullName == null ? string.Empty : Folder(mstrFullName); }
        }

        /// <summary>Writes the contents back to the document's own file.</summary>
        internal void Save()
        {
            if (mstrFullName == null)
            {
                throw new InvalidOperationException("The document '" + UntitledName + "' has no file name; use SaveAs.");
            }
            File.WriteAllBytes(mstrFullName, mbytContent);
        }

        /// <summary>Writes the contents to the path; the document then belongs to that file.</summary>
        internal void SaveAs(string pstrPath)
        {
            string lstrFullName = FullPath(pstrPath);
            string lstrFolder = Folder(lstrFullName);
            if (!string.IsNullOrEmpty(lstrFolder) && !Directory.Exists(lstrFolder))
            {
                throw new DirectoryNotFoundException("The folder '" + lstrFolder + "' does not exist.");
            }
            File.WriteAllBytes(lstrFullName, mbytContent);
            mstrFullName = lstrFullName;
        }

        /// <summary>Writes a copy of the contents to the path without changing the document's own file.</summary>
        internal void ExportTo(string pstrPath)
        {
            File.WriteAllBytes(FullPath(pstrPath), mbytContent);
        }

        /// <summary>
        /// The full name of a file as the host reports it: a rooted path is kept as written (the add-ins
        /// compare it with their own strings, which may use '\' on any system); a relative one is made full.
        /// </summary>
        internal static string FullPath(string pstrPath)
        {
            if (string.IsNullOrEmpty(pstrPath))
            {
                throw new ArgumentException("No file name was given.");
            }
            return System.IO.Path.IsPathRooted(pstrPath) ? pstrPath : System.IO.Path.GetFullPath(pstrPath);
        }

        /// <summary>The folder part of a full name, splitting at '\' or '/'.</summary>
        internal static string Folder(string pstrFullName)
        {
            int lintIndex = LastSeparator(pstrFullName);
            if (lintIndex < 0)
            {
                return string.Empty;
            }
            // A root keeps its separator ("C:\", "/").
            if (lintIndex == 0 || (lintIndex == 2 && pstrFullName[1] == ':'))
            {
                return pstrFullName.Substring(0, lintIndex + 1);
            }
            return pstrFullName.Substring(0, lintIndex);
        }

        private static int LastSeparator(string pstrPath)
        {
            return pstrPath.LastIndexOfAny(new char[] { '\\', '/' });
        }

        /// <summary>Asks the user for a file name with a Save As dialog; null when cancelled.</summary>
        internal static string AskSaveAsPath(string pstrInitialFileName)
        {
            using (SaveFileDialog lobjDialog = new SaveFileDialog())
            {
                if (!string.IsNullOrEmpty(pstrInitialFileName))
                {
                    lobjDialog.FileName = pstrInitialFileName.Substring(LastSeparator(pstrInitialFileName) + 1);
                    string lstrFolder = Folder(pstrInitialFileName);
                    if (!string.IsNullOrEmpty(lstrFolder))
                    {
                        lobjDialog.InitialDirectory = lstrFolder;
                    }
                }
                return lobjDialog.ShowDialog() == DialogResult.OK ? lobjDialog.FileName : null;
            }
        }

        /// <summary>A COM optional argument that was left out (Missing, null) gives the fallback.</summary>
        internal static object Arg(object pobjValue, object pobjDefault)
        {
            if (pobjValue == null || pobjValue is System.Reflection.Missing || pobjValue == Type.Missing)
            {
                return pobjDefault;
            }
            return pobjValue;
        }

        internal static bool ArgBool(object pobjValue, bool pblnDefault)
        {
            object lobjValue = Arg(pobjValue, pblnDefault);
            if (lobjValue is Core.MsoTriState)
            {
                return (Core.MsoTriState)lobjValue == Core.MsoTriState.msoTrue;
            }
            return Convert.ToBoolean(lobjValue);
        }
    }
}
