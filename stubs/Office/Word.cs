// Stand-in of the Word host (Microsoft.Office.Interop.Word): not the real product. Written from the add-ins' calls.
// Documents are real files: Documents.Open reads the file, Save/SaveAs write it, and the application's
// events are raised when these methods open, save or close a document.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Tools;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Imitates Word's application, document collection, document, window and dialog objects on
    /// real files: Documents.Open and Add create Document objects, Save and SaveAs write them, and
    /// Close removes them from the collection, with Application raising its events from these
    /// calls. Application keeps one active document, and opening, activating or closing a document
    /// moves it, raising WindowDeactivate, DocumentChange and WindowActivate in that order.
    /// </summary>
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
    public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);
    public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
    public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);
    public delegate void DocumentEvents2_CloseEventHandler();

    /// <summary>The events of Word's application object.</summary>
    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;
    }

    /// <summary>The events of a Word document (Close is also a method of Document, so it is reached through this interface).</summary>
    public interface DocumentEvents2_Event
    {
        event DocumentEvents2_CloseEventHandler Close;
    }

    /// <summary>A document as Word's dispatch interface shows it.</summary>
    [ComImport, Guid("0002096B-0000-0000-C000-000000000046")]
    public interface _Document
    {
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);

        void Activate();

        void Reload();

        void AcceptAllRevisions();

        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);

        string Name { get; }

        Application Application { get; }

        string Path { get; }

        string FullName { get; }

        bool Saved { get; set; }

        bool TrackRevisions { get; set; }

        bool ShowRevisions { get; set; }
    }

    public enum WdWordDialog
    {
        wdDialogFileSaveAs = 84
    }

    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatXPS = 18
    }

    public enum WdSaveOptions
    {
        wdSaveChanges = -1,
        wdDoNotSaveChanges = 0
    }

    public enum WdCompareDestination
    {
        wdCompareDestinationOriginal = 0,
        wdCompareDestinationNew = 2
    }

    public enum WdGranularity
    {
        wdGranularityWordLevel = 1
    }

    public enum WdMergeFormatFrom
    {
        wdMergeFormatFromRevised = 1
    }

    /// <summary>Word: the open documents, their windows and the Save As dialog.</summary>
    public class Application : ApplicationEvents4_Event
    {
        private readonly Documents mobjDocuments;
        private readonly Dialogs mobjDialogs;
        private Document mobjActiveDocument;
        private int mintUntitled;

        public Application()
        {
            mobjDocuments = new Documents(this);
            mobjDialogs = new Dialogs(this);
            ShowWindowsInTaskbar = true;
        }

        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
        public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
        public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
        public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;

        public string Version
        {
            // A fixed version string; Word returns the version of the installed program.
            get { return "14.0"; }
        }

        public bool Visible { get; set; }

        /// <summary>True: every document has its own window (and taskbar entry).</summary>
        public bool ShowWindowsInTaskbar { get; set; }

        public Documents Documents
        {
            get { return mobjDocuments; }
        }

        public Dialogs Dialogs
        {
            get { return mobjDialogs; }
        }

        /// <summary>The active document (the same object every time); throws when none is open, as Word does.</summary>
        public Document ActiveDocument
        {
            get
            {
                if (mobjActiveDocument == null)
                {
                    throw new COMException("This command is not available because no document is open.");
                }
                return mobjActiveDocument;
            }
        }

        public Window ActiveWindow
        {
            get { return mobjActiveDocument == null ? null : mobjActiveDocument.ActiveWindow; }
        }

        /// <summary>
        /// Empty body here, whereas Word brings its application window to the front.
        /// </summary>
        public void Activate()
        {
        }

        /// <summary>
        /// Merges two documents into a new untitled document. The stand-in cannot compare contents:
        /// the new document takes the revised document's contents.
        /// </summary>
        public Document MergeDocuments(Document OriginalDocument, Document RevisedDocument,
            WdCompareDestination Destination, WdGranularity Granularity,
            bool CompareFormatting, bool CompareCaseChanges, bool CompareWhitespace,
            bool CompareTables, bool CompareHeaders, bool CompareFootnotes,
            bool CompareTextboxes, bool CompareFields, bool CompareComments,
            bool CompareMoves, string OriginalAuthor, string RevisedAuthor,
            WdMergeFormatFrom FormatFrom)
        {
            if (OriginalDocument == null || RevisedDocument == null)
            {
                throw new ArgumentNullException(OriginalDocument == null ? "OriginalDocument" : "RevisedDocument");
            }
            byte[] lbytContent = (byte[])RevisedDocument.File.Content.Clone();
            // With wdCompareDestinationOriginal the revised bytes replace the original document's
            // content; Word instead marks the differences as revisions in that document.
            if (Destination == WdCompareDestination.wdCompareDestinationOriginal)
            {
                OriginalDocument.File.Content = lbytContent;
                OriginalDocument.Saved = false;
                return OriginalDocument;
            }
            return mobjDocuments.AddNew(lbytContent, false);
        }

        /// <summary>Closes every document (saving them if SaveChanges says so) and ends the application.</summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // This only closes the open documents, and a DocumentBeforeClose handler may keep any
            // of them open; unlike Word, the application object stays usable afterwards.
            foreach (Document lobjDocument in mobjDocuments.Snapshot())
            {
                object lobjSave = SaveChanges;
                object lobjFormat = OriginalFormat;
                object lobjRoute = RouteDocument;
                lobjDocument.Close(ref lobjSave, ref lobjFormat, ref lobjRoute);
            }
        }

        internal string NextUntitledName()
        {
            mintUntitled++;
            return "Document" + mintUntitled;
        }

        internal void OnOpened(Document pobjDocument, bool pblnIsNew)
        {
            if (pblnIsNew)
            {
                if (NewDocument != null) NewDocument(pobjDocument);
            }
            else
            {
                if (DocumentOpen != null) DocumentOpen(pobjDocument);
            }
            SetActive(pobjDocument);
        }

        internal bool OnBeforeSave(Document pobjDocument, bool pblnSaveAsUI)
        {
            bool lblnCancel = false;
            if (DocumentBeforeSave != null) DocumentBeforeSave(pobjDocument, ref pblnSaveAsUI, ref lblnCancel);
            return !lblnCancel;
        }

        internal bool OnBeforeClose(Document pobjDocument)
        {
            bool lblnCancel = false;
            if (DocumentBeforeClose != null) DocumentBeforeClose(pobjDocument, ref lblnCancel);
            return !lblnCancel;
        }

        internal void OnClosed(Document pobjDocument)
        {
            mobjDocuments.Remove(pobjDocument);
            if (mobjActiveDocument == pobjDocument)
            {
                mobjActiveDocument = null;
                if (WindowDeactivate != null) WindowDeactivate(pobjDocument, pobjDocument.ActiveWindow);
                Document lobjNext = mobjDocuments.Count > 0 ? mobjDocuments.Last : null;
                if (lobjNext != null)
                {
                    SetActive(lobjNext);
                }
                else if (DocumentChange != null)
                {
                    DocumentChange();
                }
            }
        }

        internal void SetActive(Document pobjDocument)
        {
            if (mobjActiveDocument == pobjDocument)
            {
                return;
            }
            Document lobjOld = mobjActiveDocument;
            mobjActiveDocument = pobjDocument;
            if (lobjOld != null && WindowDeactivate != null) WindowDeactivate(lobjOld, lobjOld.ActiveWindow);
            if (DocumentChange != null) DocumentChange();
            if (WindowActivate != null) WindowActivate(pobjDocument, pobjDocument.ActiveWindow);
        }
    }

    /// <summary>The open documents of a Word application.</summary>
    public class Documents : IEnumerable
    {
        private readonly Application mobjApplication;
        private readonly List<Document> mlstDocuments = new List<Document>();

        internal Documents(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public int Count
        {
            get { return mlstDocuments.Count; }
        }

        /// <summary>1-based.</summary>
        public Document this[object Index]
        {
            // Only a number works as an index here; Word also accepts a document name.
            get { return mlstDocuments[Convert.ToInt32(Index) - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return mlstDocuments.ToArray().GetEnumerator();
        }

        /// <summary>Opens the file (reading it), or returns the document already open for it; raises DocumentOpen.</summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            // Only FileName and ReadOnly are read; the other arguments, such as the passwords,
            // Format and Visible, are ignored, while Word applies them.
            string lstrPath = Convert.ToString(HostFile.Arg(FileName, null));
            string lstrFullName = HostFile.FullPath(lstrPath);
            foreach (Document lobjOpen in mlstDocuments)
            {
                if (string.Equals(lobjOpen.FullName, lstrFullName, StringComparison.OrdinalIgnoreCase))
                {
                    mobjApplication.SetActive(lobjOpen);
                    return lobjOpen;
                }
            }
            Document lobjDocument = new Document(mobjApplication, HostFile.Open(lstrPath));
            lobjDocument.ReadOnly = HostFile.ArgBool(ReadOnly, false);
            mlstDocuments.Add(lobjDocument);
            mobjApplication.OnOpened(lobjDocument, false);
            return lobjDocument;
        }

        /// <summary>A new empty document; raises NewDocument.</summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            // Template and the other arguments are ignored; Word bases the new document on a
            // template.
            return AddNew(new byte[0], true);
        }

        internal Document AddNew(byte[] pbytContent, bool pblnRaiseNew)
        {
            Document lobjDocument = new Document(mobjApplication, HostFile.CreateNew(mobjApplication.NextUntitledName(), pbytContent));
            lobjDocument.Saved = pblnRaiseNew;
            mlstDocuments.Add(lobjDocument);
            mobjApplication.OnOpened(lobjDocument, true);
            return lobjDocument;
        }

        internal Document Last
        {
            get { return mlstDocuments[mlstDocuments.Count - 1]; }
        }

        internal List<Document> Snapshot()
        {
            return new List<Document>(mlstDocuments);
        }

        internal void Remove(Document pobjDocument)
        {
            mlstDocuments.Remove(pobjDocument);
        }
    }

    /// <summary>An open Word document backed by its file.</summary>
    public class Document : _Document, DocumentEvents2_Event
    {
        private readonly Application mobjApplication;
        private readonly HostFile mobjFile;
        private readonly Window mobjWindow;
        private bool mblnClosed;

        internal Document(Application pobjApplication, HostFile pobjFile)
        {
            mobjApplication = pobjApplication;
            mobjFile = pobjFile;
            mobjWindow = new Window();
            Saved = true;
        }

        private event DocumentEvents2_CloseEventHandler mobjCloseEvent;

        event DocumentEvents2_CloseEventHandler DocumentEvents2_Event.Close
        {
            add { mobjCloseEvent += value; }
            remove { mobjCloseEvent -= value; }
        }

        internal HostFile File
        {
            get { return mobjFile; }
        }

        internal bool ReadOnly { get; set; }

        public string Name
        {
            get { return mobjFile.Name; }
        }

        public string FullName
        {
            get { return mobjFile.FullName; }
        }

        /// <summary>The folder of the file; empty for a document never saved.</summary>
        public string Path
        {
            get { return mobjFile.Path; }
        }

        public Application Application
        {
            get { return mobjApplication; }
        }

        public Window ActiveWindow
        {
            get { return mobjWindow; }
        }

        public bool Saved { get; set; }

        public bool TrackRevisions { get; set; }

        public bool ShowRevisions { get; set; }

        public void Activate()
        {
            CheckOpen();
            mobjApplication.SetActive(this);
        }

        /// <summary>Reads the document's file again.</summary>
        public void Reload()
        {
            CheckOpen();
            if (mobjFile.HasPath)
            {
                mobjFile.Content = System.IO.File.ReadAllBytes(mobjFile.FullName);
                Saved = true;
            }
        }

        public void AcceptAllRevisions()
        {
            CheckOpen();
            // This only marks the document as changed; Word accepts every tracked change in the
            // text.
            Saved = false;
        }

        /// <summary>Writes the document to its file (asking for a name with the Save As dialog when it has none); raises DocumentBeforeSave.</summary>
        public void Save()
        {
            CheckOpen();
            if (!mobjFile.HasPath)
            {
                object lobjTimeOut = System.Reflection.Missing.Value;
                mobjApplication.Dialogs[WdWordDialog.wdDialogFileSaveAs].Show(ref lobjTimeOut);
                return;
            }
            if (mobjApplication.OnBeforeSave(this, false))
            {
                mobjFile.Save();
                Saved = true;
            }
        }

        /// <summary>Writes the document to FileName (the XPS format writes a copy and keeps the document's own file); raises DocumentBeforeSave.</summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            CheckOpen();
            string lstrPath = Convert.ToString(HostFile.Arg(FileName, mobjFile.FullName));
            object lobjFormat = HostFile.Arg(FileFormat, WdSaveFormat.wdFormatDocument);
            if (!mobjApplication.OnBeforeSave(this, true))
            {
                return;
            }
            if (Convert.ToInt32(lobjFormat) == (int)WdSaveFormat.wdFormatXPS)
            {
                mobjFile.ExportTo(lstrPath);
                return;
            }
            mobjFile.SaveAs(lstrPath);
            Saved = true;
        }

        /// <summary>Closes the document (saving it first when SaveChanges asks); raises DocumentBeforeClose and the document's Close event.</summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (mblnClosed)
            {
                return;
            }
            if (!mobjApplication.OnBeforeClose(this))
            {
                return;
            }
            // A missing SaveChanges means no save here, and wdPromptToSaveChanges is also treated
            // as no save; Word asks the user in both cases.
            object lobjSave = HostFile.Arg(SaveChanges, WdSaveOptions.wdDoNotSaveChanges);
            int lintSave = lobjSave is bool ? ((bool)lobjSave ? -1 : 0) : Convert.ToInt32(lobjSave);
            // A changed document that never had a file is closed without saving here; Word asks
            // for a file name instead.
            if (lintSave == (int)WdSaveOptions.wdSaveChanges && !Saved && mobjFile.HasPath)
            {
                Save();
            }
            mblnClosed = true;
            mobjWindow.IsClosed = true;
            if (mobjCloseEvent != null) mobjCloseEvent();
            mobjApplication.OnClosed(this);
        }

        private void CheckOpen()
        {
            if (mblnClosed)
            {
                throw new COMException("The object has been deleted.");
            }
        }
    }

    /// <summary>The window of a document.</summary>
    public class Window : IHostWindow
    {
        internal Window()
        {
        }

        bool IHostWindow.IsClosed
        {
            get { return IsClosed; }
        }

        internal bool IsClosed { get; set; }
    }

    /// <summary>Word's built-in dialogs by kind.</summary>
    public class Dialogs
    {
        private readonly Application mobjApplication;

        internal Dialogs(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public Dialog this[WdWordDialog Index]
        {
            get { return new Dialog(mobjApplication, Index); }
        }
    }

    /// <summary>A built-in dialog; File Save As asks for a file name and saves the active document there.</summary>
    public class Dialog
    {
        private readonly Application mobjApplication;
        private readonly WdWordDialog mobjType;

        internal Dialog(Application pobjApplication, WdWordDialog pobjType)
        {
            mobjApplication = pobjApplication;
            mobjType = pobjType;
        }

        /// <summary>-1 when the user chose OK, 0 when cancelled.</summary>
        public int Show(ref object TimeOut)
        {
            // Every dialog kind except File Save As returns 0 without showing anything, and
            // TimeOut is ignored; Word shows the dialog.
            if (mobjType != WdWordDialog.wdDialogFileSaveAs)
            {
                return 0;
            }
            Document lobjDocument = mobjApplication.ActiveDocument;
            string lstrPath = HostFile.AskSaveAsPath(lobjDocument.FullName);
            if (lstrPath == null)
            {
                return 0;
            }
            object lobjFileName = lstrPath;
            object lobjMissing = System.Reflection.Missing.Value;
            lobjDocument.SaveAs(ref lobjFileName, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing,
                ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing, ref lobjMissing);
            return -1;
        }
    }
}
