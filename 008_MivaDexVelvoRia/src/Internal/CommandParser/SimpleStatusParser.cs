/*
 * Decodes the single-byte reply to the status request command into a new StarPrinterStatus on each
 * successful Parse. Status logs and throws until one parse has succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    class SimpleStatusParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => RequestBytes;

        readonly IReadOnlyList<byte> sendCommands = MiscCommands.StatusCommands.BuildStatusRequest().ToList();
        
        public IReadOnlyList<byte> RequestBytes => sendCommands;

        private StarPrinterStatus status;
        public StarPrinterStatus Status
        {
            get
            {
                if (status == null)
                {
                    var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 21));
                    LogHelper.Create(this, 22).Log(() => LogHelper.Error(exception));
                    throw exception;
                }

                return status;
            }
            
            private set => status = value;
        }

        public ParseResult2 Parse(IEnumerable<byte> receivedBytes, int count)
        {
            // With nothing received yet, more bytes are requested instead of failing.
            if (count == 0) return new ParseResult2(ParseResult.Continue);

            var readArray = receivedBytes.ToArray();

            // Only byte 0 is read; later bytes stay outside the one-byte consumed range.
            if (!Validate(readArray[0])) return new ParseResult2(ParseResult.Failure);

            Status = Convert(readArray[0]);

            return new ParseResult2(ParseResult.Success, new ByteRange(0, 1));
        }

        /// <summary>
        /// Both Dc5 and Dc6 must be set; the other bits do not affect validity.
        /// </summary>
        private bool Validate(byte value) =>
            value.HasFlag(ResponseConstants.Dc5) &&
            value.HasFlag(ResponseConstants.Dc6);

        private StarPrinterStatus Convert(byte value)
        {
            var status = new StarPrinterStatus
            {
                PaperEmpty = value.HasFlag(ResponseConstants.Dc1),
                CoverOpen = value.HasFlag(ResponseConstants.Dc2)
            };
            // The reply carries only these two conditions, and both count as errors, so HasError
            // is true exactly when the paper is empty or the cover is open.
            status.HasError = status.PaperEmpty || status.CoverOpen;

            return status;
        }
    }
}
