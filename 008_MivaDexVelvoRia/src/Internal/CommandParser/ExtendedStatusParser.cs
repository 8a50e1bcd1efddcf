/*
 * Builds a request of five commands and decodes the four one-byte replies into one
 * StarPrinterStatus. Parse reads the replies in query order, checks each with IsValidByte and
 * folds its bits into the shared status field through ApplyError. Because that field is reused,
 * values set by one reply persist across later parses on the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class ExtendedStatusParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => RequestBytes;

        static readonly byte[] statusQueries = { 1, 2, 3, 4 };

        /// <summary>
        /// Built anew on every read: a density command followed by one drawer command for each
        /// query number from 1 to 4, whose replies Parse expects in that order.
        /// </summary>
        public IReadOnlyList<byte> RequestBytes
        {
            get
            {
                var commands = new List<byte>();
                commands.AddRange(ModeCommands.DensityCommands.BuildLight());
                foreach (var query in statusQueries)
                {
                    commands.AddRange(MiscCommands.DrawerCutCommands.BuildDrawer(query));
                }
                return commands;
            }
        }

        StarPrinterStatus status;

        public virtual StarPrinterStatus Status
        {
            get
            {
                if (status == null)
                {
                    var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 22));
                    LogHelper.Create(this, 23).Log(() => LogHelper.Error(exception));
                    throw exception;
                }

                return status;
            }

            private set => status = value;
        }

        public virtual ParseResult2 Parse(IEnumerable<byte> receivedBytes, int count)
        {
            if (count == 0) return new ParseResult2(ParseResult.Continue);

            var readArray = receivedBytes.ToArray();

            var offset = 0;
            foreach (var sentCommand in statusQueries)
            {
                // With fewer bytes than replies so far, more are requested. Replies already
                // applied stay in the status, and the next call applies them again from offset 0.
                if (count - 1 < offset) return new ParseResult2(ParseResult.Continue);

                if (!IsValidByte(readArray[offset])) return new ParseResult2(ParseResult.Failure);

                // The field is copied so that ApplyError can create the status through ref on
                // first use before it is stored back.
                var status = this.status;

                ApplyError(ref status, sentCommand, readArray[offset]);

                Status = status;
                
                offset++;
            }

            // Exactly one byte is consumed per query, four in all; any bytes after them are left
            // for the caller.
            return new ParseResult2(
                    ParseResult.Success,
                    new ByteRange(0, statusQueries.Length));
        }

        public static bool IsValidByte(byte value)
        {
            return !value.HasFlag(ResponseConstants.Dc1) &&
                   value.HasFlag(ResponseConstants.Dc2) &&
                   value.HasFlag(ResponseConstants.Dc5) &&
                   !value.HasFlag(ResponseConstants.Dc8);
        }

        /// <summary>
        /// Each reply sets only its own fields. Queries 2 and 3 both write UnrecoverableError from
        /// different bits, and query 3's value wins because it is applied later.
        /// </summary>
        void ApplyError (ref StarPrinterStatus status, byte sentCommand, byte value)
        {
            if (status == null) status = new StarPrinterStatus();
            switch (sentCommand)
            {
                case 0x01:
                    status.DrawerOpenCloseSignal = value.HasFlag(ResponseConstants.Dc3);
                    // HasError comes only from the reply to query 1.
                    status.HasError = value.HasFlag(ResponseConstants.Dc4);
                    break;
                case 0x02:
                    status.CoverOpen = value.HasFlag(ResponseConstants.Dc3);
                    status.DetailInternal.UnrecoverableError = value.HasFlag(ResponseConstants.Dc7);
                    break;
                case 0x03:
                    status.DetailInternal.PaperSeparatorError = value.HasFlag(ResponseConstants.Dc3);
                    status.DetailInternal.CutterError = value.HasFlag(ResponseConstants.Dc4);
                    status.DetailInternal.UnrecoverableError = value.HasFlag(ResponseConstants.Dc6);
                    break;
                case 0x04:
                    status.PaperNearEmpty = value.HasFlag(ResponseConstants.Dc4);
                    status.PaperEmpty = value.HasFlag(ResponseConstants.Dc7);
                    break;
            }
        }
    }
}
