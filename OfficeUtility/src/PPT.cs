using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.PowerPoint;
using Utility;

namespace OfficeUtility
{
    public class PPT
    {
        /// <summary>
        /// Merge two documents.
        /// </summary>
        /// <param name="pobjDocument">Document which has to be merge.</param>
        /// <param name="pstrFileToMerge">File Path of the file which contains new changes.</param>
        /// <param name="pblnIsReview">True to leave the merged changes in review; false to accept them all and end the review.</param>
        public static bool Merge(Presentation pobjDocument, string pstrFileToMerge ,bool pblnIsReview)
        {
            try
            {
                if (pobjDocument.InMergeMode)
                {
                    DialogResult dr = MessageBox.Show("'" + pobjDocument.Name + "' is in Merge Mode. To Merge the new changes you need to exit from Merge Mode. Do you want to exit?", "Merge", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                        pobjDocument.EndReview();
                    else
                        return false;
                }
                pobjDocument.Merge(pstrFileToMerge);

                if (!pblnIsReview)
                {
                    pobjDocument.AcceptAll();
                    pobjDocument.EndReview();
                }
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPT.cs - Merge " + ex.Message, LoggingLevel.ERROR);
                Helper.WriteToLogFile("PPT.cs - Merge " + ex.StackTrace, LoggingLevel.ERROR);
                return false;
            }
        }

        /// <summary>
        /// Get the merge changes or get who changed the changes.
        /// </summary>
        /// <param name="pobjDocument">Document which has to be merge.</param>
        /// <param name="pstrFileToMerge">File Path of the file which contains new changes.</param>
        public static Presentation PreviewMerge(Presentation pobjDocument, string pstrFileToMerge)
        {
            try
            {
                pobjDocument.Merge(pstrFileToMerge);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("PPT.cs - PreviewMerge " + ex.Message, LoggingLevel.ERROR);
                Helper.WriteToLogFile("PPT.cs - PreviewMerge " + ex.StackTrace, LoggingLevel.ERROR);
            }
            return pobjDocument;
        }
    }
}
