/*
 * A USB printer port that gets status by draining whatever the printer has already sent, not by
 * sending a query. InitializeAsync and both status entry points rely on ReadStatusAsync for that
 * drain. A status request repeats the drain every 10 ms until a status appears or the timeout
 * passes, and then logs and throws a communication exception. Flushing resets the port through a
 * session before initializing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    internal class PollingStatusPort : PrinterPortBase
    {
        public PollingStatusPort(UsbPort2 port) : base(port)
        {
        }

        public override async Task FlushAsync(int timeout)
        {
            await ResetAsync(timeout).ConfigureAwait(false);
            await InitializeAsync().ConfigureAwait(false);
        }

        public override async Task InitializeAsync()
        {
            // Initializing only drains pending input and discards whatever status it finds.
            await ReadStatusAsync().ConfigureAwait(false);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            StarPrinterStatus status;
            // Example: with a timeout of 100, a null drain at about 95 ms elapsed waits 10 ms and
            // tries once more, and a null at about 105 ms ends the loop. A timeout of 0 or less
            // gives exactly one attempt.
            while (true)
            {
                status = await ReadStatusAsync().ConfigureAwait(false);
                if (status != null || timeout <= stopwatch.ElapsedMilliseconds)
                {
                    break;
                }

                await Task.Delay(10).ConfigureAwait(false);
            }

            // Only a drain that still found nothing when the deadline passed reaches this point,
            // so this is the timeout case.
            if (status == null)
            {
                VelvoRiaCommunicationException exception = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));
                LogHelper.Create(this, 54).Log(new Func<string>(() => LogHelper.Error(exception)));
                throw exception;
            }

            return status;
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
        {
            return SendStatusRequestAsync(timeout);
        }

        private async Task ResetAsync(int timeout)
        {
            PrinterSession session = new PrinterSession(this, false, false);
            await session.ResetPortAsync(timeout).ConfigureAwait(false);
        }

        private async Task<StarPrinterStatus> ReadStatusAsync()
        {
            StarPrinterStatus status = null;
            int receivedCount = 0;

            while (true)
            {
                // A new parser is made for each read of up to 1024 bytes, so no parse state
                // carries over between chunks.
                EmulationDisabledParser parser = new EmulationDisabledParser(Emulation);
                byte[] data = await ReadAsync(1024).ConfigureAwait(false);
                ParseResult2 result = parser.Parse(data, data.Length);
                if (result.ReturnCode == ParseResult.Success)
                {
                    receivedCount++;
                    status = parser.Status;
                }

                // An empty read ends the drain. The result is the last status parsed, or null if
                // no chunk parsed.
                if (!data.Any())
                {
                    break;
                }

                // Otherwise the drain stops only when the parsed range ends at the chunk's end and
                // at least two replies have parsed. A single successful chunk therefore keeps
                // reading, and the returned status is the latest one parsed.
                if (result.Range.Y == data.Length && 2 <= receivedCount)
                {
                    break;
                }
            }

            return status;
        }
    }
}
