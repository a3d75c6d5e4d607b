/*
 * Feeds small LandXML files to Methods.readXML and checks the "|"-joined string it gives. The
 * project's name and desc are always the first two fields. An alignment adds its name and a field
 * of profile names joined by '~', while a surface alone adds its name. A file with neither, or one
 * that doesn't parse, gives "".
 */
using System.IO;
using Project_Indexer;
using Xunit;

namespace Project_Indexer.Tests
{
    /// <summary>
    /// Methods.readXML: the "|" fields an alignment or surface file gives the scan.
    /// </summary>
    public class ReadXmlTests
    {
        private const string project = "<Project name=\"12345_Road\" desc=\"Design\"/>";

        [Theory]
        [InlineData("<Alignment name=\"CL-BX-1\"><CoordGeom/><Profile name=\"p1\"><ProfAlign name=\"VC35\"/></Profile><Profile name=\"p2\"><ProfSurf name=\"XGround\"/></Profile><Profile name=\"p3\"/></Alignment><Surface name=\"Ground\"/>",
            "12345_Road|Design|CL-BX-1| ~VC35~XGround")]
        [InlineData("<Alignment name=\"CL-BP-2\"><CoordGeom/></Alignment>", "12345_Road|Design|CL-BP-2|")]
        [InlineData("<Surface name=\"Existing Ground\"><Definition/></Surface>", "12345_Road|Design|Existing Ground")]
        [InlineData("<Units/>", "")]
        public void GivesTheAlignmentOrSurfaceFields(string body, string expected)
        {
            // GetTempFileName makes an empty file, which is then overwritten with the XML.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<LandXML>" + project + body + "</LandXML>");

            Assert.Equal(expected, Methods.readXML(file));
        }

        [Fact]
        public void GivesNothingForABrokenFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<LandXML>" + project + "<Alignment name=\"CL");

            Assert.Equal("", Methods.readXML(file));
        }
    }
}
