// Part of the stand-in printer (stubs/StandInPrinter): answers the firmware query.
using System.Collections.Generic;
using System.Text;

namespace StandInPrinter
{
    /// <summary>
    /// ESC # * LF NUL → "&lt;model&gt; Ver&lt;firmware&gt;" LF NUL; on a connection that asked for status
    /// frames (008's open) ESC # * , and that, wrapped by StatusFrame.Wrap. Settings: model, firmware.
    /// </summary>
    public class FirmwareInformationHandler : Handler
    {
        private static readonly byte[] Command = { 0x1b, 0x23, 0x2a, 0x0a, 0x00 };

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int m = Match(buf, offset, count, Command);
            if (m != 1) { return m; }
            var answer = new List<byte>(Encoding.ASCII.GetBytes(printer.State.ModelName + " Ver" + printer.State.FirmwareVersion + "\n\0"));
            if (VelvoRiaStatusHandler.StatusFrames)
            {
                answer.InsertRange(0, new byte[] { 0x1b, 0x23, 0x2a, 0x2c });
                answer = new List<byte>(StatusFrame.Wrap(printer.State, answer));
            }
            reply.AddRange(answer);
            printer.Log("CMD firmware-information");
            return Command.Length;
        }
    }
}
