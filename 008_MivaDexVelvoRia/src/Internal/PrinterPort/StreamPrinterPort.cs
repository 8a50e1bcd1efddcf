/*
 * Connection over a BLE raw port that answers every status request with a freshly sent query and
 * flushes by clearing pending input through a PrinterSession.
 */
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
	internal class StreamPrinterPort : PrinterPortBase
	{
		public StreamPrinterPort(BleRawPort rawPort) : base(rawPort)
		{
		}

		public override Task FlushAsync(int timeout)
		{
			return this.SettleAsync(timeout);
		}

		protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
		{
			// Runs before each query, so input already waiting on the port is consumed ahead of
			// the reply.
			await this.InitializeAsync().ConfigureAwait(false);

			// The parser is built for the current Emulation; its Status is read once the
			// dispatcher returns.
			var parser = new EmulationDisabledParser(Emulation) { RequestBytes = MiscCommands.QueryCommands.BuildQuery() };
			await CommandDispatcher.SendRawPortCommandAsync(this.RawPort, parser, timeout, true).ConfigureAwait(false);

			return parser.Status;
		}

		protected override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
		{
			// GetStatusAsync and RequestStatusAsync therefore behave the same on this port.
			return this.SendStatusRequestAsync(timeout);
		}

		private async Task SettleAsync(int timeout)
		{
			var modelControl = new PrinterSession(this, false, false);
			await modelControl.ClearInputAsync(timeout).ConfigureAwait(false);
		}
	}
}
