/*
 * Requests and parses a five-byte status reply whose header differs from the StatusAParser one
 * only in its last byte. The flag byte after the header gives IsReady from ResponseConstants.BIT0
 * and HasWarning from BIT1. Both throw VelvoRiaUnknownException until a successful parse.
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
    internal class StatusBParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseStatusB(data, length);

        /// <summary>
        /// The request comes from BuildSelectA, while PayloadParser uses BuildSelectB.
        /// </summary>
        private readonly IReadOnlyList<byte> commandBytes = Command.SelectCommands.SelectFrames.BuildSelectA().ToList();
        private bool? isReady;
        private bool? hasWarning;

        public IReadOnlyList<byte> CommandBytes => this.commandBytes;

        public bool IsReady
        {
            get
            {
                if (!this.isReady.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 23));
                    Log.LogHelper.Create(this, 24).Log(() => Log.LogHelper.Error(error));
                    throw error;
                }
                return this.isReady.Value;
            }

            protected set => this.isReady = value;
        }

        public bool HasWarning
        {
            get
            {
                if (!this.hasWarning.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 43));
                    Log.LogHelper.Create(this, 44).Log(() => Log.LogHelper.Error(error));
                    throw error;
                }
                return this.hasWarning.Value;
            }

            protected set => this.hasWarning = value;
        }

        public ParseResult2 ParseStatusB(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 5) return new ParseResult2(ParseResult.Insufficient);

            var indexedList = bytes.ToArray();

            // Only positions up to byteCount - 5 are tried, so the flag byte at i + 4 always lies
            // inside the received data. No match yields Insufficient, so the caller waits for more
            // bytes.
            for (var i = 0; i <= byteCount - 5; i++)
            {
                if ((indexedList[i] == 0x1B) && (indexedList[i + 1] == 0x1E) && (indexedList[i + 2] == 0x42) && (indexedList[i + 3] == 0x31))
                {
                    this.IsReady = Extensions.ByteFlagExtensions.HasFlag(indexedList[i + 4], Util.ResponseConstants.BIT0);
                    this.HasWarning = Extensions.ByteFlagExtensions.HasFlag(indexedList[i + 4], Util.ResponseConstants.BIT1);
                    // The consumed range is five bytes from the header, for example ByteRange(0,
                    // 5) when the reply starts the buffer.
                    return new ParseResult2(ParseResult.Success, new Util.ByteRange(i, 5));
                }
            }

            return new ParseResult2(ParseResult.Insufficient);
        }
    }
}
