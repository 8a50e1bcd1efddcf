using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using StandInPrinter;
using Tests.Part006;
using USBSerialNumberSettingUtility;
using Xunit;
using R = USBSerialNumberSettingUtility.Properties.Resources;

namespace Tests.Part009
{
    /// <summary>009's form for a queue of the spooler stand-in, against the stand-in printer in-process.</summary>
    [Collection("SpoolerAndPrinter")]
    public class SerialNumberTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own spool folder.
        /// </summary>
        private readonly string spool = Path.Combine(Path.GetTempPath(), "spool009-" + Guid.NewGuid().ToString("N"));
        private readonly Modals modals = new Modals();
        private Printer printer;
        private USBSerialNumberSettingForm form;

        private void Open(string driver, params string[] settings)
        {
            Directory.CreateDirectory(Path.Combine(spool, "Q1"));
            // The queue file names the driver, which the tests vary to change the form's
            // behaviour, and the USB001 port passed to the form.
            File.WriteAllText(Path.Combine(spool, "Q1", "printer"), "driver=" + driver + "\nport=USB001\n");
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", spool);
            // Listening on port 0 lets the system pick a free port, which is read back from
            // printer.Port after Start.
            var options = new Options().Set("listen", "127.0.0.1:0").Set("serial", "ABCD1234").Set("serial-enabled", "true");
            // Extra settings come as name, value pairs and can override the defaults set just
            // above.
            for (int i = 0; i < settings.Length; i += 2) { options.Set(settings[i], settings[i + 1]); }
            printer = new Printer(options);
            printer.Start();
            // This is set only after Start, since the chosen port is not known before then.
            Environment.SetEnvironmentVariable("STANDIN_PRINTER", "127.0.0.1:" + printer.Port);
            form = new USBSerialNumberSettingForm("Q1", "USB001");
            // Reading Handle creates the window handle without showing the form.
            _ = form.Handle;
        }

        public void Dispose()
        {
            form?.Dispose();
            printer?.Dispose();
            modals.Dispose();
            Directory.Delete(spool, true);
        }

        private T Field<T>(string name) => (T)typeof(USBSerialNumberSettingForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private void Call(string name) => typeof(USBSerialNumberSettingForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

        [Fact]
        public void Read_ShowsPrinterNumber_ApplyOnlyForAllowedLengths()
        {
            Open("Star TSP100");
            Assert.True(form.CheckPrinterConnection());
            Call("ReadSettings");

            Assert.Equal("ABCD1234", Field<TextBox>("textBox_CurrentSerialNumber").Text);
            Assert.True(Field<CheckBox>("checkBox_UseSerialNumber").Checked);
            Button apply = Field<Button>("button_Apply");
            Assert.False(apply.Enabled);
            TextBox input = Field<TextBox>("textBox_NewSerialNumber");
            var enabled = new List<bool>();
            // "ABC12" has 5 characters and leaves Apply disabled, while the empty text and the
            // 8-character "ABCD5678" enable it.
            foreach (string text in new[] { "ABC12", "", "ABCD5678" })
            {
                input.Text = text;
                enabled.Add(apply.Enabled);
            }
            Assert.Equal(new[] { false, true, true }, enabled);
        }

        [Fact]
        public void Apply_WritesNewNumberToPrinter()
        {
            Open("Star TSP100");
            Field<TextBox>("textBox_NewSerialNumber").Text = "NEWSERIAL1234567";
            // Unchecking the box checks that the enabled flag is written to the printer together
            // with the new number.
            Field<CheckBox>("checkBox_UseSerialNumber").Checked = false;

            Call("WriteSerialNumberSettings");

            Assert.Equal(new[] { R.String_Success_Description_New }, Modals.Seen);
            // The printer's state is read under the lock it exposes, so the checks see it
            // consistently.
            lock (printer.Lock)
            {
                Assert.Equal("NEWSERIAL1234567", printer.State.SerialNumber);
                Assert.False(printer.State.SerialNumberEnabled);
            }
        }

        [Fact]
        public void OldPop10_PrintsSettingsInsteadOfReading()
        {
            // Firmware 3.5 on a POP10 driver makes the form disable the current-number box and
            // limit new numbers to 8 characters.
            Open("Star POP10", "firmware", "3.5");
            Assert.False(Field<TextBox>("textBox_CurrentSerialNumber").Enabled);
            Assert.Equal(8, Field<TextBox>("textBox_NewSerialNumber").MaxLength);

            Call("ReadSettings");

            Assert.Empty(Modals.Seen);
            // For this model, reading sends a print-settings command and never the serial-number
            // query, and no dialog appears.
            Assert.Contains(printer.Record, l => l.StartsWith("CMD print-settings"));
            Assert.DoesNotContain(printer.Record, l => l.Contains("serial-number-query"));
        }

        [Fact]
        public void OfflinePrinter_FailsConnectionCheck_UnknownQueueThrows()
        {
            Open("Star TSP100", "offline", "true");
            Assert.False(form.CheckPrinterConnection());
            Assert.Equal(new[] { R.String_Printer_Offline }, Modals.Seen);
            // A queue name absent from the spool folder makes the constructor throw
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => new USBSerialNumberSettingForm("Nope", "USB001"));
        }
    }
}
