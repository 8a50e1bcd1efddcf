/*
 * Turns a one-byte reply to the enquire command into a StarPrinterStatus. Parse checks the first
 * received byte, maps its flag bits onto a new status object and reports one consumed byte. Status
 * then exposes that object, and it logs and throws until a parse has succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    class CompactStatusParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => RequestBytes;

        /// <summary>
        /// Built once per parser instance and handed out unchanged by RequestBytes.
        /// </summary>
        readonly IReadOnlyList<byte> sendCommands = MiscCommands.QueryCommands.BuildEnquire().ToList();

        public IReadOnlyList<byte> RequestBytes => sendCommands;

        StarPrinterStatus status;
        public StarPrinterStatus Status
        {
            get
            {
                if (status == null)
                {
                    var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 20));
                    LogHelper.Create(this, 21).Log(() => LogHelper.Error(exception));
                    throw exception;
                }

                return status;
            }
            
            private set => status = value;
        }

        public ParseResult2 Parse(IEnumerable<byte> receivedBytes, int count)
        {
            // With no bytes yet, the caller is asked to read more rather than being told the reply
            // failed.
            if (count == 0) return new ParseResult2(ParseResult.Continue);

            var readArray = receivedBytes.ToArray();

            // Only the first byte is examined; any later bytes are left outside the consumed
            // range.
            if (!Validate(readArray[0])) return new ParseResult2(ParseResult.Failure);

            Status = Convert(readArray[0]);

            return new ParseResult2(ParseResult.Success, new ByteRange(0, 1));
        }

        bool Validate(byte value) =>
            !value.HasFlag(ResponseConstants.Dc1) &&
            value.HasFlag(ResponseConstants.Dc5);

        StarPrinterStatus Convert(byte value)
        {
            var status = new StarPrinterStatus();

            status.DetailInternal.PaperSeparatorError = value.HasFlag(ResponseConstants.Dc2);
            // Either of two bits counts as near empty.
            status.PaperNearEmpty = value.HasFlag(ResponseConstants.Dc3) || value.HasFlag(ResponseConstants.Dc6);
            status.PaperEmpty = value.HasFlag(ResponseConstants.Dc4);
            status.DetailInternal.PaperJamError = value.HasFlag(ResponseConstants.Dc7);
            status.DrawerOpenCloseSignal = value.HasFlag(ResponseConstants.Dc8);

            // Near empty and the drawer signal do not count as errors; the Value reads work
            // because both detail flags were assigned just above.
            status.HasError = status.DetailInternal.PaperSeparatorError.Value ||
                              status.PaperEmpty ||
                              status.DetailInternal.PaperJamError.Value;

            return status;
        }
    }
}
