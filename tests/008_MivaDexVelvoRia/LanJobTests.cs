using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia;
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.Spooler;
using MivaDex.VelvoRia.StarXpandCommand;
using Newtonsoft.Json.Linq;
using StandInPrinter;
using Xunit;

namespace Tests.Part008
{
    /// <summary>
    /// 008's LAN jobs through StarPrinter against the stand-in printer in-process on 127.0.0.1:9100 (the port
    /// 008 connects to; look-up on UDP 22222, status port 9101), with the LAN adapters pointed at loopback.
    /// </summary>
    [Collection("StandInPrinter")]
    public class LanJobTests : IDisposable
    {
        /// <summary>
        /// Set by Open or directly by a test; it stays null when a test starts none, which Dispose
        /// allows for.
        /// </summary>
        private Printer standIn;
        private StarPrinter printer;

        public LanJobTests()
        {
            Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
        }

        /// <summary>Auto switch off unless asked: on, an open writes 008's ConnectionIdentifiers.json and a later one reads it.</summary>
        private async Task<StarPrinter> Open(string model = "mC-Label3", PrinterDelegate monitor = null, bool autoSwitch = false)
        {
            standIn = new Printer(new Options().Set("listen", "127.0.0.1:9100").Set("model", model).Set("reboot-ms", "300")
                .Set("password-changed", "true"));
            standIn.Start();
            // The delegate is set before OpenAsync so it is already in place once the printer is
            // open.
            printer = new StarPrinter(new StarConnectionSettings(InterfaceType.Lan, "127.0.0.1", autoSwitch)) { PrinterDelegate = monitor };
            await printer.OpenAsync();
            return printer;
        }

        public void Dispose()
        {
            try { printer?.CloseAsync().Wait(5000); } catch (AggregateException) { }
            standIn?.Dispose();
        }

        [Fact]
        public async Task OpenLooksUpTheAddressThenConnects()
        {
            // With auto switch the open stores the printer's identifiers in this file: put back what was there.
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MivaDex", "VelvoRia", "ConnectionIdentifiers.json");
            // Keeps the file's bytes, or null when there is no file, so the finally block can
            // restore or delete it.
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            try
            {
                StarPrinter p = await Open(autoSwitch: true);
                Assert.Equal(StarPrinterModel.mCLabel3, p.Information.Model);
                // The Record must hold both the address look-up request and the device-info
                // command.
                Assert.Contains("CMD lan-lookup RQ1.0.0", standIn.Record);
                Assert.Contains("CMD device-info", standIn.Record);
            }
            finally
            {
                if (before == null) { File.Delete(file); } else { File.WriteAllBytes(file, before); }
            }
        }

        /// <summary>A discovery over several interfaces reports through its delegate.</summary>
        private class Finder : StarDeviceDiscoveryManagerDelegate
        {
            public readonly List<StarPrinter> Found = new List<StarPrinter>();
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();

            public override void PrinterFound(object sender, StarPrinter printer)
            {
                // The lock guards Found because the discovery may call back on a thread other than
                // the test's.
                lock (Found) { Found.Add(printer); }
            }

            public override void DiscoveryFinished(object sender)
            {
                Finished.Set();
            }
        }

        [Fact]
        public void LanAndUsbDiscoveryOnLoopbackFindsTheStandInThenFinishes()
        {
            standIn = new Printer(new Options().Set("listen", "127.0.0.1:9100").Set("model", "mC-Label3"));
            standIn.Start();
            var finder = new Finder();
            IStarDeviceDiscoveryManager discovery = StarDeviceDiscoveryManagerFactory.Create(new[] { InterfaceType.Lan, InterfaceType.Usb });
            discovery.DiscoveryTime = 2000;
            discovery.StarDeviceDiscoveryManagerDelegate = finder;
            discovery.StartDiscovery();
            Assert.True(finder.Finished.Wait(10000));
            StarPrinter p = Assert.Single(finder.Found);
            Assert.Equal(StarPrinterModel.mCLabel3, p.Information.Model);
            Assert.Equal("001162000001", p.ConnectionSettings.Identifier);
        }

        private class ThrowingFinder : Finder
        {
            public override void DiscoveryFinished(object sender)
            {
                base.DiscoveryFinished(sender);
                // The base call sets Finished first, so the test still sees the finish despite the
                // exception.
                throw new InvalidOperationException("handler fault");
            }
        }

        [Fact]
        public void DiscoveryStartsAgainAfterItsFinishedHandlerThrew()
        {
            var finder = new ThrowingFinder();
            IStarDeviceDiscoveryManager discovery = StarDeviceDiscoveryManagerFactory.Create(new[] { InterfaceType.Lan });
            discovery.DiscoveryTime = 300;
            discovery.StarDeviceDiscoveryManagerDelegate = finder;
            discovery.StartDiscovery();
            Assert.True(finder.Finished.Wait(5000));
            // Gives the discovery time to unwind from the throwing handler; Reset then makes the
            // second Wait see only the second run's finish.
            Thread.Sleep(100);
            finder.Finished.Reset();
            discovery.StartDiscovery();
            Assert.True(finder.Finished.Wait(5000));
        }

        [Fact]
        public async Task WriteSendsTheBytesAsTheyAre()
        {
            await (await Open()).WriteAsync(new byte[] { 0x41, 0x17, 0x42 });
            SpinWait.SpinUntil(() => standIn.Record.Contains("DATA 41 17 42"), 5000);
            // Skipping to the entry and comparing the rest shows the three bytes arrived as one
            // unchanged DATA entry with nothing recorded after it.
            Assert.Equal(new[] { "DATA 41 17 42" }, standIn.Record.Skip(standIn.Record.IndexOf("DATA 41 17 42")));
        }

