/*
 * Checks that ApplicationSettings keeps its three last-used folders through a temporary XML file:
 * a second instance reads back what the first wrote and raises EvtReset while reading, and a file
 * holding other XML makes Read throw FieldAccessException. The finally block deletes the file even
 * when an assertion fails.
 */
using System;
using System.IO;
using Cardio2DPlus;
using Xunit;

namespace Cardio2DPlus.Tests
{
    public class ApplicationSettingsTests
    {
        [Fact]
        public void LastFoldersSurviveARunAndAForeignFileIsRefused()
        {
            // A fresh GUID name keeps this file apart from any other run's.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                var written = new ApplicationSettings(file);
                written.FileLocations.RawDataPath = "/data/raw";
                written.FileLocations.ResultsPath = "/data/results";
                written.FileLocations.LogPath = "/data/log";
                Assert.True(written.Write());

                var read = new ApplicationSettings(file);
                bool reset = false;
                read.EvtReset += sender => reset = true;
                Assert.True(read.Read());
                Assert.True(reset);
                Assert.Equal("/data/raw", read.FileLocations.RawDataPath);
                Assert.Equal("/data/results", read.FileLocations.ResultsPath);
                Assert.Equal("/data/log", read.FileLocations.LogPath);

                File.WriteAllText(file, "<Other><Location/></Other>");
                Assert.Throws<FieldAccessException>(() => new ApplicationSettings(file).Read());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
