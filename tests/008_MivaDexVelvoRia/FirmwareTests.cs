using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.VelvoRia;
using MivaDex.VelvoRia.Setting.Firmware;
using StandInPrinter;
using Xunit;

namespace Tests.Part008
{
    /// <summary>Firmware check and update: versions and data from the folder MIVADEX_FIRMWARE_DIR names, transfer to the stand-in printer.</summary>
    [Collection("StandInPrinter")]
    public class FirmwareTests : IDisposable
    {
        private readonly Printer standIn;
        private readonly StarPrinter printer;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "velvoria-firmware-" + Guid.NewGuid().ToString("N"));

        public FirmwareTests()
        {
            Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
            Environment.SetEnvironmentVariable("MIVADEX_FIRMWARE_DIR", folder);
            Directory.CreateDirectory(folder);
            // The firmware option "1.0" is the value later read back as CurrentVersion.
            standIn = new Printer(new Options().Set("listen", "127.0.0.1:9100").Set("model", "mC-Label3").Set("firmware", "1.0"));
            standIn.Start();
            printer = new StarPrinter(new StarConnectionSettings(InterfaceType.Lan, "127.0.0.1", false));
        }

        public void Dispose()
        {
            try { printer.CloseAsync().Wait(5000); } catch (AggregateException) { }
            standIn.Dispose();
            Environment.SetEnvironmentVariable("MIVADEX_FIRMWARE_DIR", null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task CheckReportsTheNewerVersionAndUpdateTransfersItUnlessTheFolderLacksIt()
        {
            await printer.OpenAsync();
            StarPrinterSettingFirmware firmware = printer.Setting.Firmware;

            // No firmware for the model: the server's "request parameter" error.
            var missing = await Assert.ThrowsAsync<VelvoRiaServerCommunicationException>(() => firmware.CheckVersionsAsync());
            Assert.Equal(8002, missing.ErrorCode);

            // The model's folder: the mC-Label3 variant the stand-in's interfaces pick.
            string model = "MCL32CI";
            Directory.CreateDirectory(Path.Combine(folder, model));
            File.WriteAllText(Path.Combine(folder, model, "version.txt"), "2.0\n");
            // 140000 bytes exceeds one 131072-byte chunk, so the update needs at least two chunks.
            // The byte cast wraps i × 7 modulo 256, so a misplaced chunk would change the content.
            byte[] data = Enumerable.Range(0, 140000).Select(i => (byte)(i * 7)).ToArray(); // more than one 131072-byte chunk
            File.WriteAllBytes(Path.Combine(folder, model, "firmware.bin"), data);

            await firmware.CheckVersionsAsync();
            // version.txt holds "2.0" with a trailing newline, yet LatestVersion is "2.0", so the
            // newline is not part of the version read.
            Assert.Equal("1.0", firmware.CurrentVersion);
            Assert.Equal("2.0", firmware.LatestVersion);

            await firmware.UpdateAsync();
            // The whole file is compared, so every chunk must arrive complete and in order.
            lock (standIn.Lock) { Assert.Equal(data, standIn.State.Files["firmware.bin"]); }
            Assert.Contains(standIn.Record, l => l.StartsWith("CMD set-configuration 0") && l.Contains("firmware.bin"));
        }
    }
}
