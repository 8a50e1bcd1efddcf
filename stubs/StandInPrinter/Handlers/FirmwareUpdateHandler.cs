// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's side of a firmware
// update as 008 (MivaDex.VelvoRia) runs it over LAN: the interface query that picks the firmware model,
// and the file transfer of the firmware (the configuration document then names the file; see
// VelvoRiaConfigurationHandler).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        /// <summary>Files received by file transfer (e.g. "firmware.bin"), by name.</summary>
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>The printer's interfaces as the interface query reports them (setting "interfaces").</summary>
        public string Interfaces = "ETHERNET,USB-C,USB-C-I,USB-C-AOA";
    }

    /// <summary>
    /// ESC GS ) I 03 00 '3' 00 00 (interface query) → the same 9 bytes, the interface tags (comma
    /// separated), 0A 00. ESC GS ] F '2' (before a transfer) is taken without answer. ESC GS ] F '1'
    /// nL nH name n1..n4 data (lengths little endian) is a file: the client sends it in chunks of
    /// 131072 bytes and waits after each chunk for ESC GS ] F '1' 00 00 00 00 00 00 00 (the last byte
    /// 00 = received). Answers go wrapped by StatusFrame.Wrap. Record: CMD interface-query,
    /// CMD file-transfer-start, CMD file &lt;name&gt; &lt;length&gt; bytes.
    /// </summary>
    public class FirmwareUpdateHandler : Handler
    {
        private const int Chunk = 131072;
        private static readonly byte[] InterfaceQuery = { 0x1b, 0x1d, 0x29, 0x49, 0x03, 0x00, 0x33, 0x00, 0x00 };
        private static readonly byte[] TransferStart = { 0x1b, 0x1d, 0x5d, 0x46, 0x32 };
        private static readonly byte[] File = { 0x1b, 0x1d, 0x5d, 0x46, 0x31 };

        private string fileName;
        private List<byte> fileData;
        private int fileLength;
        private int frameReceived;

        public override void Configure(Options options, PrinterState state)
        {
            state.Interfaces = options.Get("interfaces", state.Interfaces);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            if (fileData != null)
            {
                return Receive(printer, buf, offset, count, reply);
            }

            int m = Match(buf, offset, count, InterfaceQuery);
            if (m == 1)
            {
                var r = new List<byte>(InterfaceQuery);
                r.AddRange(Encoding.ASCII.GetBytes(printer.State.Interfaces));
                r.AddRange(new byte[] { 0x0a, 0x00 });
                reply.AddRange(StatusFrame.Wrap(printer.State, r));
                printer.Log("CMD interface-query");
                return InterfaceQuery.Length;
            }

            if (m == NeedMore) { return m; }

            m = Match(buf, offset, count, TransferStart);
            if (m == 1) { printer.Log("CMD file-transfer-start"); return TransferStart.Length; }
            if (m == NeedMore) { return m; }

            m = Match(buf, offset, count, File);
            if (m != 1) { return m; }
            if (count < 7) { return NeedMore; }
            int nameLength = buf[offset + 5] | (buf[offset + 6] << 8);
            int head = 7 + nameLength + 4;
            if (count < head) { return NeedMore; }
            fileName = Encoding.UTF8.GetString(buf, offset + 7, nameLength);
            fileLength = BitConverter.ToInt32(buf, offset + 7 + nameLength);
            fileData = new List<byte>();
            frameReceived = head;
            return head + Math.Max(0, Receive(printer, buf, offset + head, count - head, reply));
        }

        /// <summary>Takes file data up to the next chunk end; answers at each chunk end and at the file's end.</summary>
        private int Receive(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int take = Math.Min(count, Math.Min(fileLength - fileData.Count, Chunk - frameReceived % Chunk));
            fileData.AddRange(buf.Skip(offset).Take(take));
            frameReceived += take;
            bool done = fileData.Count == fileLength;
            if (done || frameReceived % Chunk == 0)
            {
                reply.AddRange(StatusFrame.Wrap(printer.State, new List<byte>(File) { 0, 0, 0, 0, 0, 0, 0 }));
            }

            if (done)
            {
                printer.State.Files[fileName] = fileData.ToArray();
                printer.Log("CMD file " + fileName + " " + fileLength + " bytes");
                fileData = null;
            }

            return take;
        }
    }
}
