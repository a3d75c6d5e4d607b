/*
 * Tests the ProjectWise scan and copy-out against a plain folder standing in as the datasource,
 * set through environment variables. Each document is a file whose content is its own document
 * path, so a copied-out file can be matched to its source. scan() sets MyGlobals.selectedProjID
 * before calling Methods.getPWdocs. It then reads back three parallel MyGlobals lists, which are
 * static state shared by every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ODOTPWWrappers;
using Project_Indexer;
using Xunit;

namespace Project_Indexer.Tests
{
    /// <summary>
    /// The ProjectWise scan and copy-out, through the stubs/ replacement over a datasource folder.
    /// </summary>
    public class ProjectWiseTests
    {
        /// <summary>
        /// The last folder name, "roads", is the same datasource name that address() puts into its
        /// pw: addresses.
        /// </summary>
        private readonly string datasource = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "roads");

        /// <summary>
        /// The variables are process-wide and set anew for each test instance. The work folder is a
        /// sibling, for example ".../roads-working".
        /// </summary>
        public ProjectWiseTests()
        {
            Environment.SetEnvironmentVariable("PW_DATASOURCE", datasource);
            Environment.SetEnvironmentVariable("PW_WORKDIR", datasource + "-working");
        }

        private void write(string documentPath)
        {
            // Turns the backslash document path into nested local folders on any OS, so
            // "D1\12345_Road\x.dgn" becomes D1/12345_Road/x.dgn under the datasource.
            string path = Path.Combine(datasource, documentPath.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, documentPath);
        }

        private static string address(string documentPath)
        {
            // For example, address(@"D1\a.dgn") gives pw:\\roads\Documents\D1\a.dgn.
            return @"pw:\\roads\Documents\" + documentPath;
        }

        /// <summary>
        /// Selects the PID project and scans it; gives PWFiles, PWLocalFiles and PWProjDocIDs row
        /// by row, checking that each id pair names the document listed beside it.
        /// </summary>
        private static string[][] scan(string pidProject)
        {
            MyGlobals.selectedProjID = PWWrappers.aaApi_GetProjectIdByNamePath(pidProject);
            Methods.getPWdocs();

            Assert.Equal(MyGlobals.PWFiles.Count, MyGlobals.PWLocalFiles.Count);
            Assert.Equal(MyGlobals.PWFiles.Count, MyGlobals.PWProjDocIDs.Count);
            for (int i = 0; i < MyGlobals.PWFiles.Count; i++)
            {
                // Each entry is two integers joined by '~'. For example, "7~3" gives 7 and 3,
                // which are passed to getPWDocAddress in that order.
                int[] ids = MyGlobals.PWProjDocIDs[i].Split('~').Select(int.Parse).ToArray();
                Assert.Equal(MyGlobals.PWFiles[i], PWHelpers.getPWDocAddress(ids[0], ids[1]));
            }
            // Rows are sorted by address so the asserts don't depend on the order the scan
            // produces.
            return MyGlobals.PWFiles.Select((file, i) => new[] { file, MyGlobals.PWLocalFiles[i] }).OrderBy(row => row[0]).ToArray();
        }

        [Fact]
        public void ScansTheDesignSurveyAndEngineeringProjectsAndCopiesOutWhatTheScanReads()
        {
            write(@"D1\12345_Road\400-Design\Basemaps\bm.dgn");
            write(@"D1\12345_Road\400-Design\Basemaps\bm.dwg");
            write(@"D1\12345_Road\400-Design\Sheets\plan.dwg");
            write(@"D1\12345_Road\400-Design\align.xml");
            write(@"D1\12345_Road\300-Survey\notes.pdf");
            write(@"D1\12345_Road\900-Misc\misc.dgn");

            // The 900-Misc document is absent from the expected rows, so the scan skips that
            // project here.
            string[][] rows = scan(@"D1\12345_Road");

            Assert.Equal(new[]
            {
                address(@"D1\12345_Road\300-Survey\notes.pdf"),
                address(@"D1\12345_Road\400-Design\align.xml"),
                address(@"D1\12345_Road\400-Design\Basemaps\bm.dgn"),
                address(@"D1\12345_Road\400-Design\Basemaps\bm.dwg"),
                address(@"D1\12345_Road\400-Design\Sheets\plan.dwg")
            }, rows.Select(row => row[0]));
            // The names line up with the sorted rows. An empty local path means the document was
            // listed but not copied out: here notes.pdf and Basemaps\bm.dwg. Path.GetFileName("")
            // gives "".
            Assert.Equal(new[] { "", "align.xml", "bm.dgn", "", "plan.dwg" }, rows.Select(row => Path.GetFileName(row[1])));
            foreach (string[] row in rows.Where(row => row[1] != ""))
            {
                // Stripping the pw: prefix leaves the document path, which is exactly what write()
                // stored, so each copy is shown to come from its own document.
                Assert.Equal(row[0].Substring(address("").Length), File.ReadAllText(row[1]));
            }
        }

        [Fact]
        public void RoadwayProjectTakesEveryChildProjectOnce()
        {
            write(@"D1\12345_Road\Roadway\plan.dgn");
            write(@"D1\12345_Road\900-Misc\misc.dgn");
            write(@"D1\12345_Road\400-Design\bm.dgn");

            // Under a Roadway project, 900-Misc is scanned too, unlike in the test above, and each
            // document appears once.
            Assert.Equal(new[]
            {
                address(@"D1\12345_Road\400-Design\bm.dgn"),
                address(@"D1\12345_Road\900-Misc\misc.dgn"),
                address(@"D1\12345_Road\Roadway\plan.dgn")
            }, scan(@"D1\12345_Road").Select(row => row[0]));
        }

        [Fact]
        public void CopiesTheSelectedIndexWorkbookOut()
        {
            write(@"D1\12345_Road\ProjAdmin\12345_ProjectIndex.xlsx");
            // The trailing backslash in the name path is kept as written.
            MyGlobals.selectedFileProjID = PWWrappers.aaApi_GetProjectIdByNamePath(@"D1\12345_Road\ProjAdmin\");
            PWWrappers.aaApi_SelectDocumentsByProjectId(MyGlobals.selectedFileProjID);
            // Takes numeric property 1 of the first row of that selection as the workbook's
            // document id.
            MyGlobals.selectedFileDocID = PWWrappers.aaApi_GetDocumentNumericProperty(1, 0);

            // Both ways of getting the workbook must give a copy with the workbook's file name and
            // its content.
            foreach (string copy in new[] { Methods.getLocalPathandCheckOutPWExcel(), Methods.getPWExcelLocalPath() })
            {
                Assert.Equal("12345_ProjectIndex.xlsx", Path.GetFileName(copy));
                Assert.Equal(@"D1\12345_Road\ProjAdmin\12345_ProjectIndex.xlsx", File.ReadAllText(copy));
            }

            // A document the project doesn't hold can't be checked out: no path is given.
            MyGlobals.selectedFileDocID = -1;
            Assert.Null(Methods.getLocalPathandCheckOutPWExcel());
        }
    }
}
