// Stand-in for the maker's MivaDex.StarCommandManager: the frame of the setting commands,
// ESC GS ) C nL nH fn data... with n = 1 + data length (the stand-in printer answers in the same frame).
using System.Collections.Generic;
using System.Text;

namespace MivaDex.StarCommandManager.Command
{
    internal static class SettingFrame
    {
        internal static readonly byte[] Header = { 0x1b, 0x1d, 0x29, 0x43 };

        internal static byte[] Build(byte fn, byte[] data)
        {
            int n = data.Length + 1;
            var frame = new List<byte>(Header) { (byte)(n & 0xff), (byte)(n >> 8), fn };
            frame.AddRange(data);
            return frame.ToArray();
        }

        internal static byte[] Build(byte fn, string text)
        {
            return Build(fn, Encoding.ASCII.GetBytes(text ?? ""));
        }
    }
}
