/*
 * Flushes by clearing pending input through a printer session and then reinitializing. Answers
 * status queries by reinitializing, sending a built query with an emulation-disabled parser, and
 * returning the status that parser collected.
 */
namespace MivaDex.VelvoRia.Internal.PrinterPort {
    using MivaDex.VelvoRia.Internal.CommandParser;
    using MivaDex.VelvoRia.Internal.RawPort;
    using MivaDex.VelvoRia.Internal.Util;
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.PrinterControl;
    using MivaDex.VelvoRia.Internal.Command;

    internal class StatusPrinterPort : PrinterPortBase {
        public StatusPrinterPort(UsbPort2 port) : base(port) {
        }

        public override async Task FlushAsync(int i) {
            await this.ClearInputAsync(i).ConfigureAwait(false);
            await this.InitializeAsync().ConfigureAwait(false);
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int i) {
            // Delegates directly, so each status query also reinitializes the port first.
            return this.SendStatusRequestAsync(i);
        }
    
        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int i) {
            await this.InitializeAsync().ConfigureAwait(false);
            // The parser carries the request bytes out and holds the parsed status afterwards.
            var x = new EmulationDisabledParser(this.Emulation) { RequestBytes = MiscCommands.QueryCommands.BuildQuery() };
            await CommandDispatcher.SendRawPortCommandAsync(this.RawPort, x, i, true).ConfigureAwait(false);
            // Read only after the awaited send has finished.
            return x.Status;
        }

        private async Task ClearInputAsync(int i) {
            await new PrinterSession(this, false, false).ClearInputAsync(i).ConfigureAwait(false);
        }
    }
}
