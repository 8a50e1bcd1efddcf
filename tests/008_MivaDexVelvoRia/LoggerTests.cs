/*
 * Checks that the shared logger writes only while started. It points the log-folder variable at a
 * new temporary folder, starts the logger, and makes one factory call that logs its parameter.
 * After stopping, it reads the log back, then makes a second call that must leave the file
 * unchanged. The finally block restores the process for later tests in the collection.
 */
using System;
using System.IO;
using MivaDex.VelvoRia;
using Xunit;

namespace Tests.Part008
{
    /// <summary>VelvoRiaLogger through the logger stand-in: a started logger writes its lines to the folder MIVADEX_VELVORIA_LOG_DIR names.</summary>
    [Collection("StandInPrinter")]
    public class LoggerTests
    {
        [Fact]
        public void StartedLoggerWritesItsFileAndStoppedOneDoesNot()
        {
            // A GUID-named folder means the log file cannot already exist, so everything read back
            // came from this test.
            string folder = Path.Combine(Path.GetTempPath(), "velvoria-log-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "VelvoRia.log");
            Environment.SetEnvironmentVariable("MIVADEX_VELVORIA_LOG_DIR", folder);
            try
            {
                VelvoRiaLogger.Instance.Start();
                StarDeviceDiscoveryManagerFactory.Create(new[] { InterfaceType.Lan });
                VelvoRiaLogger.Instance.Stop();
                string text = File.ReadAllText(file);
                Assert.Contains("StarDeviceDiscoveryManagerFactory#33 Parameter - [Lan]", text);

                StarDeviceDiscoveryManagerFactory.Create(new[] { InterfaceType.Lan });
                // Comparing with the text read right after Stop shows the stopped logger appended
                // nothing for the second call.
                Assert.Equal(text, File.ReadAllText(file));
            }
            finally
            {
                // Stopping again here covers a failed assertion above, so the singleton is not
                // left writing into the folder deleted below.
                VelvoRiaLogger.Instance.Stop();
                Environment.SetEnvironmentVariable("MIVADEX_VELVORIA_LOG_DIR", null);
                if (Directory.Exists(folder)) { Directory.Delete(folder, true); }
            }
        }
    }
}
