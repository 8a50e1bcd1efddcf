/*
 * Extracts a length-prefixed payload from a printer response. ParsePayload looks for a four-byte
 * header followed by a two-byte length and copies that many data bytes into Payload. Reading
 * Payload before a successful parse logs and throws VelvoRiaUnknownException.
 */
using System.Linq;
using System.Collections.Generic;

using Log = MivaDex.VelvoRia.Internal.Log;
using Command = MivaDex.VelvoRia.Internal.Command;
using PrinterSpec = MivaDex.VelvoRia.Internal.PrinterSpec;
using NoEncryption = MivaDex.VelvoRia.Internal.NoEncryption;
using Util = MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class PayloadParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParsePayload(data, length);

        private readonly IReadOnlyList<byte> commandBytes = Command.SelectCommands.SelectFrames.BuildSelectB().ToList();
        private IReadOnlyList<byte> payload;

        /// <summary>
        /// コマンドを表現するバイト配列
        /// </summary>
        public IReadOnlyList<byte> CommandBytes => this.commandBytes;

        public IReadOnlyList<byte> Payload
        {
            get
            {
                if (this.payload == null)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 22));
                    Log.LogHelper.Create(this, 23).Log(() => Log.LogHelper.Error(error));
                    throw error;
                }
                return this.payload;
            }

            protected set => this.payload = value;
        }

        public ParseResult2 ParsePayload(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 6)
                return new ParseResult2(ParseResult.Insufficient);

            var list = bytes.ToArray();

            // Six bytes are needed from i: four header bytes and two length bytes.
            for (var i = 0; i <= byteCount - 6; i++)
            {
                if ((list[i] == 0x1B) && (list[i + 1] == 0x1D) && (list[i + 2] == 0x42) && (list[i + 3] == 0x32))
                {
                    // BitConverter reads the two bytes in the platform's byte order, which is
                    // little-endian on common hardware.
                    var dataLength = System.BitConverter.ToInt16(bytes.Skip(i + 4).Take(2).ToArray(), 0);

                    if (byteCount < i + 6 + dataLength)
                        return new ParseResult2(ParseResult.Insufficient);

                    // A zero length stores an empty list, so the getter then returns it instead of
                    // throwing.
                    this.Payload = (dataLength == 0)
                        ? new byte[] { }.ToList()
                        : bytes.Skip(i + 6).Take(dataLength).ToList();

                    // The range covers header, length and data. Example: a header at 2 with length
                    // 3 gives ByteRange(2, 9).
                    return new ParseResult2(ParseResult.Success, new Util.ByteRange(i, 6 + dataLength));
                }
            }
            return new ParseResult2(ParseResult.Insufficient);
        }

    }
}
