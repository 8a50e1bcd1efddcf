using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using RemoteConfigSetting;
using StandInPrinter;
using Xunit;

namespace Tests.Part004
{
    /// <summary>004's jobs through its own Communication/StarIOWrapper, against the stand-in printer in-process.</summary>
    [Collection("StandInPrinter")]
    public class RemoteConfigSettingTests : IDisposable
    {
        /// <summary>
        /// Set by Start, or by a test that builds its own printer.
        /// </summary>
        private Printer printer;

        private Communication Start(params string[] settings)
        {
            // Port 0 lets the system choose a free port, and a 300 ms reboot keeps the waits
            // short; a test's extra settings follow as further options.
            printer = new Printer(new Options(new[] { "--listen", "127.0.0.1:0", "--reboot-ms", "300" }.Concat(settings)));
            printer.Start();
            // The chosen port is published before the wrapper opens its port.
            Environment.SetEnvironmentVariable("STANDIN_PRINTER", "127.0.0.1:" + printer.Port);
            var wrapper = new StarIOWrapper("TCP:127.0.0.1", "", 5000);
            Assert.True(wrapper.GetPort());
            return new Communication(wrapper);
        }

        public void Dispose()
        {
            printer?.Dispose();
        }

        [Fact]
        public async Task LoginWithRightPasswordOnly()
        {
            Communication c = Start("--password", "public");
            // A wrong password first, then the right one on the same connection.
            c.LongInToPrinter("wrong");
            Assert.False(await c.IsLoggedInToPrinterAsync());
            c.LongInToPrinter("public");
            Assert.True(await c.IsLoggedInToPrinterAsync());
            c.StarIOWrapper.Close();
        }

        [Fact]
        public async Task FirstLoginPasswordChangeIsStoredAndPrinterComesBack()
        {
            Communication c = Start();
            c.LongInToPrinter("public");
            // A new printer reports the login password as not changed yet.
            Assert.False(await c.IsChanedLogInPasswordAsync());
            c.SetNewLogInPassword("secret1");
            c.SaveNetworkParameter();
            await c.WaitHardwareRest(30000);
            // After the wait the wrapper's port is null, so it is reopened before the next job.
            Assert.Null(c.StarIOWrapper.Port);
            Assert.True(c.StarIOWrapper.GetPort());
            // The reopened connection starts logged out, and only the new password logs in.
            Assert.False(await c.IsLoggedInToPrinterAsync());
            c.LongInToPrinter("secret1");
            Assert.True(await c.IsLoggedInToPrinterAsync());
            Assert.True(await c.IsChanedLogInPasswordAsync());
            c.StarIOWrapper.Close();
        }

        [Fact]
        public async Task ReadsSmcsAndRemoteConfigState()
        {
            Communication c = Start("--smcs", "true", "--remote-config", "false");
            Assert.True(await c.IsSMCSEnablAsync());
            Assert.False(await c.IsRemoteConfigEnablAsync());
            c.StarIOWrapper.Close();
        }

        [Fact]
        public async Task StoreSwitchesSmcsOrRemoteConfig()
        {
            Communication c = Start("--password-changed", "true");
            c.LongInToPrinter("public");
            uint sent = 0;
            // With false as the first argument the job switches SMCS, as the printer's record
            // confirms.
            c.StarIOWrapper.WritePort(c.CreateApplyCommands(false, true), ref sent);
            await c.WaitHardwareRest(30000);
            Assert.True(printer.State.SmcsEnabled);
            Assert.Contains("CMD set-smcs True", printer.Record);

            // The reboot left the port closed, so it is reopened; this time true as the first
            // argument switches remote config.
            Assert.True(c.StarIOWrapper.GetPort());
            c.StarIOWrapper.WritePort(c.CreateApplyCommands(true, true), ref sent);
            await c.WaitHardwareRest(30000);
            Assert.True(printer.State.RemoteConfigEnabled);
        }

        [Fact]
        public async Task ConfigurationDocumentModeReadsAndSetsSmcsThrough008()
        {
            // Builds its own printer on a fixed port with the mC-Label2 model instead of calling
            // Start.
            printer = new Printer(new Options().Set("listen", "127.0.0.1:9100").Set("model", "mC-Label2").Set("reboot-ms", "300")
                .Set("password-changed", "true").Set("smcs", "true"));
            printer.Start();
            Environment.SetEnvironmentVariable("STANDIN_PRINTER", "127.0.0.1:9100"); // 008's fixed LAN port
            // Reads SMCS with the password public, turns it off and writes it back with the
            // password set on the object.
            var smcs = await new RemoteConfigSetting.StarConfigType.GetSmcsSettingUseCase().Execute("TCP:127.0.0.1", "public");
            Assert.True(smcs.IsSmcsEnabled);
            smcs.IsSmcsEnabled = false;
            smcs.webConfigurationPassword = "public";
            await new RemoteConfigSetting.StarConfigType.SetSmcsSettingUseCase().Execute("TCP:127.0.0.1", smcs);
            Assert.False(printer.State.SmcsEnabled);
        }

        [Fact]
        public void FirmwareBelowRangeIsRejectedAndVersionIsReadWithoutCulture()
        {
            Communication c = Start("--model", "mC-Print3", "--firmware", "2.0");
            // GetUninitializedObject makes the form without running any constructor, and
            // SuppressFinalize keeps the finalizer from running on that object.
            var form = (RemoteConfigSettingForm)FormatterServices.GetUninitializedObject(typeof(RemoteConfigSettingForm));
            GC.SuppressFinalize(form);
            // IsSupportedFwVersion is not public, so it is called by reflection on that instance.
            MethodInfo isSupported = typeof(RemoteConfigSettingForm).GetMethod("IsSupportedFwVersion", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.False((bool)isSupported.Invoke(form, new object[] { c.StarIOWrapper.GetFirmwareVersion() }));
            c.StarIOWrapper.Close();

            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal separator, so a culture-sensitive parse would misread
            // 3.0; the check must still pass.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var firmware = new Dictionary<string, string> { { "ModelName", "mC-Print3" }, { "FirmwareVersion", "3.0" } };
                Assert.True((bool)isSupported.Invoke(form, new object[] { firmware }));
                // IsUseRemoteConfigCommand is read after the passing check and must be true.
                Assert.True((bool)typeof(RemoteConfigSettingForm).GetProperty("IsUseRemoteConfigCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
            }
            finally
            {
                // Restores the culture so later code on this thread is not affected.
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
