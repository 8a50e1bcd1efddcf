// Part of the stand-in printer (stubs/StandInPrinter): the memory-switch commands, in the encoding of
// the MivaDex.Helpers.CommandBuilders stand-in (stubs/MivaDex.Helpers/CommandBuilders.cs):
//   ESC GS # '+'|'-' bank bitsHigh bitsLow LF NUL   set / reset bits of a bank (working copy)
//   ESC GS # 'W' type LF NUL                        store the working copy (type 0 non-permanent, 1 permanent)
using System.Collections.Generic;
using System.Linq;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        /// <summary>Switches changed by set/reset commands, not stored yet (null: none).</summary>
        public Dictionary<int, ushort> PendingMemorySwitches;
    }

    public class MemorySwitchHandler : Handler
    {
        private static readonly byte[] Prefix = { 0x1b, 0x1d, 0x23 };

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int m = Match(buf, offset, count, Prefix);
            if (m != 1) { return m; }
            if (count < 4) { return NeedMore; }
            byte op = buf[offset + 3];
            int length = op == 'W' ? 7 : (op == '+' || op == '-') ? 9 : 0;
            if (length == 0) { return 0; }
            if (count < length) { return NeedMore; }
            if (buf[offset + length - 2] != 0x0a || buf[offset + length - 1] != 0x00) { return 0; }
            PrinterState s = printer.State;
            Dictionary<int, ushort> work = s.PendingMemorySwitches ?? new Dictionary<int, ushort>(s.MemorySwitches);
            if (op == 'W')
            {
                s.MemorySwitches = work;
                s.PendingMemorySwitches = null;
                printer.Log("CMD msw-store " + (buf[offset + 4] == 0 ? "non-permanent " : "permanent ") +
                    string.Join(" ", work.OrderBy(kv => kv.Key).Select(kv => kv.Key + "=" + kv.Value.ToString("X4"))));
                return length;
            }
            int bank = buf[offset + 4];
            ushort bits = (ushort)((buf[offset + 5] << 8) | buf[offset + 6]);
            work.TryGetValue(bank, out ushort value);
            work[bank] = (ushort)(op == '+' ? value | bits : value & ~bits);
            s.PendingMemorySwitches = work;
            printer.Log("CMD msw-" + (op == '+' ? "set" : "reset") + " bank " + bank + " bits " + bits.ToString("X4"));
            return length;
        }
    }
}
