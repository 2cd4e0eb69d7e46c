// Stand-in of the Excel host (Microsoft.Office.Interop.Excel): not the real product. Written from the add-ins' calls.
// Workbooks are real files: Workbooks.Open reads the file, Save/SaveAs write it, and the application's
// events are raised when these methods open, save or close a workbook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);

    /// <summary>The events of Excel's application object.</summary>
    public interface AppEvents_Event
    {
        event AppEvents_NewWorkbookEventHandler NewWorkbook;
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
    }

    public enum XlBuiltInDialog
    {
        xlDialogSaveAs = 5
    }

    public enum XlFixedFormatType
    {
        xlTypeXPS = 1
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3
    }

    public enum XlSearchOrder
    {
        xlByRows = 1,
        xlByColumns = 2
    }

    public enum XlSearchDirection
    {
        xlPrevious = 2
    }

    public enum XlHighlightChangesTime
    {
        xlNotYetReviewed = 3
    }

    /// <summary>Excel: the open workbooks and the Save As dialog.</summary>
    public class Application : AppEvents_Event
    {
        private readonly Workbooks mobjWorkbooks;
        private readonly Dialogs mobjDialogs;
        private Workbook mobjActiveWorkbook;

        public Application()
        {
            mobjWorkbooks = new Workbooks(this);
            mobjDialogs = new Dialogs(this);
        }

        /// <summary>
        /// This stub declares NewWorkbook but never raises it, since it has no way to create a
        /// workbook; Excel raises it whenever a new workbook is made.
        /// </summary>
        public event AppEvents_NewWorkbookEventHandler NewWorkbook;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;

        public string Version
        {
            // This stub always returns "14.0"; Excel gives the version of the running
            // installation.
            get { return "14.0"; }
        }

        /// <summary>
        /// In this stub, setting it only stores the value; in Excel it shows or hides the
        /// application window.
        /// </summary>
        public bool Visible { get; set; }

        public Workbooks Workbooks
        {
            get { return mobjWorkbooks; }
        }

        public Dialogs Dialogs
        {
            get { return mobjDialogs; }
        }

        /// <summary>The active workbook (the same object every time), or null when none is open.</summary>
        public Workbook ActiveWorkbook
        {
            get { return mobjActiveWorkbook; }
        }

        /// <summary>The active cell of the active workbook, or null when no workbook is open.</summary>
        public Range ActiveCell
        {
            get { return mobjActiveWorkbook == null ? null : mobjActiveWorkbook.ActiveCell; }
        }

        /// <summary>Closes every workbook without saving and ends the application.</summary>
        public void Quit()
        {
            // This stub closes each workbook without saving and without asking; Excel asks whether
            // to save changed workbooks unless alerts are turned off.
            foreach (Workbook lobjWorkbook in mobjWorkbooks.Snapshot())
            {
                lobjWorkbook.Close(false);
            }
        }

        internal void OnOpened(Workbook pobjWorkbook)
        {
            if (WorkbookOpen != null) WorkbookOpen(pobjWorkbook);
            SetActive(pobjWorkbook);
        }

        internal bool OnBeforeSave(Workbook pobjWorkbook, bool pblnSaveAsUI)
        {
            bool lblnCancel = false;
            if (WorkbookBeforeSave != null) WorkbookBeforeSave(pobjWorkbook, pblnSaveAsUI, ref lblnCancel);
            return !lblnCancel;
        }

        internal bool OnBeforeClose(Workbook pobjWorkbook)
        {
            bool lblnCancel = false;
            if (WorkbookBeforeClose != null) WorkbookBeforeClose(pobjWorkbook, ref lblnCancel);
            return !lblnCancel;
        }

        internal void OnClosed(Workbook pobjWorkbook)
        {
            mobjWorkbooks.Remove(pobjWorkbook);
            if (mobjActiveWorkbook == pobjWorkbook)
            {
                mobjActiveWorkbook = null;
                if (WorkbookDeactivate != null) WorkbookDeactivate(pobjWorkbook);
                if (mobjWorkbooks.Count > 0)
                {
                    SetActive(mobjWorkbooks[mobjWorkbooks.Count]);
                }
            }
        }

        internal void SetActive(Workbook pobjWorkbook)
        {
            if (mobjActiveWorkbook == pobjWorkbook)
            {
                return;
            }
            Workbook lobjOld = mobjActiveWorkbook;
            mobjActiveWorkbook = pobjWorkbook;
            if (lobjOld != null && WorkbookDeactivate != null) WorkbookDeactivate(lobjOld);
            if (WorkbookActivate != null) WorkbookActivate(pobjWorkbook);
        }
    }

    /// <summary>The open workbooks of an Excel application.</summary>
    public class Workbooks
    {
        private readonly Application mobjApplication;
        private readonly List<Workbook> mlstWorkbooks = new List<Workbook>();

        internal Workbooks(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public int Count
        {
            get { return mlstWorkbooks.Count; }
        }

        /// <summary>1-based.</summary>
        public Workbook this[object Index]
        {
            // This stub accepts only a number; a workbook name, which Excel also accepts, makes
            // Convert.ToInt32 throw.
            get { return mlstWorkbooks[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>Opens the file (reading it), or returns the workbook already open for it; raises WorkbookOpen.</summary>
        public Workbook Open(string Filename, [Optional] object UpdateLinks, [Optional] object ReadOnly,
            [Optional] object Format, [Optional] object Password, [Optional] object WriteResPassword,
            [Optional] object IgnoreReadOnlyRecommended, [Optional] object Origin, [Optional] object Delimiter,
            [Optional] object Editable, [Optional] object Notify, [Optional] object Converter,
            [Optional] object AddToMru, [Optional] object Local, [Optional] object CorruptLoad)
        {
            // This stub ignores every optional argument, ReadOnly and Password among them; Excel
            // applies them.
            string lstrFullName = HostFile.FullPath(Filename);
            foreach (Workbook lobjOpen in mlstWorkbooks)
            {
                if (string.Equals(lobjOpen.FullName, lstrFullName, StringComparison.OrdinalIgnoreCase))
                {
                    mobjApplication.SetActive(lobjOpen);
                    return lobjOpen;
                }
            }
            Workbook lobjWorkbook = new Workbook(mobjApplication, HostFile.Open(Filename));
            mlstWorkbooks.Add(lobjWorkbook);
            mobjApplication.OnOpened(lobjWorkbook);
            return lobjWorkbook;
        }

        internal List<Workbook> Snapshot()
        {
            return new List<Workbook>(mlstWorkbooks);
        }

        internal void Remove(Workbook pobjWorkbook)
        {
            mlstWorkbooks.Remove(pobjWorkbook);
        }
    }

    /// <summary>An open workbook backed by its file.</summary>
    public class Workbook
    {
        private readonly Application mobjApplication;
        private readonly HostFile mobjFile;
        private readonly Range mobjActiveCell;
        private bool mblnClosed;

        internal Workbook(Application pobjApplication, HostFile pobjFile)
        {
            mobjApplication = pobjApplication;
            mobjFile = pobjFile;
            // In this stub the active cell stays at row 1, column 1 for the life of the workbook;
            // in Excel it follows the selection.
            mobjActiveCell = new Range(this, 1, 1);
            Saved = true;
        }

        public Application Application
        {
            get { return mobjApplication; }
        }

        public string Name
        {
            get { return mobjFile.Name; }
        }

        public string FullName
        {
            get { return mobjFile.FullName; }
        }

        /// <summary>The folder of the file; empty for a workbook never saved.</summary>
        public string Path
        {
            get { return mobjFile.Path; }
        }

        public bool Saved { get; set; }

        /// <summary>True while the workbook is shared (saved with xlShared).</summary>
        public bool MultiUserEditing { get; private set; }

        public bool CheckCompatibility { get; set; }

        public bool HighlightChangesOnScreen { get; set; }

        public bool RemovePersonalInformation { get; set; }

        internal Range ActiveCell
        {
            get { return mobjActiveCell; }
        }

        public void Activate()
        {
            CheckOpen();
            mobjApplication.SetActive(this);
        }

        /// <summary>Writes the workbook to its file (asking for a name when it has none); raises WorkbookBeforeSave.</summary>
        public void Save()
        {
            CheckOpen();
            if (!mobjFile.HasPath)
            {
                mobjApplication.Dialogs[XlBuiltInDialog.xlDialogSaveAs].Show();
                return;
            }
            if (mobjApplication.OnBeforeSave(this, false))
            {
                mobjFile.Save();
                Saved = true;
            }
        }

        /// <summary>Writes the workbook to Filename; xlShared / xlExclusive share or unshare it. Raises WorkbookBeforeSave.</summary>
        public void SaveAs([Optional] object Filename, [Optional] object FileFormat, [Optional] object Password,
            [Optional] object WriteResPassword, [Optional] object ReadOnlyRecommended, [Optional] object CreateBackup,
            [Optional] XlSaveAsAccessMode AccessMode, [Optional] object ConflictResolution,
            [Optional] object AddToMru, [Optional] object TextCodepage, [Optional] object TextVisualLayout,
            [Optional] object Local)
        {
            CheckOpen();
            // This stub uses only Filename and AccessMode; FileFormat, Password and the other
            // arguments, which Excel applies, are ignored.
            string lstrPath = Convert.ToString(HostFile.Arg(Filename, mobjFile.FullName));
            if (!mobjApplication.OnBeforeSave(this, true))
            {
                return;
            }
            mobjFile.SaveAs(lstrPath);
            if (AccessMode == XlSaveAsAccessMode.xlShared)
            {
                MultiUserEditing = true;
            }
            else if (AccessMode == XlSaveAsAccessMode.xlExclusive)
            {
                MultiUserEditing = false;
            }
            Saved = true;
        }

        /// <summary>Closes the workbook, saving it first (to Filename when given) when SaveChanges is true; raises WorkbookBeforeClose.</summary>
        public void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook)
        {
            if (mblnClosed)
            {
                return;
            }
            if (!mobjApplication.OnBeforeClose(this))
            {
                return;
            }
            // In this stub an omitted SaveChanges counts as false, so the workbook closes unsaved;
            // Excel asks the user when the workbook has changes.
            if (HostFile.ArgBool(SaveChanges, false))
            {
                object lobjFileName = HostFile.Arg(Filename, null);
                if (lobjFileName != null)
                {
                    SaveAs(lobjFileName);
                }
                else
                {
                    Save();
                }
            }
            mblnClosed = true;
            mobjApplication.OnClosed(this);
        }

        public void Unprotect([Optional] object Password)
        {
            // This stub does nothing beyond the closed check; Excel removes the protection and
            // rejects a wrong password.
            CheckOpen();
        }

        public void UnprotectSharing([Optional] object SharingPassword)
        {
            // This stub does nothing beyond the closed check; Excel turns off the sharing
            // protection and rejects a wrong password.
            CheckOpen();
        }

        /// <summary>Merges another copy of the shared workbook. The stand-in cannot compare contents: the workbook takes the other file's contents.</summary>
        public void MergeWorkbook(object Filename)
        {
            CheckOpen();
            mobjFile.Content = System.IO.File.ReadAllBytes(HostFile.FullPath(Convert.ToString(Filename)));
            Saved = false;
        }

        /// <summary>Writes a copy of the workbook to Filename (the stand-in writes the workbook's contents as they are).</summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, [Optional] object Filename, [Optional] object Quality,
            [Optional] object IncludeDocProperties, [Optional] object IgnorePrintAreas, [Optional] object From,
            [Optional] object To, [Optional] object OpenAfterPublish, [Optional] object FixedFormatExtClassPtr)
        {
            CheckOpen();
            mobjFile.ExportTo(Convert.ToString(HostFile.Arg(Filename, System.IO.Path.ChangeExtension(mobjFile.FullName, ".xps"))));
        }

        public void HighlightChangesOptions([Optional] object When, [Optional] object Who, [Optional] object Where)
        {
            // This stub ignores the options; Excel sets when, by whom and where changes are
            // highlighted.
            CheckOpen();
        }

        private void CheckOpen()
        {
            if (mblnClosed)
            {
                throw new COMException("Object has been deleted.");
            }
        }
    }

    /// <summary>A worksheet of a workbook.</summary>
    public class Worksheet
    {
        private readonly Range mobjCells;

        internal Worksheet(Workbook pobjWorkbook)
        {
            // In this stub Cells is a single cell at row 1, column 1; in Excel it covers every
            // cell of the sheet.
            mobjCells = new Range(pobjWorkbook, 1, 1);
        }

        public Range Cells
        {
            get { return mobjCells; }
        }
    }

    /// <summary>A cell range (the stand-in knows no cell contents, so searches find nothing).</summary>
    public class Range
    {
        private readonly Workbook mobjWorkbook;

        internal Range(Workbook pobjWorkbook, int pintRow, int pintColumn)
        {
            mobjWorkbook = pobjWorkbook;
            Row = pintRow;
            Column = pintColumn;
        }

        public int Row { get; private set; }

        public int Column { get; private set; }

        public object Activate()
        {
            // This stub returns true without making this the active cell; Excel does make it the
            // active cell.
            return true;
        }

        /// <summary>The next cell matching the last Find; null when nothing matches.</summary>
        public Range FindNext([Optional] object After)
        {
            return null;
        }

        /// <summary>The first cell containing What; null when nothing matches.</summary>
        public Range Find(object What, [Optional] object After, [Optional] object LookIn, [Optional] object LookAt,
            [Optional] object SearchOrder, [Optional] XlSearchDirection SearchDirection,
            [Optional] object MatchCase, [Optional] object MatchByte, [Optional] object SearchFormat)
        {
            return null;
        }
    }

    /// <summary>Excel's built-in dialogs by kind.</summary>
    public class Dialogs
    {
        private readonly Application mobjApplication;

        internal Dialogs(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public Dialog this[XlBuiltInDialog Index]
        {
            get { return new Dialog(mobjApplication, Index); }
        }
    }

    /// <summary>A built-in dialog; Save As asks for a file name and saves the active workbook there.</summary>
    public class Dialog
    {
        private readonly Application mobjApplication;
        private readonly XlBuiltInDialog mobjType;

        internal Dialog(Application pobjApplication, XlBuiltInDialog pobjType)
        {
            mobjApplication = pobjApplication;
            mobjType = pobjType;
        }

        /// <summary>True when the user chose OK, false when cancelled.</summary>
        public bool Show([Optional] object Arg1, [Optional] object Arg2, [Optional] object Arg3, [Optional] object Arg4,
            [Optional] object Arg5, [Optional] object Arg6, [Optional] object Arg7, [Optional] object Arg8,
            [Optional] object Arg9, [Optional] object Arg10, [Optional] object Arg11, [Optional] object Arg12,
            [Optional] object Arg13, [Optional] object Arg14, [Optional] object Arg15, [Optional] object Arg16,
            [Optional] object Arg17, [Optional] object Arg18, [Optional] object Arg19, [Optional] object Arg20,
            [Optional] object Arg21, [Optional] object Arg22, [Optional] object Arg23, [Optional] object Arg24,
            [Optional] object Arg25, [Optional] object Arg26, [Optional] object Arg27, [Optional] object Arg28,
            [Optional] object Arg29, [Optional] object Arg30)
        {
            Workbook lobjWorkbook = mobjApplication.ActiveWorkbook;
            // In this stub, dialogs other than Save As return false without showing anything,
            // unlike Excel, which shows them; only Arg1 is read, as the suggested file name.
            if (mobjType != XlBuiltInDialog.xlDialogSaveAs || lobjWorkbook == null)
            {
                return false;
            }
            string lstrPath = HostFile.AskSaveAsPath(Convert.ToString(HostFile.Arg(Arg1, lobjWorkbook.FullName)));
            if (lstrPath == null)
            {
                return false;
            }
            lobjWorkbook.SaveAs(lstrPath);
            return true;
        }
    }
}
