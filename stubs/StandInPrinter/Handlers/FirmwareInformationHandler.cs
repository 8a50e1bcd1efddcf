// Part of the stand-in printer (stubs/StandInPrinter): answers the firmware query.
using System.Collections.Generic;
using System.Text;

namespace StandInPrinter
{
    /// <summary>ESC # * LF NUL → "&lt;model&gt; Ver&lt;firmware&gt;" LF NUL. Settings: model, firmware.</summary>
    public class FirmwareInformationHandler : Handler
    {
        private static readonly byte[] Command = { 0x1b, 0x23, 0x2a, 0x0a, 0x00 };

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int m = Match(buf, offset, count, Command);
            if (m != 1) { return m; }
            reply.AddRange(Encoding.ASCII.GetBytes(printer.State.ModelName + " Ver" + printer.State.FirmwareVersion + "\n\0"));
            printer.Log("CMD firmware-information");
            return Command.Length;
        }
    }
}
