// Stand-in of the Office host's shared library (Microsoft.Office.Core): not the real product.
// Written from the add-ins' calls; only the members they use.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>Implemented by an add-in's ribbon: the host asks it for the ribbon XML.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>Given to the ribbon's onLoad callback; the add-in asks through it for controls to be refreshed.</summary>
    public interface IRibbonUI
    {
        void Invalidate();

        void InvalidateControl(string ControlID);
    }

    /// <summary>The control a ribbon callback is called for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }

        string Tag { get; }
    }

    /// <summary>MSAA accessible object (the ribbon tabs are looked up through it). Called by DISPID, so only the members used are declared.</summary>
    [ComImport, Guid("618736E0-3C3D-11CF-810C-00AA00389B71")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAccessible
    {
        int accChildCount { [DispId(-5001)] get; }

        [DispId(-5003)]
        string get_accName(object varChild);

        [DispId(-5006)]
        object get_accRole(object varChild);

        [DispId(-5007)]
        object get_accState(object varChild);
    }

    public enum MsoTriState
    {
        msoTriStateMixed = -2,
        msoTrue = -1,
        msoFalse = 0
    }

    public enum MsoFileDialogType
    {
        msoFileDialogSaveAs = 2
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionRight = 2
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0
    }

    /// <summary>The host's file dialog (the PowerPoint add-in uses its Save As form).</summary>
    public class FileDialog
    {
        private readonly FileDialogSelectedItems mobjSelectedItems = new FileDialogSelectedItems();

        internal FileDialog(MsoFileDialogType pobjType)
        {
            InitialFileName = string.Empty;
        }

        public string InitialFileName { get; set; }

        public FileDialogSelectedItems SelectedItems
        {
            get { return mobjSelectedItems; }
        }

        /// <summary>Shows the dialog; -1 when the user chose a file, 0 when cancelled (as the host returns).</summary>
        public int Show()
        {
            mobjSelectedItems.Clear();
            string lstrPath = HostFile.AskSaveAsPath(InitialFileName);
            if (lstrPath == null)
            {
                return 0;
            }
            mobjSelectedItems.Add(lstrPath);
            return -1;
        }
    }

    /// <summary>The files chosen in a FileDialog; Item is 1-based.</summary>
    public class FileDialogSelectedItems
    {
        private readonly System.Collections.Generic.List<string> mlstItems = new System.Collections.Generic.List<string>();

        internal FileDialogSelectedItems()
        {
        }

        public string Item(int Index)
        {
            return mlstItems[Index - 1];
        }

        internal void Clear()
        {
            mlstItems.Clear();
        }

        internal void Add(string pstrPath)
        {
            mlstItems.Add(pstrPath);
        }
    }
}
