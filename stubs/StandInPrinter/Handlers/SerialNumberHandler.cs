// Part of the stand-in printer (stubs/StandInPrinter): the USB serial number, as 009's Legacy
// implementation (USBSerialNumberByLegacy) reads and writes it, and the print-settings command.
//   setting frame 0x50 query  -> reply 0x50 with data: enabled (0/1), then the number in ASCII
//   setting frame 0x51 set    data: enabled (0/1), then the number in ASCII (may be empty)
//   ESC ? LF NUL              prints the current settings (recorded)
// Settings: serial (default empty), serial-enabled (default false).
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        public bool SerialNumberEnabled;
    }

    public class SerialNumberHandler : Handler
    {
        private static readonly byte[] Functions = { 0x50, 0x51 };
        private static readonly byte[] PrintSettings = { 0x1b, 0x3f, 0x0a, 0x00 };

        public override void Configure(Options options, PrinterState state)
        {
            state.SerialNumber = options.Get("serial", state.SerialNumber);
            state.SerialNumberEnabled = options.GetBool("serial-enabled", state.SerialNumberEnabled);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            PrinterState s = printer.State;
            int m = Match(buf, offset, count, PrintSettings);
            if (m == 1)
            {
                printer.Log("CMD print-settings serial=" + s.SerialNumber + " enabled=" + s.SerialNumberEnabled);
                return PrintSettings.Length;
            }
            int used = SettingFrame.Parse(buf, offset, count, Functions, out byte fn, out byte[] data);
            if (used <= 0) { return m == NeedMore ? NeedMore : used; }
            if (fn == 0x50)
            {
                SettingFrame.Reply(reply, fn, new[] { (byte)(s.SerialNumberEnabled ? 1 : 0) }.Concat(Encoding.ASCII.GetBytes(s.SerialNumber)).ToArray());
                printer.Log("CMD serial-number-query");
            }
            else if (data.Length >= 1)
            {
                s.SerialNumberEnabled = data[0] != 0;
                s.SerialNumber = Encoding.ASCII.GetString(data, 1, data.Length - 1);
                printer.Log("CMD set-serial-number " + s.SerialNumber + " enabled=" + s.SerialNumberEnabled);
            }
            return used;
        }
    }
}
