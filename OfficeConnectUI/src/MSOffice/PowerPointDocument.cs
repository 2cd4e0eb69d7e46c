/*
 * Wraps an open PowerPoint presentation for the shared OfficeDocument base so the add-in can save,
 * upload and close it. The constructor stores the presentation, its origin flags, path and
 * properties, then attaches the application's task pane. Save writes the presentation twice into
 * the site's local folder, as a date-prefixed copy and under its real name. It then passes both
 * paths to UploadFile and reports success only when the response is "200". The date-prefixed copy
 * is deleted afterwards whether or not the upload worked.
 */
using System;
using System.ComponentModel;
using System.IO;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using Utility;

namespace OfficeConnectUI.MSOffice
{
    /// <summary>
    /// Public class PowerPointDocument which is inherited from OfficeDocument base class, this class handles all PowerPoint documents functionalities
    /// </summary>
    public class PowerPointDocument : OfficeDocument
    {
        /// <summary>
        /// The live PowerPoint presentation that Save writes out and Close closes.
        /// </summary>
        Presentation mobjDocument;

        /// <summary>
        /// constructor of the class PowerPointDocument
        /// </summary>
        public PowerPointDocument(
           Microsoft.Office.Interop.PowerPoint.Presentation pobjDocument, 
            bool pblnIsServerDocument, 
            bool pblnIsFileFromRecentList, 
            string pstrFilePath, 
            DocumentProperties pobjProperties, 
            OfficeApplication pobjApplication)
        {
            this.mobjApplication = pobjApplication;
            this.mobjDocument = pobjDocument;
            this.mblnIsServerDocument = pblnIsServerDocument;
            this.mstrFilePath = pstrFilePath;
            this.mobjProperties = pobjProperties;
            // Read from the presentation itself, not from pstrFilePath.
            this.CurrentDocumentName = pobjDocument.Name;
            this.mblnIsFileFromRecentList = pblnIsFileFromRecentList;

            // Must run last, because it reads the task pane from mobjApplication assigned above.
            InitializeDocument();
        }

        /// <summary>
        /// initializes the document by sets the properties and then calls the InitializeCustomTaskPane() method
        /// </summary>
        public void InitializeDocument()
        {
            // Takes the application's task pane objects, so the pane is attached through the
            // application rather than created per document.
            mobjCustomTaskPane = mobjApplication.mobjCustomTaskPane;
            mobjOfficeTaskPaneControl = mobjApplication.mobjOfficeTaskPane;
           

            // Called only after both task pane fields above are assigned.
            InitializeCustomTaskPane();
        }

        /// <summary>
        /// Save
        /// </summary>
        public override bool Save(string pstrFolderID, string pstrFileName, Utility.Site pobjSite, ref BackgroundWorker pobjBackgroundWorker)
        {
            // Marks a save as in progress; the finally block clears it on every exit path,
            // including exceptions.
            mblnIsSaveRibbonClicked = true;
            string lstrLocalFilePath = string.Empty;
            string lstrLocalVersionFilePath = string.Empty;
            string lstrResponse = string.Empty;
            try
            {
                // An empty file name falls back to the name stored in the document properties.
                if (pstrFileName == string.Empty)
                    pstrFileName = mobjProperties.FileName;

                // A blank or whitespace-only folder ID falls back to the last folder recorded in
                // the properties. A null folder ID throws here and ends in the catch block.
                if (pstrFolderID.Trim() != string.Empty)
                    lstrLocalVersionFilePath = pstrFolderID;
                else
                    lstrLocalVersionFilePath = mobjProperties.LastFolderID;

                mstrLastFolderID = lstrLocalVersionFilePath;

                // Final local path: the site's directory for the chosen folder plus the file name.
                string strFilePath = Helper.GetDirectoryPath(pobjSite.Name, lstrLocalVersionFilePath) + "\\" + pstrFileName;
                // Temporary copy in the same directory, named "_" + the current date in
                // dd-MMM-yyyy form + "_" + the file name.
                lstrLocalFilePath = Helper.GetDirectoryPath(pobjSite.Name, lstrLocalVersionFilePath) + "\\_" + System.DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;

                // An existing file at the target path is removed first, so SaveAs writes a fresh
                // file there.
                if (File.Exists(lstrLocalFilePath))
                    File.Delete(lstrLocalFilePath);
                mobjDocument.SaveAs(lstrLocalFilePath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);

                if (File.Exists(strFilePath))
                    File.Delete(strFilePath);
                // Saved second, so the presentation stays associated with the final path rather
                // than the dated copy.
                mobjDocument.SaveAs(strFilePath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                // Passes the caller's folder ID, not the fallback chosen above, along with both
                // local paths.
                lstrResponse = UploadFile(pstrFolderID, lstrLocalFilePath, strFilePath, pstrFileName, pobjSite, ref pobjBackgroundWorker);
            }
            catch (Exception exGeneral)
            {
                Utility.Helper.WriteToLogFile("PowerPointDocument -  Save() - " + exGeneral.Message , Utility.LoggingLevel.Error);
                // On any failure lstrResponse stays empty, so Save returns false and the error
                // dataset describes the failure.
                dsError = GetUploadErrorDataSet("Error in Uploading file!");
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;

                try
                {
                    // Removes the dated copy. If the failure came before the path was built, the
                    // path is empty, Delete throws, and the empty catch swallows it.
                    File.Delete(lstrLocalFilePath.Trim());
                }
                catch { }
            }
            // True only when UploadFile returned the exact string "200".
            return lstrResponse == "200";
        }


        /// <summary>
        /// Close
        /// </summary>
        public override void Close()
        {
            try
            {
                // Errors from PowerPoint while closing are logged, not rethrown.
                mobjDocument.Close();
            }
            catch (Exception ex)
            {
                Utility.Helper.WriteToLogFile("PowerPointDocument.cs- Close() - " + ex.Message, Utility.LoggingLevel.Error);
            }
        }


    }
}
