/*
 * Four PrinterPortBase variants, two over Bluetooth, one over TCP and one over USB, each supply
 * their own flush and status-query behaviour for the raw port they wrap. Status queries build a
 * parser object, hand it to CommandDispatcher.SendRawPortCommandAsync together with a port, and
 * then read the resulting status back off the parser. The TCP variant gets its status over a
 * separate short-lived connection on port 9101, retrying until its time budget runs out. It then
 * reads from its own connection to pick up an ETB counter from bytes it accumulates across calls.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    class EscPosMobilePrinterPort : PrinterPortBase
    {
        public EscPosMobilePrinterPort(BluetoothRawPort portInstance) : base(portInstance) { }

        /// <summary>
        /// Nothing is sent or drained here; the returned task is already complete.
        /// </summary>
        public override Task FlushAsync(int timeoutMillis)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Queries and status requests share one path here, so every query runs InitializeAsync
        /// again before dispatching.
        /// </summary>
        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeoutMillis)
        {
            return SendStatusRequestAsync(timeoutMillis);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeoutMillis)
        {
            await InitializeAsync().ConfigureAwait(false);

            SimpleStatusParser parser = new SimpleStatusParser();

            await CommandDispatcher.SendRawPortCommandAsync(this.RawPort, parser, timeoutMillis, true).ConfigureAwait(false);

            return parser.Status;
        }
    }

    class EscPosPrinterPort : PrinterPortBase
    {
        /// <summary>
        /// Holds bytes read from the main TCP connection across QueryStatusAsync calls, so an ETB
        /// response that arrives over several reads can still be parsed on a later query. Purge
        /// empties it.
        /// </summary>
        private readonly List<byte> _rxBuffer;

        public EscPosPrinterPort(TcpPort portInstance) : base(portInstance)
        {
            _rxBuffer = new List<byte>();
        }

        public override Task FlushAsync(int timeoutMillis)
        {
            return Relax(timeoutMillis);
        }

        public override void Purge()
        {
            base.Purge();

            this._rxBuffer.Clear();
        }

        protected override async Task<StarPrinterStatus> QueryStatusAsync(int timeoutMillis)
        {
            // The status itself comes from the temporary port-9101 connection; only the ETB
            // counter is taken from the main port afterwards.
            StarPrinterStatus status = await this.SendStatusRequestAsync(timeoutMillis).ConfigureAwait(false);

            EtbCounterParser parser = new EtbCounterParser();

            byte[] rx = await this.ReadAsync(1024).ConfigureAwait(false);

            this._rxBuffer.AddRange(rx);

            // The whole accumulated buffer is parsed, not just the latest read, so earlier
            // unconsumed bytes count too.
            ParseResult2 result = parser.Parse(this._rxBuffer.ToArray(), this._rxBuffer.Count);

            // Only a successful parse consumes bytes: Range.X is the start index and Range.Y the
            // count. Otherwise the bytes stay for the next query.
            if (result.ReturnCode == ParseResult.Success)
            {
                status.DetailInternal.EtbCounter = parser.EtbCounter;

                this._rxBuffer.RemoveRange(result.Range.X, result.Range.Y);
            }

            return status;
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeoutMillis)
        {
            StarPrinterStatus ret;

            Stopwatch s = new Stopwatch();
            s.Start();

            // Each attempt gets only the time still left, so with a 3000 ms budget and a first
            // attempt failing after 1200 ms, the second attempt gets 1800 ms. Attempts are spaced
            // by a 100 ms delay.
            while (true)
            {
                // A fresh connection is made to the same identifier on port 9101, copying the main
                // port's NIC information; the main connection is not used for this exchange.
                TcpPort tcpPort = new TcpPort(((TcpPort)this.RawPort).Identifier, 9101, null);
                tcpPort.NicInformation = ((TcpPort)this.RawPort).NicInformation;
                TcpPort ethernetTemporaryPort = tcpPort;

                DisabledOption parserGetExtendedStatusForEthernetTemporaryPort = new DisabledOption();

                try
                {
                    await ethernetTemporaryPort.OpenTimedAsync(timeoutMillis - (int)s.ElapsedMilliseconds).ConfigureAwait(false);

                    await CommandDispatcher.SendRawPortCommandAsync(ethernetTemporaryPort, parserGetExtendedStatusForEthernetTemporaryPort, timeoutMillis - (int)s.ElapsedMilliseconds, true).ConfigureAwait(false);

                    ethernetTemporaryPort.Close2();

                    ret = parserGetExtendedStatusForEthernetTemporaryPort.PrinterStatus;

                    break;
                }
                catch (VelvoRiaException ex)
                {
                    // The temporary port is closed before any retry, so each attempt releases its
                    // connection before the next one opens.
                    ethernetTemporaryPort.Close2();

                    if (timeoutMillis <= s.ElapsedMilliseconds)
                    {
                        // Once elapsed time reaches the budget, the last VelvoRiaException is
                        // rethrown with its original stack trace kept.
                        ExceptionDispatchInfo.Capture(ex).Throw();
                    }

                    await Task.Delay(100).ConfigureAwait(false);
                }

                ethernetTemporaryPort = null;
                parserGetExtendedStatusForEthernetTemporaryPort = null;
            }

            // After the status is obtained, a one-byte buffer (zero-filled by the runtime) is
            // written to the main port using whatever time is left.
            byte[] buffer = new byte[1];

            await WriteAsync(buffer, timeoutMillis - (int)s.ElapsedMilliseconds).ConfigureAwait(false);

            return ret;
        }

        /// <summary>
        /// Flushing the TCP port means running a PrinterControlSession command against this port
        /// within the given timeout.
        /// </summary>
        private async Task Relax(int timeoutMillis)
        {
            PrinterControlSession portControl = new PrinterControlSession(this, false, false);

            await portControl.SendCommandAsync(timeoutMillis).ConfigureAwait(false);
        }
    }

    class EscPosSerialPrinterPort : PrinterPortBase
    {
        public EscPosSerialPrinterPort(UsbPort2 portInstance) : base(portInstance) { }

        /// <summary>
        /// The control command is sent first, and InitializeAsync runs only after it has completed.
        /// </summary>
        public override async Task FlushAsync(int timeoutMillis)
        {
            await this.SendControlCommandAsync(timeoutMillis).ConfigureAwait(false);

            await InitializeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike SendStatusRequestAsync, a plain query skips InitializeAsync and goes straight to
        /// the ETB status exchange.
        /// </summary>
        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeoutMillis)
        {
            return this.GetStatusAsync(this.RawPort, timeoutMillis);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeoutMillis)
        {
            await InitializeAsync().ConfigureAwait(false);

            return await this.GetStatusAsync(this.RawPort, timeoutMillis).ConfigureAwait(false);
        }

        /// <summary>
        /// Callers in this class always pass this.RawPort as the port.
        /// </summary>
        private async Task<StarPrinterStatus> GetStatusAsync(RawPort2 port, int timeoutMillis)
        {
            EtbStatusParser parserGetExtendedStatus = new EtbStatusParser();

            await CommandDispatcher.SendRawPortCommandAsync(port, parserGetExtendedStatus, timeoutMillis, true).ConfigureAwait(false);

            return parserGetExtendedStatus.Status;
        }
        
        private async Task SendControlCommandAsync(int timeoutMillis)
        {
            PrinterControlSession portControl = new PrinterControlSession(this, false, false);

            await portControl.SendCommandAsync(timeoutMillis).ConfigureAwait(false);
        }
    }

    class BluetoothPrinterPort : PrinterPortBase
    {
        public BluetoothPrinterPort(BluetoothRawPort portInstance) : base(portInstance) { }

        /// <summary>
        /// Flushing a Bluetooth port clears input through a PrinterSession instead of sending a
        /// control command.
        /// </summary>
        public override Task FlushAsync(int timeoutMillis)
        {
            return this.ClearInputAsync(timeoutMillis);
        }

        protected override Task<StarPrinterStatus> QueryStatusAsync(int timeoutMillis)
        {
            return this.SendStatusRequestAsync(timeoutMillis);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeoutMillis)
        {
            await this.InitializeAsync().ConfigureAwait(false);

            // The parser is built from the current Emulation, and its request bytes must be set
            // before it is dispatched.
            EmulationDisabledParser parser = new EmulationDisabledParser(this.Emulation);

            parser.RequestBytes = MiscCommands.QueryCommands.BuildQuery();

            await CommandDispatcher.SendRawPortCommandAsync(this.RawPort, parser, timeoutMillis, true).ConfigureAwait(false);

            return parser.Status;
        }

        private async Task ClearInputAsync(int timeoutMillis)
        {
            PrinterSession portControl = new PrinterSession(this, false, false);

            await portControl.ClearInputAsync(timeoutMillis).ConfigureAwait(false);
        }
    }
}
