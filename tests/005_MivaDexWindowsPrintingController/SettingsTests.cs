/*
 * Checks that Settings and SettingsDisplay read a print queue's driver data and one HKLM value,
 * show them on the form's controls, write edits back, restore per-model defaults and replace
 * out-of-range values with defaults. The spooler is a folder named by WINSPOOL_DIR. Each test
 * first calls AddQueue to build the queue folder and the registry value. It then constructs
 * Settings for the queue and initializes either the display with it or the settings alone.
 * Controls are read and set by their names through Find. The temporary folder is unique to each
 * test instance and is deleted in Dispose; the registry value is left in place.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using MivaDex.WindowsPrintingController.Configuration3;
using Xunit;

namespace Tests.Part005
{
    // One queue in the spooler stand-in (WINSPOOL_DIR) plus 005's HKLM value, as the settings form uses them.
    [Collection("Spooler")]
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Name of the queue's subfolder under the spooler folder, and the name every Settings in
        /// this class is opened with.
        /// </summary>
        private const string Queue = "Test005";
        private const string MpopKey = @"SOFTWARE\MivaDex\WindowsPrintingController\mPOP";
        /// <summary>
        /// xUnit builds a new class instance for each test, so the new GUID gives each test an
        /// empty spooler folder of its own.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "spool005-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each "Name=Value" argument becomes a line
        /// "\&lt;tab&gt;Name&lt;tab&gt;REG_DWORD&lt;tab&gt;Value"; for example
        /// "JobProgressTimeout=45" is written as the value name JobProgressTimeout with type
        /// REG_DWORD and value 45. Every '=' is replaced, so names must not contain one.
        /// </summary>
        private void AddQueue(string driver, params string[] data)
        {
            Directory.CreateDirectory(Path.Combine(dir, Queue));
            File.WriteAllText(Path.Combine(dir, Queue, "printer"), "driver=" + driver + "\nport=USB001\nattributes=0x800\n");
            File.WriteAllLines(Path.Combine(dir, Queue, "data"), data.Select(d => "\\\t" + d.Replace("=", "\tREG_DWORD\t")));
            // The variable is process-wide, which is why the class is in the "Spooler" collection,
            // whose tests xUnit runs one after another.
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", dir);
            // Every queue starts with PaperNearEndStatus 1, so the load test expects combo index 1
            // and the second test deletes the value.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MpopKey))
                key.SetValue("PaperNearEndStatus", 1, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Searches nested containers too and takes the first match; an unknown name throws because
        /// the result array is empty.
        /// </summary>
        private static T Find<T>(Control display, string name) where T : Control => (T)display.Controls.Find(name, true)[0];

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void Load_ShowsStoredValues()
        {
            AddQueue("Star MCP31", "JobProgressTimeout=45", "DoCheckedBlockPrinting=1", "AutoRestartFailedJobs=0", "BackgroundStatusIsEnabled=1", "BackgroundStatusInterval=7");
            using (var settings = new Settings(Queue))
            using (var display = new SettingsDisplay())
            {
                display.Initialize(settings);
                // The stored values are all inside their accepted ranges, so they show unchanged;
                // DoCheckedBlockPrinting 1 appears as radioButton_Watch being checked.
                Assert.Equal(45, Find<NumericUpDown>(display, "numericUpDown").Value);
                Assert.True(Find<RadioButton>(display, "radioButton_Watch").Checked);
                Assert.False(Find<CheckBox>(display, "checkBox_AutoRetry").Checked);
                Assert.True(Find<CheckBox>(display, "monitoringStatusCheckBox").Checked);
                Assert.Equal(7, Find<NumericUpDown>(display, "StatusUpDown").Value);
                Assert.Equal(1, Find<ComboBox>(display, "comboBox_PaperNearEndStatus").SelectedIndex);
            }
        }

        [Fact]
        public void Load_WithoutNearEndValue_ShowsStoredValuesAndDefaultNearEnd()
        {
            AddQueue("Star MCP31", "JobProgressTimeout=45", "DoCheckedBlockPrinting=1", "AutoRestartFailedJobs=0", "BackgroundStatusIsEnabled=1", "BackgroundStatusInterval=7");
            // With the value deleted, the combo must fall back to index 0 rather than fail.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(MpopKey, true))
                key.DeleteValue("PaperNearEndStatus");
            using (var settings = new Settings(Queue))
            using (var display = new SettingsDisplay())
            {
                display.Initialize(settings);
                Assert.Equal(45, Find<NumericUpDown>(display, "numericUpDown").Value);
                Assert.Equal(0, Find<ComboBox>(display, "comboBox_PaperNearEndStatus").SelectedIndex);
            }
        }

        [Fact]
        public void Save_WritesPrinterDataAndRegistry()
        {
            // Only two values are stored, so the timeout and interval that get saved come only
            // from the controls set below.
            AddQueue("Star MCP31", "DoCheckedBlockPrinting=1", "AutoRestartFailedJobs=1");
            using (var settings = new Settings(Queue))
            using (var display = new SettingsDisplay())
            {
                display.Initialize(settings);
                // Selecting NoWatch is expected to save DoCheckedBlockPrinting 0.
                // AutoRestartFailedJobs is also expected as 0, even though it was stored as 1 and
                // checkBox_AutoRetry is never touched.
                Find<RadioButton>(display, "radioButton_NoWatch").Checked = true;
                Find<NumericUpDown>(display, "numericUpDown").Value = 100;
                Find<NumericUpDown>(display, "StatusUpDown").Value = 9;
                Find<ComboBox>(display, "comboBox_PaperNearEndStatus").SelectedIndex = 0;
                display.SaveSettings();
            }
            // Assert.Contains does a substring check on the whole file, so line order and the
            // leading backslash do not matter. The single StatusUpDown value 9 must appear under
            // both BackgroundStatusInterval and BackgroundStatusInterval2.
            string data = File.ReadAllText(Path.Combine(dir, Queue, "data"));
            foreach (string line in new[] { "JobProgressTimeout\tREG_DWORD\t100", "DoCheckedBlockPrinting\tREG_DWORD\t0", "AutoRestartFailedJobs\tREG_DWORD\t0",
                                            "BackgroundStatusInterval\tREG_DWORD\t9", "BackgroundStatusInterval2\tREG_DWORD\t9" })
                Assert.Contains(line, data);
            // The combo's index 0 is written back as the DWORD 0, replacing the 1 that AddQueue
            // stored.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(MpopKey))
                Assert.Equal(0, key.GetValue("PaperNearEndStatus"));
        }

        [Fact]
        public void RestoreDefaults_UsesModelDefaults()
        {
            AddQueue("Star TUP500 Presenter (TUP592)", "JobProgressTimeout=20", "BackgroundStatusIsEnabled=0");
            using (var settings = new Settings(Queue))
            using (var display = new SettingsDisplay())
            {
                display.Initialize(settings);
                // RestoreDefaults overwrites the loaded 20 and disabled monitoring with this
                // driver's defaults: a timeout of 180, monitoring on and auto retry on.
                display.RestoreDefaults();
                Assert.Equal(180, Find<NumericUpDown>(display, "numericUpDown").Value);
                Assert.True(Find<CheckBox>(display, "monitoringStatusCheckBox").Checked);
                Assert.True(Find<CheckBox>(display, "checkBox_AutoRetry").Checked);
            }
        }

        [Fact]
        public void OutOfRangeValues_FallBackToDefaults_MissingQueueThrows()
        {
            // 601 is one past the upper bound of 600 passed in the GetIntValue call below, and an
            // interval of 0 is also rejected; Initialize replaces both with the class defaults.
            AddQueue("Star MCP31", "JobProgressTimeout=601", "BackgroundStatusInterval=0");
            using (var settings = new Settings(Queue))
            {
                settings.Initialize();
                Assert.Equal(Settings.JOB_PROGRESS_TIMEOUT_DEFAULT, settings.JobProgressTimeout);
                Assert.Equal(Settings.BACKGROUND_STATUS_INTERVAL_DEFAULT, settings.BackgroundStatusInterval);
                bool defaulted = false;
                // For the same name and the bounds 2 to 600 with fallback 15, this direct read is
                // expected to throw rather than default.
                Assert.ThrowsAny<Exception>(() => settings.GetIntValue(Settings.JOB_PROGRESS_TIMEOUT, false, 2, 600, 15, ref defaulted));
            }
            // A queue with no folder fails in the constructor, so Settings opens the queue when it
            // is built, not in Initialize.
            Assert.Throws<Win32Exception>(() => new Settings("NoSuchQueue"));
        }
    }
}
