/*
 * A USB printer port that gets status by sending a query each time. Flushing clears pending input
 * through a session and then re-initializes. Both status entry points initialize, send a query
 * built from the query commands, and parse the reply with an emulation-aware parser whose Status
 * is returned.
 */
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    internal class BufferedPrinterPort : PrinterPortBase
    {
        public BufferedPrinterPort(UsbPort port) : base(port)
        {
        }

        public override async Task FlushAsync(int timeout)
        {
            await ClearInputAsync(timeout).ConfigureAwait(false);
            // Initializing comes after the clear, so the port is set up only once leftover input
            // is gone.
            await InitializeAsync().ConfigureAwait(false);
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
        {
            // Querying and requesting are the same here, so every status query sends a fresh
            // request.
            return SendStatusRequestAsync(timeout);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
        {
            // Each request re-initializes first, so the query goes out on a freshly prepared port.
            await InitializeAsync().ConfigureAwait(false);
            EmulationDisabledParser parser = new EmulationDisabledParser(Emulation);
            parser.RequestBytes = MiscCommands.QueryCommands.BuildQuery();
            await CommandDispatcher.SendRawPortCommandAsync(RawPort, parser, timeout, true).ConfigureAwait(false);
            return parser.Status;
        }

        private async Task ClearInputAsync(int timeout)
        {
            PrinterSession session = new PrinterSession(this, false, false);
            await session.ClearInputAsync(timeout).ConfigureAwait(false);
        }
    }
}
