// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's identifier query that
// 008 (MivaDex.VelvoRia) sends after opening, to remember the printer on every interface.
using System.Collections.Generic;
using System.Text;

namespace StandInPrinter
{
    /// <summary>
    /// ESC GS ) I 1 0 'I' → ESC GS ) I 1 0 '1', "LaNmA=&lt;mac&gt;,UsSrN=&lt;USB serial number&gt;" LF NUL,
    /// wrapped by StatusFrame.Wrap (the USB serial number only while it is enabled).
    /// </summary>
    public class VelvoRiaDeviceInfoHandler : Handler
    {
        private static readonly byte[] Command = { 0x1b, 0x1d, 0x29, 0x49, 0x01, 0x00, 0x49 };
        private static readonly byte[] ReplyHeader = { 0x1b, 0x1d, 0x29, 0x49, 0x01, 0x00, 0x31 };

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int m = Match(buf, offset, count, Command);
            if (m != 1) { return m; }
            PrinterState s = printer.State;
            var payload = new List<byte>(ReplyHeader);
            payload.AddRange(Encoding.ASCII.GetBytes("LaNmA=" + s.MacAddress + (s.SerialNumberEnabled ? ",UsSrN=" + s.SerialNumber : "") + "\n\0"));
            reply.AddRange(StatusFrame.Wrap(s, payload));
            printer.Log("CMD device-info");
            return Command.Length;
        }
    }
}
