/*
 * Parses an extended status reply that may be mixed with counter frames. It strips the counter
 * frames first, hands the remaining bytes to the base extended-status parser, and adds the counter
 * it last saw to the reported status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class EtbStatusParser : ExtendedStatusParser
    {
        private readonly EtbCounterParser counterParser = new EtbCounterParser();

        public override ParseResult2 Parse(IEnumerable<byte> data, int length)
        {
            ParseResult2 result = new ParseResult2(ParseResult.Incomplete);
            byte[] array = data.ToArray();
            int num = length;

            ParseResult2 counterResult;
            // Each pass removes the first counter frame found and shortens num by its length, so
            // the loop ends once no full frame remains; each frame overwrites the counter, leaving
            // the value from the last one removed.
            while (true)
            {
                counterResult = this.counterParser.Parse(array, num);
                if (counterResult.ReturnCode != ParseResult.Success)
                {
                    break;
                }

                array = ArrayExtensions.RemoveRange(array, counterResult.Range.X, counterResult.Range.Y).ToArray();
                num -= counterResult.Range.Y;
            }
            if (counterResult.ReturnCode != ParseResult.Success && num > 0)
            {
                // Tries the base parser from each offset in turn, skipping leading bytes it
                // rejects as Invalid; if every offset is Invalid the result becomes Incomplete so
                // the caller waits for more data. When only counter frames were present, num is 0
                // and the initial Incomplete is returned.
                for (int i = 0; i < num; i++)
                {
                    result = base.Parse((from item in array.Skip(i)
                                         select item).ToArray(), num - i);
                    if (result.ReturnCode != ParseResult.Invalid)
                    {
                        break;
                    }
                }
                if (result.ReturnCode == ParseResult.Invalid)
                {
                    return new ParseResult2(ParseResult.Incomplete);
                }
            }
            return result;
        }

        private EtbCounterParser CounterParser
        {
            get
            {
                return this.counterParser;
            }
        }

        public override StarPrinterStatus Status
        {
            get
            {
                StarPrinterStatus status = base.Status;

                // EtbCounter throws while no counter frame has been parsed; the exception is
                // swallowed so the base status is still returned, just without a counter.
                try
                {
                    status.DetailInternal.EtbCounter = this.CounterParser.EtbCounter;
                }
                catch (Exception) { }

                return status;
            }
        }
    }
}
