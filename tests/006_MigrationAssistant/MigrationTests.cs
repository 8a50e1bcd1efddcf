/*
 * Tests the migration form that imports a previous printer's exported JSON settings into a new
 * queue. The constructor builds a temporary system drive holding the export under
 * Star\futurePRNT\Migration, a spooler folder with two queues, empty OPOS files with an installer
 * registry path, a StandInPrinter on a loopback port and a regsvr32 stub on PATH. Apply runs the
 * form's private ApplyAsync by reflection. Meanwhile Modals closes each modal dialog from a
 * background thread and records its text, so tests assert first on the message sequence and then
 * on spooler folders, registry values, the printer's memory switches and the logo bitmaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MigrationAssistant;
using StandInPrinter;
using Xunit;
using R = MigrationAssistant.Properties.Resource;

namespace Tests.Part006
{
    /// <summary>Environment variables (spooler folder, printer address, PATH) are process-wide: run alone.</summary>
    [CollectionDefinition("SpoolerAndPrinter", DisableParallelization = true)]
    public class SpoolerAndPrinterCollection { }

    /// <summary>While a test holds it, closes every modal dialog (message boxes, the SMCS guide) as it appears and keeps its text.</summary>
    public sealed class Modals : IDisposable
    {
        /// <summary>
        /// Shared by all instances and locked on itself; a new Modals clears it, and entries keep
        /// the order in which dialogs first appeared.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();
        /// <summary>
        /// volatile so that the polling thread sees each change the test thread makes.
        /// </summary>
        private static volatile bool active;

        /// <summary>
        /// The static constructor starts exactly one polling thread per process. It is a background
        /// thread, so it never keeps the test process alive.
        /// </summary>
        static Modals()
        {
            new Thread(() =>
            {
                while (true)
                {
                    // Polls every 100 ms, so a dialog can stay open up to that long before it is
                    // closed.
                    Thread.Sleep(100);
                    try
                    {
                        // ToList copies OpenForms first, because closing forms changes the
                        // collection. A change during that copy throws InvalidOperationException,
                        // which is caught below, and the loop simply tries again on the next poll.
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList().Where(f => active && f.Modal && f.IsHandleCreated))
                        {
                            // Message boxes keep their text in a private msgbox_text field. Forms
                            // without that field are recorded by their Name, as with
                            // "SMCSGuideMsgbox".
                            var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
                            lock (Seen) { if (!Seen.Contains(text ?? f.Name)) Seen.Add(text ?? f.Name); }
                            // BeginInvoke posts Close to the form's own UI thread, since this
                            // polling thread does not own the form.
                            f.BeginInvoke((Action)f.Close);
                        }
                    }
                    catch (InvalidOperationException) { }
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Each MigrationTests instance creates one through its field initializer, so recording
        /// starts empty at the start of every test.
        /// </summary>
        public Modals()
        {
            lock (Seen) Seen.Clear();
            active = true;
        }

        /// <summary>
        /// The thread keeps running after this but leaves forms open until another Modals is
        /// created.
        /// </summary>
        public void Dispose() => active = false;
    }

    [Collection("SpoolerAndPrinter")]
    public class MigrationTests : IDisposable
    {
        /// <summary>
        /// CallerFilePath gives this source file's path at compile time, so the TSP143.json export
        /// and the stubs folder are found next to the sources.
        /// </summary>
        private static readonly string Here = Dir();
        private static string Dir([CallerFilePath] string file = "") => Path.GetDirectoryName(file);

        private const string Previous = "TSP143", NewQueue = "TSP100IV";
        private const string PrintersKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Print\Printers\";
        private readonly string root = Path.Combine(Path.GetTempPath(), "mig006-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Port 0 lets the OS pick a free port; printer.Port is read only after Start.
        /// </summary>
        private readonly Printer printer = new Printer(new Options().Set("listen", "127.0.0.1:0"));
        private readonly Modals modals = new Modals();

        public MigrationTests()
        {
            // This is the Migration folder under SystemDrive, which is set to root below, so the
            // form finds the copied export here.
            string migration = Path.Combine(root, "Star", "futurePRNT", "Migration");
            Directory.CreateDirectory(migration);
            File.Copy(Path.Combine(Here, Previous + ".json"), Path.Combine(migration, Previous + ".json"));
            // The new queue has the TSP143 driver. "Other" has a different driver and must not
            // appear in the form's list of new queues.
            AddQueue(NewQueue, "Star TSP100 Cutter (TSP143)");
            AddQueue("Other", "Star MCP31");
            Directory.CreateDirectory(Path.Combine(root, "opos"));
            foreach (string f in new[] { "OPOSPOSPrinter.ocx", "OPOSCashDrawer.ocx", "POSPrinterSO.dll", "CashDrawerSO.dll" })
                File.WriteAllText(Path.Combine(root, "opos", f), "");
            // The OPOS install path ends in "/". The PSAInstaller key is deleted in Dispose.
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\MivaDex\PSAInstaller\mPOP").SetValue("InstallPath", Path.Combine(root, "opos") + "/");
            printer.Start();
            Environment.SetEnvironmentVariable("SystemDrive", root);
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", Path.Combine(root, "spool"));
            Environment.SetEnvironmentVariable("STANDIN_PRINTER", "127.0.0.1:" + printer.Port);
            // The stub folder is prepended only when it is absent, so PATH does not grow with
            // every test instance.
            string stubs = Path.GetFullPath(Path.Combine(Here, "..", "..", "stubs", "regsvr32"));
            if (!Environment.GetEnvironmentVariable("PATH").Contains(stubs))
                Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        private void AddQueue(string name, string driver)
        {
            Directory.CreateDirectory(Path.Combine(root, "spool", name));
            File.WriteAllText(Path.Combine(root, "spool", name, "printer"), "driver=" + driver + "\nport=USB001\n");
        }

        public void Dispose()
        {
            // Dialogs are released and the printer stopped before the cleanup. DeleteSubKeyTree
            // with false ignores keys that a failed migration never created.
            modals.Dispose();
            printer.Dispose();
            foreach (string key in new[] { @"SOFTWARE\OLEforRetail", PrintersKey + Previous, @"SYSTEM\ControlSet001\Control\Print\Printers\" + Previous, @"SOFTWARE\MivaDex\PSAInstaller" })
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Reads a private instance field by reflection; a wrong name throws NullReferenceException
        /// because GetField returns null.
        /// </summary>
        private static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Apply as the form runs it (ApplyAsync has no await, so it completes here).</summary>
        private void Apply(string previous)
        {
            // Sets the previous and new queue names as the user's two list selections would.
            using (var form = new MigrationForm { PreviousPrinterQueueName = previous, UserSelectedNewPrinterQueueName = NewQueue })
            {
                var progress = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
                // The returned task is not awaited. Any dialog shown inside the call is closed by
                // Modals, so the call returns without user input.
                typeof(MigrationForm).GetMethod("ApplyAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { progress });
            }
        }

        /// <summary>
        /// Returns null when either the key or the value is missing.
        /// </summary>
        private static object Value(string key, string name) => Registry.LocalMachine.OpenSubKey(key)?.GetValue(name);

        [Fact]
        public void Open_ListsExportsAndTsp100Queues_CloseShowsGuide()
        {
            using (var form = new MigrationForm())
            {
                // The previous list is filled from the exports in the Migration folder. The new
                // list holds only the TSP143-driver queue, not "Other".
                Assert.Equal(new object[] { Previous }, Field<ListBox>(form, "PreviousPrinterQueuellistBox").Items.Cast<object>());
                Assert.Equal(new object[] { NewQueue }, Field<ListBox>(form, "NewPrinterQueuellistBox").Items.Cast<object>());
                // Showing the form and pumping messages raises the turn-on-printer message;
                // closing it then brings up the SMCS guide, in that order.
                form.Show();
                Application.DoEvents();
                form.Close();
            }
            Assert.Equal(new[] { R.String_Turn_On_Printer, "SMCSGuideMsgbox" }, Modals.Seen);
        }

        [Fact]
        public void Apply_ImportsIntoPrinterRegistryAndLogoFolders()
        {
            Apply(Previous);

            Assert.Equal(new[] { R.String_Imported_successfully }, Modals.Seen);
            // After a successful import, the new queue's folder is gone and one with the previous
            // name exists, so the new queue was renamed.
            Assert.True(Directory.Exists(Path.Combine(root, "spool", Previous)));
            Assert.False(Directory.Exists(Path.Combine(root, "spool", NewQueue)));
            // The printer's thread updates State, so it is read under the printer's lock; the
            // expected switch values come from the TSP143.json export.
            lock (printer.Lock)
                Assert.Equal(new Dictionary<int, ushort> { { 0, 0 }, { 1, 0x0012 }, { 2, 0x0011 }, { 3, 0x2001 }, { 4, 0 }, { 8, 0x1200 } }, printer.State.MemorySwitches);
            Assert.Equal(1, Value(PrintersKey + Previous, "AutoRestartFailedJobs"));
            string driverData = @"SYSTEM\ControlSet001\Control\Print\Printers\" + Previous + @"\PrinterDriverData";
            Assert.Equal(300, Value(driverData, "CashDrawer1PulseWidth"));
            Assert.Equal(1, Value(driverData, "PrintSpeed"));
            Assert.Equal(39, Value(driverData, "FeatureKeywordSize"));
            Assert.Equal("TSP100IV_1", Value(@"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter", "PosPrinter1"));
            Assert.Equal("TSP100IVU", Value(@"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter\TSP100IV_1", "Model"));
            Assert.Equal("0", Value(@"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\TSP100IV_CD_1", "Port"));
            // The logos go to root\Star\TSP143\StarRasterLogoData, one subfolder per slot, with
            // 0.bmp in each.
            string logos = Path.Combine(root, "Star", Previous, "StarRasterLogoData");
            foreach (string slot in new[] { "StartDoc", "EndDoc" })
                using (var bmp = new Bitmap(Path.Combine(logos, slot, "0.bmp")))
                {
                    // The first byte 0xF0: four set bits (white in the raster) are stored inverted.
                    Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), bmp.GetPixel(0, 0).ToArgb());
                    // Pixels 4 to 7 come from that byte's four clear bits and show white.
                    Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(4, 0).ToArgb());
                }
            // GetFiles does not search subfolders, so this checks that no bitmap lands directly in
            // the logo folder, only in the slot subfolders.
            Assert.Empty(Directory.GetFiles(logos, "*.bmp"));
        }

        [Fact]
        public void Apply_TwoDrawersOnChannelZero_EachGetsOneSuffix()
        {
            string file = Path.Combine(root, "Star", "futurePRNT", "Migration", Previous + ".json");
            string drawer = "{ \"name\": \"TSP100IV_CD_N\", \"active\": \"1\", \"cap_status\": \"1\", \"channel1\": \"0\", \"off_pulse\": \"200\", \"on_pulse\": \"200\", \"logical_device_list\": [ \"CashDrawerN\" ] }";
            string json = File.ReadAllText(file);
            // Cuts the export at "cash_drawer_list" and appends a two-drawer list plus two closing
            // braces. This only gives valid JSON if that list is the last member of an object
            // nested one level deep. Replacing "N" turns the template into
            // TSP100IV_CD_1/CashDrawer1 and TSP100IV_CD_2/CashDrawer2, both on channel 0.
            json = json.Substring(0, json.IndexOf("\"cash_drawer_list\"")) + "\"cash_drawer_list\": [ " + drawer.Replace("N", "1") + ", " + drawer.Replace("N", "2") + " ] } }";
            File.WriteAllText(file, json);

            Apply(Previous);

            Assert.Equal(new[] { R.String_Imported_successfully }, Modals.Seen);
            // Both drawers share channel 0 and are expected to get the same model string
            // "TSP100IVU(2)".
            foreach (string name in new[] { "TSP100IV_CD_1", "TSP100IV_CD_2" })
                Assert.Equal("TSP100IVU(2)", Value(@"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\" + name, "Model"));
        }

        [Fact]
        public void Apply_MissingExportFile_FailsBeforeAnyChange()
        {
            // "Gone" has no export file, so the failure message appears, the new queue is not
            // renamed and no memory-switch command reaches the printer.
            Apply("Gone");

            Assert.Equal(new[] { R.String_Migration_Failure_Message }, Modals.Seen);
            Assert.True(Directory.Exists(Path.Combine(root, "spool", NewQueue)));
            Assert.DoesNotContain(printer.Record, l => l.Contains("msw"));
        }

        [Fact]
        public void Apply_MissingDriverSetting_FailsAfterMemorySwitches()
        {
            string file = Path.Combine(root, "Star", "futurePRNT", "Migration", Previous + ".json");
            // Renaming the "etb_setting" key makes the driver-settings step fail partway through.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"etb_setting\"", "\"unused\""));

            Apply(Previous);

            Assert.Equal(new[] { R.String_Migration_Failure_Message }, Modals.Seen);
            // The memory switches were already stored before the failure and are not rolled back,
            // while the queue's registry value was never written.
            Assert.Contains(printer.Record, l => l.StartsWith("CMD msw-store"));
            Assert.Null(Value(PrintersKey + Previous, "AutoRestartFailedJobs"));
        }

        [Fact]
        public void Apply_PreviousQueueNameTaken_AsksToRemoveIt()
        {
            // A queue with the previous name already exists, so Apply stops with the remove-queue
            // message and the new queue keeps its own name.
            AddQueue(Previous, "Star TSP100 Cutter (TSP143)");

            Apply(Previous);

            Assert.Equal(new[] { R.String_Remove_Printer_Queue_Message }, Modals.Seen);
            Assert.True(Directory.Exists(Path.Combine(root, "spool", NewQueue)));
        }
    }
}
