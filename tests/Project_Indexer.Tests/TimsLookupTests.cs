using System;
using System.IO;
using Project_Indexer;
using TIMS;
using Xunit;

namespace Project_Indexer.Tests
{
    /// <summary>
    /// Methods.getTIMSPIDProp against the stubs/ map service replacement, reached through the proxy
    /// setting as the program's fixed address would be.
    /// </summary>
    public class TimsLookupTests
    {
        private static readonly TimsServer server = start();

        private static TimsServer start()
        {
            // Port 0 is passed, and the port actually used is read back from Port to build the
            // proxy address.
            TimsServer timsServer = new TimsServer(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tims-projects.tsv"));
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + timsServer.Port);
            return timsServer;
        }

        [Fact]
        public void GivesTheCountyAndProjectNameOfAPid()
        {
            Assert.Equal("FRA", Methods.getTIMSPIDProp(12345, "LOCALE_SHORT_NME"));
            Assert.Equal("FRA-70-12.34 Pavement Resurfacing", Methods.getTIMSPIDProp(12345, "PROJECT_NME"));
        }

        [Fact]
        public void FallsBackToLayerZeroAndGivesNullForAnUnknownPid()
        {
            // PID 67890 is still found, through the fallback to layer zero, while 99999 gives null
            // rather than throwing.
            Assert.Equal("HAM", Methods.getTIMSPIDProp(67890, "LOCALE_SHORT_NME"));
            Assert.Null(Methods.getTIMSPIDProp(99999, "LOCALE_SHORT_NME"));
        }
    }
}
