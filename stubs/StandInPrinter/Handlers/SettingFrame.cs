// Part of the stand-in printer (stubs/StandInPrinter): the frame of the setting commands that the
// MivaDex.StarCommandManager stand-in sends: ESC GS ) C nL nH fn data..., n = 1 + data length.
// Replies use the same frame.
using System.Collections.Generic;

namespace StandInPrinter
{
    public static class SettingFrame
    {
        public static readonly byte[] Header = { 0x1b, 0x1d, 0x29, 0x43 };

        /// <summary>
        /// When buf at offset holds a whole frame whose function is one of fns, returns its length
        /// and sets fn and data; NeedMore for a frame not yet whole; 0 otherwise.
        /// </summary>
        public static int Parse(byte[] buf, int offset, int count, byte[] fns, out byte fn, out byte[] data)
        {
            fn = 0;
            data = null;
            int m = Handler.Match(buf, offset, count, Header);
            if (m != 1) { return m; }
            if (count < 7) { return Handler.NeedMore; }
            int n = buf[offset + 4] | (buf[offset + 5] << 8);
            if (n < 1 || System.Array.IndexOf(fns, buf[offset + 6]) < 0) { return 0; }
            if (count < 6 + n) { return Handler.NeedMore; }
            fn = buf[offset + 6];
            data = new byte[n - 1];
            System.Array.Copy(buf, offset + 7, data, 0, n - 1);
            return 6 + n;
        }

        public static void Reply(List<byte> reply, byte fn, params byte[] data)
        {
            int n = data.Length + 1;
            reply.AddRange(Header);
            reply.Add((byte)(n & 0xff));
            reply.Add((byte)(n >> 8));
            reply.Add(fn);
            reply.AddRange(data);
        }
    }
}