        [Fact]
        public async Task PrintWaitsUntilThePrinterCountedTheJobAndFailsWhileOffline()
        {
            StarPrinter p = await Open();
            await p.PrintAsync(Encoding.ASCII.GetBytes("Hi\n"));
            var record = standIn.Record;
            // These comparisons check the order: the ETB reset, then the data, then the etb 1
            // count the print waits for.
            Assert.True(record.IndexOf("CMD etb-reset") < record.IndexOf("DATA 48 69 0A"));
            Assert.True(record.IndexOf("DATA 48 69 0A") < record.IndexOf("CMD etb 1"));

            lock (standIn.Lock) { standIn.State.Offline = true; }
            var e = await Assert.ThrowsAsync<VelvoRiaUnprintableException>(() => p.PrintAsync(new byte[] { 0x41 }));
            Assert.Equal(1000, e.ErrorCode);
        }

        [Fact]
        public async Task StatusComesFromTheStatusPort()
        {
            // With this model the status must come from the status port, as the last assert
            // checks.
            StarPrinter p = await Open("mC-Label2");
            Assert.False((await p.GetStatusAsync()).HasError);
            lock (standIn.Lock) { standIn.State.Offline = true; }
            Assert.True((await p.GetStatusAsync()).HasError);
            Assert.Contains("CMD status-port", standIn.Record);
        }

        private class Monitor : PrinterDelegate
        {
            public readonly SemaphoreSlim Errors = new SemaphoreSlim(0);

            public override void OnError(object sender)
            {
                Errors.Release();
            }
        }

        [Fact]
        public async Task MonitorReportsAnErrorWhenThePrinterGoesOffline()
        {
            var monitor = new Monitor();
            await Open(monitor: monitor);
            lock (standIn.Lock) { standIn.State.Offline = true; }
            // The monitor has to notice the offline state without any call from the test, within
            // ten seconds.
            Assert.True(await monitor.Errors.WaitAsync(10000));
        }

        [Fact]
        public async Task SpooledJobStatusIsReadBack()
        {
            StarPrinter p = await Open();
            // The returned id names the spool job, and its note job1 is read back below.
            int id = await p.PrintAsync(new StarXpandCommandBuilder().AddDocument(new DocumentBuilder().AddPrinter(new PrinterBuilder().ActionPrintText("Hi\n"))).GetCommand(), new StarSpoolJobSettings(true, 30, "job1"));
            StarSpoolJobStatus job = await p.GetSpoolJobStatusAsync(id);
            Assert.Equal(SpoolJobState.PrintSucceeded, job.JobState);
            Assert.Equal(SpoolJobReceivedInterface.Lan, job.JobReceivedInterface);
            Assert.Equal("job1", job.JobSettings.Note);
            // An id the printer never issued fails with argument error 3002.
            var e = await Assert.ThrowsAsync<VelvoRiaArgumentException>(() => p.GetSpoolJobStatusAsync(id + 1));
            Assert.Equal(3002, e.ErrorCode);
        }

        [Fact]
        public async Task ConfigurationIsReadAndSetWithThePassword()
        {
            StarPrinter p = await Open();
            JObject doc = JObject.Parse(await p.GetStarConfigurationAsync("public"));
            // When read with the password public, the password-protected part reports its
            // information as correct.
            Assert.Equal("correct", (string)doc["configurations"][0]["password_protected_settings"]["information"]);

            string set = "{\"configurations\":[{\"interface\":{\"usb\":{\"usb_serial_number_data\":\"SN42\"}}}]}";
            Assert.Equal(StarConfigurationSetResult.Applied, await p.SetStarConfigurationAsync(set));
            Assert.Equal("SN42", standIn.State.SerialNumber);

            // The current password inside this document is wrong, so the write fails with
            // authentication error 4000 and SMCS stays disabled.
            string wrong = "{\"configurations\":[{\"password_protected_settings\":{\"password_protected_settings_current_password\":\"nope\",\"smcs\":{\"control\":\"enable\"}}}]}";
            var e = await Assert.ThrowsAsync<VelvoRiaAuthenticationException>(() => p.SetStarConfigurationAsync(wrong));
            Assert.Equal(4000, e.ErrorCode);
            Assert.False(standIn.State.SmcsEnabled);
        }

        [Fact]
        public async Task OpeningAPrinterThatDoesNotAnswerFailsNotFound()
        {
            // Nothing answers this identifier, so the open is expected to give up after
            // OpenTimeout and fail as not found.
            printer = new StarPrinter(new StarConnectionSettings(InterfaceType.Lan, "00:11:62:99:99:99", false)) { OpenTimeout = 1000 };
            await Assert.ThrowsAsync<VelvoRiaNotFoundException>(() => printer.OpenAsync());
        }

        [Fact]
        public async Task LookUpPortReadsNothingWhileNoReplyIsBuffered()
        {
            var port = new MivaDex.VelvoRia.Internal.RawPort.UdpPort("127.0.0.1", 0, "127.0.0.1", 22222);
            await port.OpenTimedAsync(MivaDex.VelvoRia.Internal.RawPort.UdpPort.OpenTimeout);
            try
            {
                // With no reply queued, the read returns an empty result instead of waiting for
                // one.
                Assert.Empty(await port.ReadAsync(0, 16));
            }
            finally
            {
                // Close2 runs in finally so the socket is released even when the assert fails.
                port.Close2();
            }
        }
    }
}
