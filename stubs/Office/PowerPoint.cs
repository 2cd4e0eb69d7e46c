// Stand-in of the PowerPoint host (Microsoft.Office.Interop.PowerPoint): not the real product. Written from the add-ins' calls.
// Presentations are real files: Presentations.Open reads the file, Save/SaveAs write it, and the application's
// events are raised when these methods open, save or close a presentation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// Imitates PowerPoint's application object over real files: Presentations.Open reads a file
    /// through HostFile, each Presentation saves, merges and closes through that file, and the
    /// Application raises the open, save, close and window events and keeps track of the active
    /// presentation.
    /// </summary>
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_AfterPresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_AfterNewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_WindowDeactivateEventHandler(Presentation Pres, DocumentWindow Wn);

    /// <summary>The events of PowerPoint's application object.</summary>
    public interface EApplication_Event
    {
        event EApplication_PresentationOpenEventHandler PresentationOpen;
        event EApplication_AfterPresentationOpenEventHandler AfterPresentationOpen;
        event EApplication_AfterNewPresentationEventHandler AfterNewPresentation;
        event EApplication_PresentationSaveEventHandler PresentationSave;
        event EApplication_PresentationCloseEventHandler PresentationClose;
        event EApplication_WindowActivateEventHandler WindowActivate;
        event EApplication_WindowDeactivateEventHandler WindowDeactivate;
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsDefault = 11
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2
    }

    /// <summary>PowerPoint: the open presentations and the file dialog. PresentationSave is raised before a presentation is written, as in PowerPoint.</summary>
    public class Application : EApplication_Event
    {
        private readonly Presentations mobjPresentations;
        private Presentation mobjActivePresentation;
        private int mintUntitled;

        public Application()
        {
            mobjPresentations = new Presentations(this);
            DisplayAlerts = PpAlertLevel.ppAlertsAll;
        }

        public event EApplication_PresentationOpenEventHandler PresentationOpen;
        public event EApplication_AfterPresentationOpenEventHandler AfterPresentationOpen;
        public event EApplication_AfterNewPresentationEventHandler AfterNewPresentation;
        public event EApplication_PresentationSaveEventHandler PresentationSave;
        public event EApplication_PresentationCloseEventHandler PresentationClose;
        public event EApplication_WindowActivateEventHandler WindowActivate;
        public event EApplication_WindowDeactivateEventHandler WindowDeactivate;

        public string Version
        {
            // A fixed version string in this stub, whereas PowerPoint returns the version of the
            // installation that is running.
            get { return "14.0"; }
        }

        public PpAlertLevel DisplayAlerts { get; set; }

        public Presentations Presentations
        {
            get { return mobjPresentations; }
        }

        /// <summary>The active presentation (the same object every time); throws when none is open, as PowerPoint does.</summary>
        public Presentation ActivePresentation
        {
            get
            {
                if (mobjActivePresentation == null)
                {
                    throw new COMException("Application (unknown member) : Invalid request.  There is no active presentation.");
                }
                return mobjActivePresentation;
            }
        }

        public FileDialog get_FileDialog(MsoFileDialogType Type)
        {
            return new FileDialog(Type);
        }

        /// <summary>
        /// Does nothing in this stub, whereas PowerPoint brings its application window to the
        /// front.
        /// </summary>
        public void Activate()
        {
        }

        internal string NextUntitledName()
        {
            mintUntitled++;
            return "Presentation" + mintUntitled;
        }

        internal void OnOpened(Presentation pobjPresentation)
        {
            if (PresentationOpen != null) PresentationOpen(pobjPresentation);
            if (AfterPresentationOpen != null) AfterPresentationOpen(pobjPresentation);
            SetActive(pobjPresentation);
        }

        internal void OnBeforeSave(Presentation pobjPresentation)
        {
            if (PresentationSave != null) PresentationSave(pobjPresentation);
        }

        internal void OnClose(Presentation pobjPresentation)
        {
            if (PresentationClose != null) PresentationClose(pobjPresentation);
            mobjPresentations.Remove(pobjPresentation);
            if (mobjActivePresentation == pobjPresentation)
            {
                mobjActivePresentation = null;
                if (WindowDeactivate != null) WindowDeactivate(pobjPresentation, pobjPresentation.Window);
                if (mobjPresentations.Count > 0)
                {
                    SetActive(mobjPresentations[mobjPresentations.Count]);
                }
            }
        }

        internal void SetActive(Presentation pobjPresentation)
        {
            if (mobjActivePresentation == pobjPresentation)
            {
                return;
            }
            Presentation lobjOld = mobjActivePresentation;
            mobjActivePresentation = pobjPresentation;
            if (lobjOld != null && WindowDeactivate != null) WindowDeactivate(lobjOld, lobjOld.Window);
            if (WindowActivate != null) WindowActivate(pobjPresentation, pobjPresentation.Window);
        }
    }

    /// <summary>The open presentations of a PowerPoint application.</summary>
    public class Presentations
    {
        private readonly Application mobjApplication;
        private readonly List<Presentation> mlstPresentations = new List<Presentation>();

        internal Presentations(Application pobjApplication)
        {
            mobjApplication = pobjApplication;
        }

        public int Count
        {
            get { return mlstPresentations.Count; }
        }

        /// <summary>1-based.</summary>
        public Presentation this[object Index]
        {
            get { return mlstPresentations[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>Opens the file (reading it); raises PresentationOpen and AfterPresentationOpen.</summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse,
            MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            // ReadOnly and WithWindow are ignored in this stub, so the presentation is always
            // writable and always gets a window, whereas PowerPoint opens it read-only or with no
            // window when asked.
            HostFile lobjFile = HostFile.Open(FileName);
            if (Untitled == MsoTriState.msoTrue)
            {
                lobjFile = HostFile.CreateNew(mobjApplication.NextUntitledName(), lobjFile.Content);
            }
            Presentation lobjPresentation = new Presentation(mobjApplication, lobjFile);
            mlstPresentations.Add(lobjPresentation);
            mobjApplication.OnOpened(lobjPresentation);
            return lobjPresentation;
        }

        internal void Remove(Presentation pobjPresentation)
        {
            mlstPresentations.Remove(pobjPresentation);
        }
    }

    /// <summary>An open presentation backed by its file.</summary>
    public class Presentation
    {
        private readonly Application mobjApplication;
        private readonly HostFile mobjFile;
        private readonly DocumentWindow mobjWindow;
        private byte[] mbytMergedContent;
        private bool mblnClosed;

        internal Presentation(Application pobjApplication, HostFile pobjFile)
        {
            mobjApplication = pobjApplication;
            mobjFile = pobjFile;
            mobjWindow = new DocumentWindow();
            Saved = MsoTriState.msoTrue;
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

        /// <summary>The folder of the file; empty for a presentation never saved.</summary>
        public string Path
        {
            get { return mobjFile.Path; }
        }

        public MsoTriState Saved { get; set; }

        /// <summary>True between Merge and EndReview.</summary>
        public bool InMergeMode
        {
            get { return mbytMergedContent != null; }
        }

        internal DocumentWindow Window
        {
            get { return mobjWindow; }
        }

        /// <summary>Writes the presentation to its file (a never-saved one goes to the Documents folder under its name); raises PresentationSave first.</summary>
        public void Save()
        {
            CheckOpen();
            mobjApplication.OnBeforeSave(this);
            if (mobjFile.HasPath)
            {
                mobjFile.Save();
            }
            else
            {
                mobjFile.SaveAs(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), mobjFile.Name + ".pptx"));
            }
            Saved = MsoTriState.msoTrue;
        }

        /// <summary>Writes the presentation to FileName, which it then belongs to; raises PresentationSave first.</summary>
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault,
            MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed)
        {
            CheckOpen();
            mobjApplication.OnBeforeSave(this);
            // FileFormat and EmbedTrueTypeFonts are ignored in this stub and the bytes are written
            // as they are, whereas PowerPoint writes the file in the format asked for.
            mobjFile.SaveAs(FileName);
            Saved = MsoTriState.msoTrue;
        }

        /// <summary>Closes the presentation without saving; raises PresentationClose.</summary>
        public void Close()
        {
            if (mblnClosed)
            {
                return;
            }
            mblnClosed = true;
            mobjWindow.IsClosed = true;
            mobjApplication.OnClose(this);
        }

        /// <summary>
        /// Merges another presentation for review. The stand-in cannot compare slides: the other file's
        /// contents are the pending change, taken by AcceptAll; EndReview ends the review.
        /// </summary>
        public void Merge(string Path)
        {
            CheckOpen();
            mbytMergedContent = System.IO.File.ReadAllBytes(HostFile.FullPath(Path));
        }

        public void AcceptAll()
        {
            CheckOpen();
            if (mbytMergedContent != null)
            {
                mobjFile.Content = mbytMergedContent;
                Saved = MsoTriState.msoFalse;
            }
        }

        public void EndReview()
        {
            CheckOpen();
            mbytMergedContent = null;
        }

        private void CheckOpen()
        {
            if (mblnClosed)
            {
                throw new COMException("Presentation (unknown member) : Object does not exist.");
            }
        }
    }

    /// <summary>The window of a presentation.</summary>
    public class DocumentWindow : Microsoft.Office.Tools.IHostWindow
    {
        internal DocumentWindow()
        {
        }

        bool Microsoft.Office.Tools.IHostWindow.IsClosed
        {
            get { return IsClosed; }
        }

        internal bool IsClosed { get; set; }
    }
}
