using System.IO;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using OfficeUtility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PowerPoint's merge (OfficeUtility.PPT, used by OfficeDocument.DownloadAndMerge for
    /// PowerPoint) on presentations of the Office stand-in, which are real files.
    /// </summary>
    public class OfficeUtilityTests
    {
        [Fact]
        public void PptMerge_AcceptsServerChanges_UnlessReview()
        {
            string lstrDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(lstrDir);
            string lstrLocal = Path.Combine(lstrDir, "Plan.pptx");
            string lstrServer = Path.Combine(lstrDir, "Plan_MergeFile.pptx");
            string lstrServer2 = Path.Combine(lstrDir, "Plan_MergeFile2.pptx");
            File.WriteAllText(lstrLocal, "local");
            File.WriteAllText(lstrServer, "server");
            File.WriteAllText(lstrServer2, "server 2");
            try
            {
                Presentation lobjPresentation = new Application().Presentations.Open(lstrLocal, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);

                // merge without review: changes accepted and the review ended
                Assert.True(PPT.Merge(lobjPresentation, lstrServer, false));
                Assert.False(lobjPresentation.InMergeMode);
                lobjPresentation.Save();
                Assert.Equal("server", File.ReadAllText(lstrLocal));

                // merge and review: the changes stay in review, the presentation is unchanged
                Assert.True(PPT.Merge(lobjPresentation, lstrServer2, true));
                Assert.True(lobjPresentation.InMergeMode);
                lobjPresentation.Save();
                Assert.Equal("server", File.ReadAllText(lstrLocal));
            }
            finally
            {
                Directory.Delete(lstrDir, true);
            }
        }
    }
}
