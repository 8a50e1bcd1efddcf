// Part of the stand-in printer (stubs/StandInPrinter): the SMCS on/off commands.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// Setting frames: 0x20 set SMCS (data: 0/1; only while logged in), 0x21 SMCS query (reply
    /// 0/1). With smcs-supported false the printer ignores both, as older firmware does.
    /// Settings: smcs (default false), smcs-supported (default true).
    /// </summary>
    public class SmcsHandler : Handler
    {
        private static readonly byte[] Functions = { 0x20, 0x21 };

        public override void Configure(Options options, PrinterState state)
        {
            state.SmcsEnabled = options.GetBool("smcs", state.SmcsEnabled);
            state.SmcsSupported = options.GetBool("smcs-supported", state.SmcsSupported);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int used = SettingFrame.Parse(buf, offset, count, Functions, out byte fn, out byte[] data);
            if (used <= 0) { return used; }
            PrinterState s = printer.State;
            if (!s.SmcsSupported)
            {
                printer.Log("CMD smcs ignored: not supported");
            }
            else if (fn == 0x20)
            {
                bool ok = s.LoggedIn && data.Length == 1;
                if (ok) { s.SmcsEnabled = data[0] != 0; }
                printer.Log("CMD set-smcs " + (ok ? s.SmcsEnabled.ToString() : "refused"));
            }
            else
            {
                SettingFrame.Reply(reply, fn, (byte)(s.SmcsEnabled ? 1 : 0));
                printer.Log("CMD smcs-state " + s.SmcsEnabled);
            }
            return used;
        }
    }
}
