/*
 * Wraps one open Word document for the add-in: saving it to a site folder and uploading it,
 * previewing and merging server versions, and reacting when Word closes it. The constructor
 * subscribes to the document's Close event. That handler ends the co-authoring session or stops
 * the timer, hides the task pane, removes the document from WordApplication and refreshes ribbon
 * controls. Save writes a dated copy and the final file, uploads them and deletes the dated copy.
 * Preview merges in a separate hidden Word and exports XPS, while Merge compares the incoming file
 * into this document inside the user's own Word.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Office.Interop.Word;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Threading;
using Utility;
using System.IO;

namespace OfficeConnectUI.MSOffice 
{
        public class WordDocument : OfficeDocument
        {
            /// <summary>
            /// Never reassigned after construction; Merge writes its changes into this same
            /// document.
            /// </summary>
            private Microsoft.Office.Interop.Word.Document mobjDocument;
            /// <summary>
            /// Missing.Value, used by Close for optional arguments that keep Word's defaults.
            /// </summary>
            private object mobjMissing = System.Reflection.Missing.Value;

            /// <summary>
            /// The Close handler is attached before InitializeDocument. The cast to
            /// DocumentEvents2_Event is needed because Document also has a Close method with the
            /// same name, so the event can only be reached through that interface.
            /// </summary>
            public WordDocument(Microsoft.Office.Interop.Word.Document pobjDocument, bool pblnIsServerDocument,
                 bool pblnIsFileFromRecentList, string pstrFilePath, DocumentProperties pobjProperties,
                 OfficeApplication pobjApplication)
            {
                this.mobjApplication = pobjApplication;
                this.mobjDocument = pobjDocument;
                this.mblnIsServerDocument = pblnIsServerDocument;
                this.mstrFilePath = pstrFilePath;
                this.mobjProperties = pobjProperties;
                this.CurrentDocumentName = pobjDocument.Name;
                this.mblnIsFileFromRecentList = pblnIsFileFromRecentList;
                ((Microsoft.Office.Interop.Word.DocumentEvents2_Event)pobjDocument).Close += mobjDocEvents_Close;
                InitializeDocument();
            }

            /// <summary>
            /// Shares the application's task pane and its control with this document before
            /// InitializeCustomTaskPane works on them.
            /// </summary>
            public void InitializeDocument()
            {
                mobjCustomTaskPane = mobjApplication.mobjCustomTaskPane;
                mobjOfficeTaskPaneControl = mobjApplication.mobjOfficeTaskPane;

                InitializeCustomTaskPane();
            }

            /// <summary>
            /// Handles four cases. A server document without the overwrite ribbon flag ends the
            /// co-authoring session. With the flag set, server or not, only the timer is stopped. A
            /// non-server document without the flag does neither. Exceptions are logged so none
            /// propagate back into Word's event.
            /// </summary>
            private void mobjDocEvents_Close()
            {
                try
                {
                    if (mblnIsServerDocument && Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == false)
                    {
                        EndCoAuthorSession();
                    }
                    else if (Utility.Helper.mblnIsOverwriteLocalVersionRibbonClick == true)
                    {
                        if (mobjTimer != null)
                        { mobjTimer.Stop(); }
                    }

                    mobjCustomTaskPane.Visible = false;
                    ((WordApplication)this.mobjApplication).RemoveDocument(mobjDocument);

                    // When at most one document remains registered, the listed ribbon controls are
                    // invalidated so Office re-queries their callbacks and updates their state.
                    if (((WordApplication)this.mobjApplication).mobjDocuments.Count <= 1)
                    {
                        this.mobjApplication.CurrentRibbon.InvalidateControl("tglbtnSocial");
                       this.mobjApplication.CurrentRibbon.InvalidateControl("btnCoAuther");
                       this.mobjApplication.CurrentRibbon.InvalidateControl("menuUpdate");
                      this.mobjApplication.CurrentRibbon.InvalidateControl("btnSaveandPublish");
                       this.mobjApplication.CurrentRibbon.InvalidateControl("btnSaveAs");
                       this.mobjApplication.CurrentRibbon.InvalidateControl("btnSaveLocal"); 
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WordDocument.cs -  mobjDocEvents_Close " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.DEBUG);
                }

            }

            /// <summary>
            /// Builds an XPS preview of the local file merged with pobjFileToOpen inside a separate
            /// hidden Word. It returns true on success, or false after logging and quitting that
            /// Word without saving.
            /// </summary>
            public override bool Preview(Object pobjFileToOpen, string pstrTempXPS)
            {
                object Nothing = System.Reflection.Missing.Value;
                object oTrue = true, oFalse = false;
                object objPath = mobjProperties.LocalFileURL;
                Microsoft.Office.Interop.Word.Application myWordApplication = null;

                try
                {

                    myWordApplication =
                        new Microsoft.Office.Interop.Word.Application();

                    myWordApplication.Visible = false;

                    // The local file opens read-only, invisible and outside the recent-files list
                    // (ReadOnly, AddToRecentFiles and Visible arguments).
                    Microsoft.Office.Interop.Word.Document objLocalDocument =
                        myWordApplication.Documents.Open(ref objPath, ref Nothing, ref oTrue,
                                                           ref oFalse, ref Nothing, ref Nothing,
                                                           ref Nothing, ref Nothing, ref Nothing,
                                                           ref Nothing, ref Nothing, ref oFalse,
                                                           ref Nothing, ref Nothing, ref Nothing,
                                                           ref Nothing);

                    // The incoming file opens writable but is also invisible and kept out of the
                    // recent-files list.
                    Microsoft.Office.Interop.Word.Document objServerDocument =
                      myWordApplication.Documents.Open(ref pobjFileToOpen, ref Nothing, ref oFalse,
                                                         ref oFalse, ref Nothing, ref Nothing,
                                                         ref Nothing, ref Nothing, ref Nothing,
                                                         ref Nothing, ref Nothing, ref oFalse,
                                                         ref Nothing, ref Nothing, ref Nothing,
                                                         ref Nothing);

                    // wdCompareDestinationNew puts the merge into a third, new document, so
                    // neither source changes. It compares at word level with every comparison flag
                    // on, leaves the author names empty and takes formatting from the incoming
                    // document.
                    Microsoft.Office.Interop.Word.Document objMergedDocument =
                        myWordApplication.MergeDocuments(objLocalDocument, objServerDocument,
                        WdCompareDestination.wdCompareDestinationNew,
                        WdGranularity.wdGranularityWordLevel, true,
                                           true, true, true,
                                           true, true,
                                           true, true,
                                           true, true,
                                           string.Empty, string.Empty,
                                           WdMergeFormatFrom.wdMergeFormatFromRevised);

                    object objTempXPS = pstrTempXPS;
                    object intformatxps = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatXPS;
                    // Writes the merged document to pstrTempXPS in XPS format.
                    objMergedDocument.SaveAs(ref objTempXPS, ref intformatxps, ref Nothing, ref Nothing, ref Nothing,
                                               ref Nothing, ref oFalse, ref Nothing, ref Nothing,
                                               ref Nothing, ref Nothing, ref Nothing, ref Nothing,
                                               ref Nothing, ref Nothing, ref Nothing);

                    object objSaveChanges = System.Reflection.Missing.Value;
                    object objOriginalFormat = System.Reflection.Missing.Value;
                    object objRouteDocument = System.Reflection.Missing.Value;
                    objServerDocument.Close(ref objSaveChanges, ref objOriginalFormat, ref objRouteDocument);


                    object objSaveChanges1 = System.Reflection.Missing.Value;
                    object objOriginalFormat1 = System.Reflection.Missing.Value;
                    object objRouteDocument1 = System.Reflection.Missing.Value;
                    objLocalDocument.Close(ref objSaveChanges1, ref objOriginalFormat1, ref objRouteDocument1);

                    // SaveChanges false discards the merged document once its XPS has been
                    // written.
                    objMergedDocument.Close(ref oFalse, ref Nothing, ref Nothing);

                    // The incoming file is deleted only on the success path; the catch block
                    // leaves it in place.
                    System.IO.File.Delete(pobjFileToOpen.ToString());

                    object objSaveChanges11 = System.Reflection.Missing.Value;
                    object objOriginalFormat11 = System.Reflection.Missing.Value;
                    object objRouteDocument11 = System.Reflection.Missing.Value;
                    myWordApplication.Quit(ref objSaveChanges11, ref objOriginalFormat11, ref objRouteDocument11);

                    return true;
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("XPSDocumentViewer.cs -  Window_Loaded " + ex.Message + ": :" + ex.StackTrace, LoggingLevel.DEBUG);
                    if (myWordApplication != null)
                    {
                        object objDoNotSave = WdSaveOptions.wdDoNotSaveChanges;
                        myWordApplication.Quit(ref objDoNotSave, ref Nothing, ref Nothing);
                    }
                    return false;
                }
            }

            /// <summary>
            /// Saves the document twice into the site folder, first as the dated copy and then
            /// under its final name. It uploads both and returns true only when UploadFile answers
            /// "200". No distinction is made between server and local documents. Any exception is
            /// logged, dsError receives an upload error table, and false is returned.
            /// </summary>
            public override bool Save(string pstrFolderID, string pstrFileName, Site pobjSite,
                                                                ref System.ComponentModel.BackgroundWorker pobjBackgroundWorker)
            {
                mblnIsSaveRibbonClicked = true;
                // Held as object so it can be passed by ref to SaveAs; stays null if an exception
                // occurs before it is assigned.
                Object pathName = null;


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

                    mstrLastFolderID = strFolderID;

                    object filename = Helper.GetDirectoryPath(pobjSite.Name, strFolderID) + "\\" + pstrFileName;
                    // Dated copy: an underscore, today's date as dd-MMM-yyyy, another underscore,
                    // then the file name, in the same folder as the final file.
                    pathName = Helper.GetDirectoryPath(pobjSite.Name, strFolderID) + "\\_" + DateTime.Now.ToString("dd-MMM-yyyy") + "_" + pstrFileName;

                    object objMissing = System.Reflection.Missing.Value;
                    object objFalse = false;

                    if (File.Exists(pathName.ToString()))
                    {
                        File.Delete(pathName.ToString());
                    }

                    mobjDocument.SaveAs(ref pathName, ref objMissing, ref objMissing,
                                                                          ref objMissing, ref objMissing,
                                                                          ref objMissing, ref objFalse,
                                                                          ref objMissing, ref objMissing,
                                                                          ref objMissing, ref objMissing,
                                                                          ref objMissing, ref objMissing,
                                                                          ref objMissing, ref objMissing,
                                                                          ref objMissing);


                    if (File.Exists(filename.ToString()))
                    {
                        File.Delete(filename.ToString());
                    }

                    // The second SaveAs moves the open document to filename, so the dated copy is
                    // no longer held open when finally deletes it.
                    mobjDocument.SaveAs(ref filename, ref objMissing, ref objMissing,
                                                            ref objMissing, ref objMissing,
                                                            ref objMissing, ref objFalse,
                                                            ref objMissing, ref objMissing,
                                                            ref objMissing, ref objMissing,
                                                            ref objMissing, ref objMissing,
                                                            ref objMissing, ref objMissing,
                                                            ref objMissing);

                    // UploadFile receives pstrFolderID as passed, even when the paths were built
                    // from LastFolderID.
                    strResponse = UploadFile(pstrFolderID, pathName.ToString(), filename.ToString(), pstrFileName, pobjSite,
                                                                                   ref pobjBackgroundWorker);

                    if (strResponse == "200")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Helper.WriteToLogFile("WordDocument.cs-  Save() -  " + ex.Message, LoggingLevel.DEBUG);
                    dsError = GetUploadErrorDataSet("Error in Uploading file!");

                    return false;
                }
                finally
                {
                    // Runs before either return value reaches the caller. If pathName is still
                    // null, ToString throws inside the inner try and the empty catch absorbs it.
                    mblnIsSaveRibbonClicked = false;
                    try
                    {
                        File.Delete(pathName.ToString().Trim());
                    }
                    catch (Exception)
                    { }
                }

            }

            /// <summary>
            /// Merges the file at pstrFileToMerge into this document inside the user's own Word
            /// instance. In review mode the differences stay as tracked revisions; otherwise they
            /// are accepted and hidden, leaving plain merged content. It returns false after
            /// logging any failure.
            /// </summary>
            public override bool Merge(string pstrFileToMerge, bool pblnIsReview, int pintVersionNo)
            {
                object nullObject = System.Reflection.Missing.Value;

                object trueObject = true, falseObject = false;
                object pathToMergewith = pstrFileToMerge;
                try
                {
                    Microsoft.Office.Interop.Word.Application wordApplication = mobjDocument.Application;


                    // The incoming file opens read-only, invisible and outside the recent-files
                    // list.
                    Microsoft.Office.Interop.Word.Document targetDoc =
                        wordApplication.Documents.Open(ref pathToMergewith, ref nullObject, ref trueObject,
                                                  ref falseObject, ref nullObject, ref nullObject,
                                                   ref nullObject, ref nullObject, ref nullObject,
                                                   ref nullObject, ref nullObject, ref falseObject,
                                                   ref nullObject, ref nullObject, ref nullObject,
                                                   ref nullObject);
                    if (pblnIsReview)
                    {
                        // Tracking is switched on before merging so the review path keeps
                        // differences as revisions; it is not switched off afterwards.
                        mobjDocument.TrackRevisions = true;
                    }

                    Microsoft.Office.Interop.Word.Document mergedDoc =
                        wordApplication.MergeDocuments(mobjDocument, targetDoc, Microsoft.Office.Interop.Word.WdCompareDestination.wdCompareDestinationOriginal,
                                                 WdGranularity.wdGranularityWordLevel, true, true,
                                                 true, true, true, true, true, true,
                                                 true, true, string.Empty, string.Empty,
                                                 WdMergeFormatFrom.wdMergeFormatFromRevised);
                    if (pblnIsReview == false)
                    {
                        // Outside review mode every difference is accepted and revision marks are
                        // hidden.
                        mobjDocument.AcceptAllRevisions();
                        mobjDocument.ShowRevisions = false;
                    }

                    object saveChanges = System.Reflection.Missing.Value;
                    object originalFormat = System.Reflection.Missing.Value;
                    object routeDocument = System.Reflection.Missing.Value;
                    targetDoc.Close(ref saveChanges, ref originalFormat,
                                                ref routeDocument);



                    mobjProperties.VersionNo = pintVersionNo.ToString();


                    UC_ExpanderControl.RefreshDocumentInformation();
                    // Brings the user's document back to the front after the incoming file was
                    // opened and closed in the same Word.
                    mobjDocument.Activate();
                    return true;
                }
                catch (Exception ex)
                {
                    Utility.Helper.WriteToLogFile("WordDocument.cs-  Merge() -  " + ex.Message, LoggingLevel.DEBUG);
                    return false;
                }
            }


            /// <summary>
            /// wdDoNotSaveChanges discards unsaved edits when the document closes; errors are
            /// logged, not thrown.
            /// </summary>
            public override void Close()
            {
                try
                {
                    object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    object originalFormat = mobjMissing;
                    object routeDocument = mobjMissing;
                    mobjDocument.Close(ref saveChanges, ref originalFormat, ref routeDocument);
                }
                catch (Exception ex)
                {
                    Utility.Helper.WriteToLogFile("WordDocument.cs- Close() - " + ex.Message, LoggingLevel.DEBUG);
                }
            }

            /// <summary>
            /// Word's Reload re-reads the document from its file. VersionNo changes only if that
            /// succeeds; any exception is swallowed and the old version number stays.
            /// </summary>
            public override void Reload(int pintVersionNo)
            {
                try
                {
                    mobjDocument.Reload();
                    mobjProperties.VersionNo = pintVersionNo.ToString();
                }
                catch (Exception)
                { }
            }
        }
    }
