/*
 * Reads printer status from a USB port by polling its raw port; no request is written first. Up to
 * five reads of at most 1024 bytes are made, 10 ms apart, and one StatusParser is kept across
 * them, so a reply split over several reads can still complete. The status from the last completed
 * parse is returned. Status queries go straight to this read path, and flushing does nothing.
 */
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.RawPort;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    internal class StatusPort : PrinterPortBase
    {
        public StatusPort(UsbPort2 port) : base(port)
        {
        }

        /// <summary>
        /// There is nothing to flush, so this returns an already completed task.
        /// </summary>
        public override Task FlushAsync(int timeout)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The loop always makes five passes, even after a status is parsed, unless the timeout
        /// ends it first.
        /// </summary>
        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
        {
            var printerCommandParser = new StatusParser();
            StarPrinterStatus result = null;
            Stopwatch  stopWatch = new Stopwatch();
            stopWatch.Start();
            for (int i = 0; i < 5; i++)
            {
                byte[] newdata = await this.RawPort.ReadAsync(1024).ConfigureAwait(false);
                // A read of zero or one byte is skipped. For longer reads the first byte is
                // dropped before parsing, so a 5-byte read hands 4 bytes to the parser.
                if (newdata.Length > 1)
                {
                    newdata = newdata.Skip(1).ToArray();
                    // Each completed parse replaces the earlier result.
                    if (printerCommandParser.ParseResponse(newdata, newdata.Length).ReturnCode == ParseResult.Completed)
                    {
                        result = printerCommandParser.Status;
                    }
                }
                // Time is checked after each read, so a read that returns late still counts
                // against the timeout. With a 100 ms timeout and 120 ms elapsed, the call throws
                // even if a status was already parsed.
                if (timeout < stopWatch.ElapsedMilliseconds)
                {
                    var exception          = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));
                    var objectLogger = LogHelper.Create(this, 57);
                    objectLogger.Log(() => LogHelper.Error(exception));
                    throw exception;
                }
                await Task.Delay(TimeSpan.FromMilliseconds(10)).ConfigureAwait(false);
            }
            // If all five polls finish without a completed parse, the call fails as a bad
            // response.
            if (result == null)
            {
                var exception          = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));
                var objectLogger = LogHelper.Create(this, 67);
                objectLogger.Log(() => LogHelper.Error(exception));
                throw exception;
            }

            return result;
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
        {
            return this.SendStatusRequestAsync(timeout);
        }
    }
}
