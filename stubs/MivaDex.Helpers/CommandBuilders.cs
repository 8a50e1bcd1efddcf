// Stand-in for the maker's MivaDex.Helpers.CommandBuilders (not in the tree): the memory-switch
// commands 006 sends. The encoding is this stand-in's own, matched by the stand-in printer
// (stubs/StandInPrinter/Handlers/MemorySwitchHandler.cs):
//   bit set    ESC GS # '+' bank bitsHigh bitsLow LF NUL   (turns the given bits on)
//   bit reset  ESC GS # '-' bank bitsHigh bitsLow LF NUL   (turns the given bits off)
//   store      ESC GS # 'W' type LF NUL                    (type 0 until power-off, 1 permanent)
using System.Collections.Generic;
using System.Linq;

namespace MivaDex.Helpers.CommandBuilders
{
    public static class StarCommandBuilder
    {
        public enum MswCmdType
        {
            NonPermanentStore,
        }

        public static byte[] BuildMswBitSetCommand(byte bank, ushort bits)
        {
            return new byte[] { 0x1b, 0x1d, 0x23, (byte)'+', bank, (byte)(bits >> 8), (byte)bits, 0x0a, 0x00 };
        }

        public static byte[] BuildMswBitResetCommand(byte bank, ushort bits)
        {
            return new byte[] { 0x1b, 0x1d, 0x23, (byte)'-', bank, (byte)(bits >> 8), (byte)bits, 0x0a, 0x00 };
        }

        public static byte[] BuildMswStoreCommand(MswCmdType type)
        {
            return new byte[] { 0x1b, 0x1d, 0x23, (byte)'W', (byte)type, 0x0a, 0x00 };
        }

        /// <summary>The commands one after another, as one buffer.</summary>
        public static byte[] Projection(List<byte[]> commands)
        {
            return commands.SelectMany(c => c).ToArray();
        }
    }
}
