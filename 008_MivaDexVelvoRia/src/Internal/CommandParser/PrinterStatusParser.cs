/*
 * Finds a four-byte printer status reply in received bytes and decodes its flag bits into a
 * StarPrinterStatus. Parse tries ParseAt from each start offset, ParseAt checks the bit pattern of
 * the four bytes, and CreateStatus maps single bits to status properties. Through
 * StopOnFirstMatch, subclasses choose whether leading bytes that do not fit may be skipped.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal abstract class PrinterStatusParser : ParserBase
    {
        private StarPrinterStatus printerStatus;

        /// <summary>
        /// When true, only offset 0 is tried, and a first byte that does not fit ends parsing as
        /// Invalid.
        /// </summary>
        protected abstract bool StopOnFirstMatch { get; }

        /// <summary>
        /// Single-byte request, built once per instance.
        /// </summary>
        private readonly IReadOnlyList<byte> commandBytes = new byte[] { 51 }.ToList();

        public IReadOnlyList<byte> CommandBytes
        {
            get
            {
                return this.commandBytes;
            }
        }
        
        public ParseResult2 Parse(IEnumerable<byte> byteData, int dataLength)
        {
            // i runs up to dataLength inclusive, so the last pass sees an empty slice, which
            // ParseAt reports as Incomplete; the loop therefore returns for every length of 0 or
            // more, and the trailing Incomplete is reached only for a negative length.
            for (int i = 0; i <= dataLength; i++)
            {
                byte[] data = byteData.Skip(i).Take(dataLength - i).ToArray<byte>();

                ParseResult2 result = this.ParseAt(data, data.Length);
                if (result.ReturnCode == ParseResult.Success)
                {
                    // The range spans the i skipped bytes plus the four status bytes; e.g. two
                    // bytes of noise before the reply give start 0, length 6.
                    return new ParseResult2(ParseResult.Success, new ByteRange(0, i + 4));
                }
                // Incomplete at this offset means the reply may still be arriving, so later
                // offsets are not tried.
                if (this.StopOnFirstMatch || result.ReturnCode != ParseResult.Invalid)
                {
                    return result;
                }
            }

            return new ParseResult2(ParseResult.Incomplete);
        }

        /// <summary>
        /// Throws VelvoRiaUnknownException until ParseAt has matched a reply; each match replaces
        /// the stored status.
        /// </summary>
        public StarPrinterStatus PrinterStatus
        {
            get
            {
                if (this.printerStatus == null)
                {
                    VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterStatusParser), 23));
                    LogHelper.Create(typeof(PrinterStatusParser), 24).Log(() => LogHelper.Error(ex));
                    throw ex;
                }
                return this.printerStatus;
            }
            private set
            {
                this.printerStatus = value;
            }
        }

        private ParseResult2 ParseAt(IEnumerable<byte> data, int length)
        {
            if (length == 0)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            byte[] array = data.ToArray();
            // The first byte is checked before the length, so a wrong first byte is rejected as
            // Invalid even when fewer than four bytes have arrived, letting Parse move on to the
            // next offset.
            if (!this.IsValidFirstByte(array[0]))
            {
                return new ParseResult2(ParseResult.Invalid);
            }
            if (length < 4)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            for (int i = 1; i <= 3; i++)
            {
                if (!this.IsValidFollowingByte(array[i]))
                {
                    return new ParseResult2(ParseResult.Invalid);
                }
            }
            // The range is relative to the trimmed slice; Parse widens it to cover skipped bytes.
            this.PrinterStatus = this.CreateStatus(data);
            return new ParseResult2(ParseResult.Success, new ByteRange(0, 4));
        }

        private bool IsValidFirstByte(byte value)
        {
            // The first byte must have the flags named Bit0, Bit1 and Bit7 clear and Bit4 set.
            return !ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit0) && !ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit1) && ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit4) && !ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit7);
        }

        private bool IsValidFollowingByte(byte value)
        {
            // Bytes 1 to 3 must have Bit4 and Bit7 clear, so none of them can also pass as a first
            // byte.
            return !ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit4) && !ByteFlagExtensions.HasFlag(value, ResponseConstants.Bit7);
        }

        /// <summary>
        /// Only bytes 0 to 2 are read: byte 0 gives the error, drawer and cover flags, byte 1 the
        /// detailed error flags, and byte 2 the paper flags, where near-empty and empty each need
        /// both of their two bits set.
        /// </summary>
        private StarPrinterStatus CreateStatus(IEnumerable<byte> data)
        {
            byte[] array = data.ToArray();
            StarPrinterStatus starPrinterStatus = new StarPrinterStatus();
            starPrinterStatus.HasError = ByteFlagExtensions.HasFlag(array[0], ResponseConstants.Bit3);
            starPrinterStatus.DrawerOpenCloseSignal = ByteFlagExtensions.HasFlag(array[0], ResponseConstants.Bit2);
            starPrinterStatus.CoverOpen = ByteFlagExtensions.HasFlag(array[0], ResponseConstants.Bit5);
            starPrinterStatus.PaperNearEmpty = (ByteFlagExtensions.HasFlag(array[2], ResponseConstants.Bit0) && ByteFlagExtensions.HasFlag(array[2], ResponseConstants.Bit1));
            starPrinterStatus.PaperEmpty = (ByteFlagExtensions.HasFlag(array[2], ResponseConstants.Bit2) && ByteFlagExtensions.HasFlag(array[2], ResponseConstants.Bit3));
            starPrinterStatus.DetailInternal.PaperSeparatorError = ByteFlagExtensions.HasFlag(array[1], ResponseConstants.Bit2);
            starPrinterStatus.DetailInternal.CutterError = ByteFlagExtensions.HasFlag(array[1], ResponseConstants.Bit3);
            starPrinterStatus.DetailInternal.UnrecoverableError = ByteFlagExtensions.HasFlag(array[1], ResponseConstants.Bit5);
            return starPrinterStatus;
        }
    }
}
