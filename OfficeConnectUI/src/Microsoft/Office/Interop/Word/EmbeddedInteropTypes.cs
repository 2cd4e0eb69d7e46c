#pragma warning disable 1591

namespace Microsoft.Office.Interop.Word {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using System.Reflection;
	
	/// <summary>
	/// DispatchInterface _Document
	/// </summary>
	[DefaultMember("Name")]
    [Guid("0002096B-0000-0000-C000-000000000046")]
    [ComImport]
    [TypeIdentifier]
    public interface _Document {
		#region Methods
		
		[DispId(1105)]
		void Close(
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object SaveChanges,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object OriginalFormat,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object RouteDocument
        );
		
		[DispId(113)]
		void Activate();
		
		[DispId(137)]
		void Reload();

        [DispId(317)]
        void AcceptAllRevisions();

        [DispId(376)]
        void SaveAs(
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object FileName,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object FileFormat,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object LockComments,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object Password,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object AddToRecentFiles,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object WritePassword,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object ReadOnlyRecommended,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object EmbedTrueTypeFonts,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object SaveNativePictureFormat,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object SaveFormsData,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object SaveAsAOCELetter,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object Encoding,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object InsertLineBreaks,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object AllowSubstitutions,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object LineEnding,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object AddBiDiMarks
        );
		
		#endregion
		
		#region Properties
		
		string Name
		{
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		Application Application
		{
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
		
		string Path
		{
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		string FullName
		{
            [DispId(29)]
            [return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
		
		bool Saved
		{
            [DispId(40)]
			get;
            [param: In]
			[DispId(40)]
			set;
		}
		
		bool TrackRevisions
		{
            [DispId(314)]
			get;
            [param: In]
            [DispId(314)]
			set;
		}
		
		bool ShowRevisions
		{
            [DispId(316)]
			get;
            [param: In]
            [DispId(316)]
			set;
		}
		
		#endregion
	}
}

namespace Microsoft.Office.Tools {
	using System;
	using System.Runtime.InteropServices;
	using System.Reflection;
	using System.Windows.Forms;
	using Microsoft.Office.Core;
	
    /// <summary>
    /// Defines a custom task pane that users can toggle between hidden and visible.
    /// </summary>
    [Guid("881b42fd-484d-4494-8500-779de4e4aac1")]
    [TypeIdentifier]
    [ComImport]
    public interface CustomTaskPane: IDisposable {
		#region Events

		/// <summary>
		/// The event that is raised when the <see cref="P:Microsoft.Office.Tools.CustomTaskPane.Visible"/> property is changed to <see langword="true"/> or <see langword="false"/>.
		/// </summary>
		event EventHandler VisibleChanged;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the <see cref="T:System.Windows.Forms.UserControl"/> that is displayed in the custom task pane.
		/// </summary>
		UserControl Control { get; }

		/// <summary>
		/// Gets or sets the <see cref="T:Microsoft.Office.Core.MsoCTPDockPosition"/> that represents the location of a custom task pane
		/// within a Microsoft Office application window.
		/// </summary>
		MsoCTPDockPosition DockPosition { get; set; }

		/// <summary>
		/// Gets or sets a value from the <see cref="T:Microsoft.Office.Core.MsoCTPDockPositionRestrict"/> enumeration
		/// that restricts the docking location of a task pane.
		/// </summary>
		MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }

		/// <summary>
		/// Gets or sets the width of a custom task pane.
		/// </summary>
		int Width { get; set; }

		/// <summary>
		/// Gets or sets a value that indicates whether a custom task pane is visible in an Office window.
		/// </summary>
		bool Visible { get; set; }
		#endregion
	}
}
#pragma warning restore 1591
