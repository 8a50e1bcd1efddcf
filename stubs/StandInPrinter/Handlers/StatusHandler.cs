// Part of the stand-in printer (stubs/StandInPrinter): answers the status query.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// ESC ACK SOH → 9 status bytes: 0x23, 0x86, then byte 2 with bit 3 set while offline, the
    /// rest 0. Setting: offline (true/false).
    /// </summary>
    public class StatusHandler : Handler
    {
        private static readonly byte[] Command = { 0x1b, 0x06, 0x01 };

        public override void Configure(Options options, PrinterState state)
        {
            state.Offline = options.GetBool("offline", state.Offline);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int m = Match(buf, offset, count, Command);
            if (m != 1) { return m; }
            reply.AddRange(new byte[] { 0x23, 0x86, (byte)(printer.State.Offline ? 0x08 : 0x00), 0, 0, 0, 0, 0, 0 });
            printer.Log("CMD status");
            return Command.Length;
        }
    }
}
