/*
 * Builds a throwaway PID folder of sample files, calls Methods.getFiles on it and checks which
 * paths come back. Both sides are sorted before comparing, so only the set of paths matters, not
 * the order.
 */
using System.IO;
using System.Linq;
using Project_Indexer;
using Xunit;

namespace Project_Indexer.Tests
{
    /// <summary>
    /// Methods.getFiles: which top-level folders of a PID folder the scan searches.
    /// </summary>
    public class GetFilesTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random temp parent
        /// holding a "12345_Road" folder.
        /// </summary>
        private readonly string pidFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "12345_Road");

        /// <summary>
        /// Creates any missing parent folders and writes the relative path as the file's content.
        /// It returns the full path, which the asserts then expect back.
        /// </summary>
        private string write(string relativePath)
        {
            string path = Path.Combine(pidFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, relativePath);
            return path;
        }

        [Fact]
        public void SearchesTheDesignSurveyAndEngineeringFoldersWithTheirSubfolders()
        {
            string design = write("400-Design/Basemaps/bm.dgn");
            string survey = write("300-Survey/field.dgn");
            string engineering = write("200-Engineering/notes.txt");
            // "SurveyData" is left out of the expected set although its name contains "Survey", so
            // only the exact folder names count.
            write("SurveyData/other.dgn");
            write("900-Misc/misc.dgn");
            write("readme.txt");

            string[] files = Methods.getFiles(pidFolder);

            Assert.Equal(new[] { design, engineering, survey }.OrderBy(f => f), files.OrderBy(f => f));
        }

        [Fact]
        public void RoadwayFolderListsItsOwnFilesOnce()
        {
            // The Roadway file and the one in its Sheets subfolder must each come back exactly
            // once.
            string[] roadway = { write("Roadway/plan.dgn"), write("Roadway/Sheets/sheet.dgn") };
            write("900-Misc/misc.dgn");
            write("readme.txt");

            Assert.Equal(roadway.OrderBy(f => f), Methods.getFiles(pidFolder).OrderBy(f => f));
        }

        [Fact]
        public void ListsEveryFileWhenNoFolderMatches()
        {
            // Neither path is under a folder the scan looks for, yet both are expected back.
            string[] all = { write("900-Misc/misc.dgn"), write("readme.txt") };

            Assert.Equal(all.OrderBy(f => f), Methods.getFiles(pidFolder).OrderBy(f => f));
        }
    }
}
