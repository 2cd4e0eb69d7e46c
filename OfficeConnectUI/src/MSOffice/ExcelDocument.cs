/*
 * Wraps one Excel workbook that the add-in keeps in step with a server copy, using Excel interop
 * to save, preview and merge it. Save writes a dated working copy and the named file into the
 * site's folder, hands both paths to UploadFile, and then deletes the dated copy. Merge runs a
 * fixed chain of steps. SaveLocalCopy writes a dated copy beside the local file and records its
 * path in mstrTempPathSaveLocalCopy. MergeLocalFile merges that copy into the incoming file in a
 * hidden Excel and copies the result over the local file, and OpenLocalCopy reopens it. Preview
 * merges into a throwaway copy and exports XPS, leaving the local file as it was.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Utility;
using System.IO;
using System.Windows.Threading;
using System.Windows;
using OfficeConnectUI.MSOffice;
namespace OfficeConnectUI.MSOffice
{
    public partial class ExcelDocument : OfficeDocument
    {
        /// <summary>
        /// The workbook that every save, merge and close acts on; after a merge it points at the
        /// reopened workbook, not the one passed to the constructor.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Workbook mobjDocument;
        /// <summary>
        /// Missing.Value, passed for optional COM arguments that should keep Excel's defaults.
        /// </summary>
        private object mobjMissing = System.Reflection.Missing.Value;
        /// <summary>
        /// Path of the dated copy written by SaveLocalCopy; MergeLocalFile merges that file and
        /// then deletes it, so SaveLocalCopy has to run first within the same merge.
        /// </summary>
        private string mstrTempPathSaveLocalCopy = string.Empty;

        /// <summary>
        /// Base fields are set before InitializeDocument because it reads the task pane from
        /// mobjApplication; pobjDocument must not be null, since its Name is read here.
        /// </summary>
        public ExcelDocument(Microsoft.Office.Interop.Excel.Workbook pobjDocument, bool pblnIsServerDocument,
             bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties,
             OfficeApplication pobjApplication)
        {
            this.mobjApplication = pobjApplication;
            this.mobjDocument = pobjDocument;
            this.mblnIsServerDocument = pblnIsServerDocument;
            this.mstrFilePath = pstrFilePath;
            this.mobjProperties = pobjProperties;
            this.CurrentDocumentName = pobjDocument.Name;
            mblnIsFileFromRecentList = pblnIsFileFromRecentList;
            InitializeDocument();
        }

        /// <summary>
        /// Shares the application's task pane and its control with this document;
        /// InitializeCustomTaskPane works on these fields, so they are copied first.
        /// </summary>
        public void InitializeDocument()
        {
            mobjCustomTaskPane = mobjApplication.mobjCustomTaskPane;
            mobjOfficeTaskPaneControl = mobjApplication.mobjOfficeTaskPane;
            InitializeCustomTaskPane();


        }

        /// <summary>
        /// Builds an XPS preview of the local workbook with pobjFileToOpen merged in, returning
        /// true on success and false after logging any failure. The work runs in a separate hidden
        /// Excel instance on a copy of the local file, so neither the user's open workbook nor the
        /// local file on disk is changed.
        /// </summary>
        public override bool Preview(Object pobjFileToOpen, string pstrTempXPS)
        {
            object Nothing = System.Reflection.Missing.Value;
            object oFalse = false;

            Microsoft.Office.Interop.Excel.Application myExcelApplication = null;
            string OnlyForPreview = string.Empty;
            try
            {
                myExcelApplication =
                    new Microsoft.Office.Interop.Excel.Application();

                myExcelApplication.Visible = false;
                // Keeps the local path up to and including its last backslash; with no backslash
                // LastIndexOf gives -1, the count becomes 0 and the result is empty, so the copy
                // is placed in the working directory.
                OnlyForPreview = mobjProperties.LocalFileURL.Trim().Remove(mobjProperties.LocalFileURL.Trim().LastIndexOf('\\') + 1);
                // Example: LocalFileURL C:\Work\Budget.xlsx and FileName Budget.xlsx give
                // C:\Work\Budget_OnlyPreviewFile.xlsx; the extension is kept so Excel opens the
                // copy in the same format.
                OnlyForPreview = OnlyForPreview + Path.GetFileNameWithoutExtension(mobjProperties.FileName) + "_OnlyPreviewFile" + Path.GetExtension(mobjProperties.FileName);

                // Overwrite is true, so a copy left behind by an earlier run is simply replaced.
                File.Copy(mobjProperties.LocalFileURL, OnlyForPreview, true);

                // Positional arguments: ReadOnly is false because the merge writes into this copy,
                // IgnoreReadOnlyRecommended and Editable are true, and the rest keep Excel's
                // defaults.
                Microsoft.Office.Interop.Excel.Workbook objPreviewDocument =
                    myExcelApplication.Workbooks.Open(OnlyForPreview, Nothing, oFalse, Nothing, Nothing, Nothing, true, Nothing, Nothing, true,
                    Nothing, Nothing, Nothing, Nothing, Nothing);

                // Brings the changes from the workbook at pobjFileToOpen into the copy; Excel
                // performs this merge on shared workbooks, the access mode Save writes files in.
                objPreviewDocument.MergeWorkbook(pobjFileToOpen);           

                // Exports the merged copy to pstrTempXPS in XPS format, with every other export
                // option left at Excel's default.
                objPreviewDocument.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypeXPS,
                                              pstrTempXPS, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                              System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                objPreviewDocument.Close(System.Reflection.Missing.Value,
                                                  System.Reflection.Missing.Value,
                                                  System.Reflection.Missing.Value);
                // The incoming file is deleted only after a successful export; on failure the
                // catch block leaves it in place and removes just the preview copy.
                File.Delete(pobjFileToOpen.ToString());
                if (File.Exists(OnlyForPreview.Trim()))
                {
                    File.Delete(OnlyForPreview.Trim());
                }


                // Ends the hidden Excel instance started above; the catch block quits it as well,
                // so a failed preview does not leave it running.
                myExcelApplication.Quit();

                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Preview " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.DEBUG);
                if (myExcelApplication != null)
                {
                    myExcelApplication.Quit();
                }
                if (File.Exists(OnlyForPreview.Trim()))
                {
                    File.Delete(OnlyForPreview.Trim());
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true only when UploadFile answers exactly "200". Any exception is logged,
        /// dsError receives an upload error table, and the result is false because strResponse is
        /// still empty. An empty pstrFileName falls back to the document's FileName, and a blank
        /// pstrFolderID falls back to LastFolderID.
        /// </summary>
        public override bool Save(string pstrFolderID, string pstrFileName, Site pobjSite,
                                                               ref System.ComponentModel.BackgroundWorker pobjBackgroundWorker)
        {
            // Stays true for the whole save and is cleared in finally, whichever way the method
            // exits.
            mblnIsSaveRibbonClicked = true;
            object nullObject = System.Reflection.Missing.Value;
            object falseObject = false;
            string strPathName = string.Empty;
            string strFolderID = string.Empty;
            string strResponse = string.Empty;
            try
            {
                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                if (pstrFolderID.Trim() != string.Empty)
                {
                    strFolderID = pstrFolderID;
                }
                else
                {
                    strFolderID = mobjProperties.LastFolderID;
                }

                // The resolved folder is remembered even if the save later fails.
                mstrLastFolderID = strFolderID;

                // Stops Excel's compatibility checker from running during the SaveAs calls below.
                mobjDocument.CheckCompatibility = false;


                // Final file path: the site folder from Helper.GetDirectoryPath, a backslash, then
                // the file name.
                string filename = Helper.GetDirectoryPath(pobjSite.Name, strFolderID) + "\\" + pstrFileName;



                // Dated working copy in the same folder: an underscore, today's date as
                // dd-MMM-yyyy, another underscore, then the name; for Report.xlsx the copy's name
                // starts with "_" and ends with "_Report.xlsx".
                strPathName = Helper.GetDirectoryPath(pobjSite.Name, strFolderID) + "\\_" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;


                // Both branches save twice, dated copy first and final file second. A server
                // document writes its dated copy with exclusive access; otherwise both saves use
                // shared access. SaveAs moves the open workbook to each new path, so it ends on
                // filename and leaves the dated copy free to be uploaded and then deleted.
                if (mblnIsServerDocument)
                {

                    // Clearing the target first means SaveAs never meets an existing file at that
                    // path.
                    if (File.Exists(strPathName))
                    {
                        File.Delete(strPathName);
                    }

                    mobjDocument.SaveAs(strPathName, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlExclusive,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }
                    mobjDocument.SaveAs(filename, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlShared,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }
                else
                {

                    if (File.Exists(strPathName))
                    {
                        File.Delete(strPathName);
                    }

                    mobjDocument.SaveAs(strPathName, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlShared,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);

                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    mobjDocument.SaveAs(filename, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlShared,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }

                // UploadFile receives pstrFolderID as it was passed, even when the paths above
                // were built from LastFolderID.
                strResponse = UploadFile(pstrFolderID, strPathName, filename, pstrFileName, pobjSite, ref pobjBackgroundWorker);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Save() - " + ex.Message, LoggingLevel.DEBUG);
                dsError = GetUploadErrorDataSet("Error in Uploading file!");
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
                // Deleting the dated copy is best effort: any failure here is swallowed, so
                // cleanup never changes the result.
                try
                {
                    if (File.Exists(strPathName.Trim()))
                    {
                        File.Delete(strPathName.Trim());
                    }
                }
                catch (Exception)
                { }
            }

            return strResponse == "200";

        }

        /// <summary>
        /// Here pstrFolderID is a full file path, and Merge passes LocalFileURL as this argument.
        /// For a server document it saves a dated copy beside that file, then saves the workbook
        /// back to the path itself. For any other document nothing is written, yet true is still
        /// returned. It returns false after logging if a save throws.
        /// </summary>
        public bool SaveLocalCopy(string pstrFolderID, string pstrFileName, Site pobjSite)
        {
            mblnIsSaveRibbonClicked = true;
            bool blnLocalCopySaved = false;
            object nullObject = System.Reflection.Missing.Value;
            object falseObject = false;
            string strPathName = string.Empty;
            string strFolderID = string.Empty;
            try
            {

                if (pstrFileName == string.Empty)
                {
                    pstrFileName = mobjProperties.FileName;
                }

                if (pstrFolderID.Trim() != string.Empty)
                {
                    strFolderID = pstrFolderID;
                }
                else
                {
                    strFolderID = mobjProperties.LastFolderID;
                }

                mstrLastFolderID = strFolderID;

                // Directory part of pstrFolderID, including the trailing backslash; a path with no
                // backslash yields an empty string.
                string oldPath = pstrFolderID.Trim().Remove(pstrFolderID.Trim().LastIndexOf('\\') + 1);
                // Example: pstrFolderID C:\Work\Budget.xlsx with pstrFileName Budget.xlsx gives
                // C:\Work\Budget_, then the dd-MMM-yyyy date, then .xlsx.
                strPathName = oldPath + Path.GetFileNameWithoutExtension(pstrFileName) + "_" + DateTime.Now.ToString("dd-MMM-yyyy") + Path.GetExtension(pstrFileName);
                // Recorded for MergeLocalFile, which merges this copy and then deletes it.
                mstrTempPathSaveLocalCopy = strPathName;

                if (mblnIsServerDocument)
                {
                    if (File.Exists(strPathName))
                    {
                        File.Delete(strPathName);
                    }
                    // xlNoChange keeps the workbook's current access mode for both saves here.
                    mobjDocument.SaveAs(strPathName, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlNoChange,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                    AddTextWithoutOpen();
                    if (File.Exists(pstrFolderID))
                    {
                        File.Delete(pstrFolderID);
                    }

                    // Saving back to the original path leaves the open workbook attached to the
                    // local file rather than the dated copy, so the copy can be deleted later.
                    mobjDocument.SaveAs(pstrFolderID, nullObject, nullObject, nullObject, falseObject,
                                                         nullObject, XlSaveAsAccessMode.xlNoChange,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                                                       System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                }

                blnLocalCopySaved = true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument - SaveLocalCopy - " + ex.Message, LoggingLevel.DEBUG);
                blnLocalCopySaved = false;
            }
            finally
            {
                mblnIsSaveRibbonClicked = false;
            }
            return blnLocalCopySaved;
        }

        /// <summary>
        /// Called between the two SaveAs of SaveLocalCopy, on the dated copy that MergeLocalFile
        /// merges. Nothing in the code says what it added to that copy, so the copy is merged as
        /// Excel saved it.
        /// </summary>
        protected void AddTextWithoutOpen()
        {
            // Only writes the dated copy's path to the debug log; the file itself is not opened.
            Helper.WriteToLogFile("ExcelDocument.cs - AddTextWithoutOpen : " + mstrTempPathSaveLocalCopy, LoggingLevel.Debug);
        }

        /// <summary>
        /// Finds the last row and the last column holding any value. Find with the wildcard "*"
        /// searching xlPrevious wraps to the end of the sheet. xlByRows then yields the lowest used
        /// row and xlByColumns the rightmost used column. On a sheet with no content Find returns
        /// null, so reading Row throws.
        /// </summary>
        private void FindLastRowColumn(Microsoft.Office.Interop.Excel.Worksheet myExcelWorksheet)
        {
            int lastUsedRow1 = myExcelWorksheet.Cells.Find("*", System.Reflection.Missing.Value,
               System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows,
               Microsoft.Office.Interop.Excel.XlSearchDirection.xlPrevious, false, System.Reflection.Missing.Value,
               System.Reflection.Missing.Value).Row;


            int lastUsedColumn = myExcelWorksheet.Cells.Find("*", System.Reflection.Missing.Value,
                            System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlSearchOrder.xlByColumns,
                            Microsoft.Office.Interop.Excel.XlSearchDirection.xlPrevious, false, System.Reflection.Missing.Value,
                            System.Reflection.Missing.Value).Column;
        }

        /// <summary>
        /// Merges the dated copy recorded by SaveLocalCopy into the workbook at pstrFileToOpen,
        /// inside a separate hidden Excel. It saves that workbook and copies it over the document's
        /// local file. It returns true on success. On failure it quits the hidden Excel and returns
        /// false without logging. Either way, finally deletes the dated copy.
        /// </summary>
        private bool MergeLocalFile(string pstrFileToOpen)
        {
            string strPath = string.Empty;
            bool retval = false;
            Microsoft.Office.Interop.Excel.Application myExcelApplication = null;
            try
            {
                object nullObject = System.Reflection.Missing.Value;
                object falseObject = false;
                Microsoft.Office.Interop.Excel.Workbook myExcelWorkbook = null;
                myExcelApplication =
                    new Microsoft.Office.Interop.Excel.Application();
                myExcelApplication.Visible = false;

                // If starting Excel throws, strPath is still empty; File.Exists returns false for
                // an empty path, so finally deletes nothing.
                strPath = mstrTempPathSaveLocalCopy;
                myExcelWorkbook = myExcelApplication.Workbooks.Open(
                    pstrFileToOpen,
                    nullObject, falseObject,
                    nullObject, nullObject, nullObject,
                    true, nullObject, nullObject,
                    true, nullObject, nullObject,
                    nullObject, nullObject, nullObject);

                // The local copy's changes go into the incoming workbook, which is saved in place,
                // so pstrFileToOpen itself holds the merged result.
                myExcelWorkbook.MergeWorkbook(strPath);
                myExcelWorkbook.Save();
                // File.Copy without overwrite throws if the target exists, so any existing local
                // file is deleted first.
                if (File.Exists(mobjProperties.LocalFileURL))
                {
                    System.IO.File.Delete(mobjProperties.LocalFileURL);
                }

                System.IO.File.Copy(pstrFileToOpen, mobjProperties.LocalFileURL);

                myExcelWorkbook.Close(System.Reflection.Missing.Value,
                                                  System.Reflection.Missing.Value,
                                                  System.Reflection.Missing.Value);

                myExcelApplication.Quit();

                retval = true;
            }
            catch (Exception)
            {
                retval = false;
                if (myExcelApplication != null)
                {
                    myExcelApplication.Quit();
                }
            }
            finally
            {
                if (File.Exists(strPath))
                {
                    File.Delete(strPath);
                }
            }
            return retval;
        }

        /// <summary>
        /// Queues OpenLocalCopy on a thread-pool thread through the delegate's BeginInvoke and
        /// returns at once, before the file is open; no callback or state object is passed.
        /// </summary>
        private void OpenMergedAndlocalSavedFile(string pstrFilePath, DocumentProperties pobjProperties, System.Windows.Threading.Dispatcher pobjDispatcher)
        {
            OpenNewFileDelegate d = new OpenNewFileDelegate(OpenLocalCopy);
            d.BeginInvoke(pstrFilePath, pobjProperties, null, null);
        }
       
        /// <summary>
        /// Marks the document as a server document and keeps mblnExcelOpenMerge true only for the
        /// duration of the mobjApplication.Open call.
        /// </summary>
        private void OpenLocalCopy(string pstrPath, DocumentProperties pobjProperties)
        {
            mblnIsServerDocument = true;
            mblnExcelOpenMerge = true;
            mobjApplication.Open(pstrPath, pobjProperties);
            mblnExcelOpenMerge = false;
        }

        /// <summary>
        /// Merges the workbook at pstrFileToMerge with the user's changes and reopens the result as
        /// this document. The steps run in a fixed order. SaveLocalCopy writes the dated copy and
        /// re-saves the local file. MergeLocalFile merges that copy into the incoming file and
        /// copies the result over the local file. OpenLocalCopy then reopens the local file. It
        /// returns false if either of the first two steps fails or anything throws.
        /// </summary>
        public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
        {
            object nullObject = System.Reflection.Missing.Value;

            mblnIsServerDocument = true;
            // Records that the task pane was showing when the merge began; this method sets the
            // flag but does not clear it.
            if (mobjCustomTaskPane.Visible == true)
            {
                mblnTaskPaneOpenOnMerge = true;
            }
            try
            {
                // LocalFileURL is passed as the path argument, so the dated copy lands beside the
                // local file.
                if (SaveLocalCopy(mobjProperties.LocalFileURL, mobjProperties.FileName, mobjProperties.objSite))
                {
                    mblnIsMerged = true;
                    if (MergeLocalFile(pstrFileToMerge))
                    {
                        OpenLocalCopy(mobjProperties.LocalFileURL, mobjProperties);
                        // After the reopen, the wrapper points at Excel's active workbook, taken
                        // to be the file OpenLocalCopy just opened.
                        mobjDocument = ((ExcelApplication)mobjApplication).ExcelApplicationObject.ActiveWorkbook;
               
                        mobjProperties.VersionNo = pintVersionNo.ToString();

                        mblnIsMerged = false;


                        if (pblnIsReview)
                        {
                            // In review mode Excel highlights on screen the changes not yet
                            // reviewed; the who and where arguments keep their defaults.
                            mobjDocument.HighlightChangesOptions(XlHighlightChangesTime.xlNotYetReviewed, nullObject, nullObject);
                            mobjDocument.HighlightChangesOnScreen = true;
                        }

                        // Runs after VersionNo is updated, so the refreshed document information
                        // includes the new version.
                        UC_ExpanderControl.RefreshDocumentInformation();

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs -  Merge() - " + ex.Message, LoggingLevel.DEBUG);
                return false;

            }



        }

        /// <summary>
        /// SaveChanges is true, so unsaved edits are written to the workbook's current file on
        /// close; errors are logged, not thrown.
        /// </summary>
        public override void Close()
        {
            object saveChanges = true;
            try
            {
                mobjDocument.Close(saveChanges, mobjMissing, mobjMissing);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ExcelDocument.cs- Close() - " + ex.Message, LoggingLevel.DEBUG);
            }
        }

        /// <summary>
        /// Defers entirely to the base class.
        /// </summary>
        public override void Reload(int pintVersionNo)
        {
            base.Reload(pintVersionNo);
        }

        /// <summary>
        /// Signature for opening a merged file that also carries a Dispatcher.
        /// </summary>
        private delegate void OpenMergedFileDelegate(string pstrFileLocPath,
                       DocumentProperties pobjProperties, Dispatcher pobjDispatcher);

        /// <summary>
        /// Matches OpenLocalCopy; OpenMergedAndlocalSavedFile uses it for its asynchronous call.
        /// </summary>
        private delegate void OpenNewFileDelegate(string pstrPath,
                        DocumentProperties pobjProperties);
    }
}
