/*
 * Requests and parses a five-byte status reply. ParseStatusA searches for a four-byte header and
 * reads the flag byte after it: ResponseConstants.BIT0 sets IsOnline and BIT1 sets HasError. Both
 * properties throw VelvoRiaUnknownException until a successful parse has set them.
 */
using System.Linq;
using System.Collections.Generic;

using Log = MivaDex.VelvoRia.Internal.Log;
using Command = MivaDex.VelvoRia.Internal.Command;
using Extensions = MivaDex.VelvoRia.Internal.Extensions;
using PrinterSpec = MivaDex.VelvoRia.Internal.PrinterSpec;
using NoEncryption = MivaDex.VelvoRia.Internal.NoEncryption;
using Util = MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class StatusAParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseStatusA(data, length);

        private readonly IReadOnlyList<byte> commandBytes = Command.CapabilityCommands.ModelFrames.BuildModelA().ToList();
        private bool? isOnline;
        private bool? hasError;

        /// <summary>
        /// コマンドを表現するバイト配列
        /// </summary>
        public IReadOnlyList<byte> CommandBytes => this.commandBytes;

        public bool IsOnline
        {
            get
            {
                if (!this.isOnline.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 23));
                    Log.LogHelper.Create(this, 24).Log(() => Log.LogHelper.Error(error));
                    throw error;
                }
                return this.isOnline.Value;
            }

            protected set => this.isOnline = value;
        }

        public bool HasError
        {
            get
            {
                if (!this.hasError.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 43));
                    Log.LogHelper.Create(this, 44).Log(() => Log.LogHelper.Error(error));
                    throw error;
                }
                return this.hasError.Value;
            }

            protected set => this.hasError = value;
        }

        public ParseResult2 ParseStatusA(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 5) return new ParseResult2(ParseResult.Insufficient);

            var indexedList = bytes.ToArray();

            // The bound byteCount - 5 keeps i + 4 inside the received bytes; a frame not yet fully
            // received is not matched, and the method returns Insufficient.
            for (var i = 0; i <= byteCount - 5; i++)
            {
                if ((indexedList[i] == 0x1B) && (indexedList[i + 1] == 0x1E) && (indexedList[i + 2] == 0x42) && (indexedList[i + 3] == 0x41))
                {
                    // Both flags come from the same byte, so one parse sets both together.
                    this.IsOnline = Extensions.ByteFlagExtensions.HasFlag(indexedList[i + 4], Util.ResponseConstants.BIT0);
                    this.HasError = Extensions.ByteFlagExtensions.HasFlag(indexedList[i + 4], Util.ResponseConstants.BIT1);
                    // The range starts at the header and spans the header plus the flag byte.
                    // Example: a header at index 3 gives ByteRange(3, 5), which covers bytes 3 to
                    // 7.
                    return new ParseResult2(ParseResult.Success, new Util.ByteRange(i, 5));
                }
            }

            return new ParseResult2(ParseResult.Insufficient);
        }
    }
}
