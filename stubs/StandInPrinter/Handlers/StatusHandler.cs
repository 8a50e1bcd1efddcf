// Part of the stand-in printer (stubs/StandInPrinter): answers the status query.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// ESC ACK SOH → the 9 status bytes of StatusFrame.Build: 0x23, 0x06, then byte 2 with bit 3 set
    /// while offline, byte 7 the ETB counter, the rest 0. Setting: offline (true/false).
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
            reply.AddRange(StatusFrame.Build(printer.State));
            printer.Log("CMD status");
            return Command.Length;
        }
    }
}
