/*
 * A Bluetooth printer port that reads status with an ETB status parser instead of building a
 * query. Flushing sends a command through a control session. A plain status query reads straight
 * from the raw port, while an explicit status request first re-initializes and then reads the same
 * way.
 */
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    internal class CommandStatusPort : PrinterPortBase
    {
        public CommandStatusPort(BluetoothRawPort port) : base(port)
        {
        }

        public override Task FlushAsync(int timeout)
        {
            return SendAsync(timeout);
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
        {
            // Unlike SendStatusRequestAsync, this query skips InitializeAsync and reads the status
            // directly.
            return ReadStatusAsync(RawPort, timeout);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
        {
            await InitializeAsync().ConfigureAwait(false);
            return await ReadStatusAsync(RawPort, timeout).ConfigureAwait(false);
        }

        private async Task<StarPrinterStatus> ReadStatusAsync(RawPort2 port, int timeout)
        {
            // Unlike the buffered port, no request bytes are set on this parser here. Its Status,
            // filled during the dispatch, is the result.
            EtbStatusParser parser = new EtbStatusParser();
            await CommandDispatcher.SendRawPortCommandAsync(port, parser, timeout, true).ConfigureAwait(false);
            return parser.Status;
        }

        private async Task SendAsync(int timeout)
        {
            PrinterControlSession session = new PrinterControlSession(this, false, false);
            await session.SendCommandAsync(timeout).ConfigureAwait(false);
        }
    }
}
