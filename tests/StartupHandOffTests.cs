/*
 * Checks the server-document hand-off to Word end to end: the test serializes a DocumentProperties
 * file the way the sender does, then has MilaLio's ThisAddIn read it back. The writer uses
 * Helper.GetMangoSpringApplicationDataPath and the reader uses
 * Helper.GetBelveTecApplicationDataPath, so the test only passes when both resolve to the same
 * folder. The read must both restore the fields, including the nested Site, and delete the file.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using OfficeConnectUI;
using Utility;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The server document that UC_OtherFilesInFolder hands to another Office program: written under
    /// Helper.GetMangoSpringApplicationDataPath, read once by that program's ThisAddIn under
    /// Helper.GetBelveTecApplicationDataPath.
    /// </summary>
    [Collection("AppData")]
    public class StartupHandOffTests
    {
        [Fact]
        public void StartupProps_WrittenForWord_AreReadOnceByWordsThisAddIn()
        {
            Site lobjSite = new Site { Name = "Hand-off site", URL = "http://127.0.0.1:1", UserID = "ann@example.test", Cookies = "sid=1" };
            // The Site with its cookie is nested so the round trip also covers the object graph,
            // not just the flat string fields.
            DocumentProperties lobjWritten = new DocumentProperties("1001", "Report.docx", @"C:\docs\Report.docx", "/d/1001", "3", "101", lobjSite, "My Files", "Ann", "today", "", "1700000000");
            // As UC_OtherFilesInFolder.WriteXMLOfficeDocumentProperties writes it for Word.
            using (StreamWriter lobjWriter = new StreamWriter(new FileStream(Helper.GetMangoSpringApplicationDataPath() + "\\" + "Word_StartupProps.xml", FileMode.Create, FileAccess.ReadWrite, FileShare.Read)))
            {
                new XmlSerializer(typeof(DocumentProperties)).Serialize(lobjWriter, lobjWritten, new XmlSerializerNamespaces());
            }

            // Only ReadDocumentProperties is used; the add-in is constructed directly, with a null
            // second argument.
            MilaLio.ThisAddIn lobjAddIn = new MilaLio.ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), null);
            string lstrFile = Helper.GetBelveTecApplicationDataPath() + "\\" + "Word_StartupProps.xml";
            DocumentProperties lobjRead = lobjAddIn.ReadDocumentProperties(lstrFile);

            Assert.Equal("1001", lobjRead.ID);
            Assert.Equal("3", lobjRead.VersionNo);
            Assert.Equal("/d/1001", lobjRead.ShortURL);
            // Nested Site values coming back shows that objSite is serialized inside the document
            // rather than dropped.
            Assert.Equal("Hand-off site", lobjRead.objSite.Name);
            Assert.Equal("sid=1", lobjRead.objSite.Cookies);
            // The file being gone after one read is what makes the hand-off single-use.
            Assert.False(File.Exists(lstrFile));
        }
    }
}
