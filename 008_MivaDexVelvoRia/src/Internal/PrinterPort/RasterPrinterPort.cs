/*
 * Sits on a TCP connection to a printer and separates status frames from print data in the bytes
 * that come back. Status can come from three places: a query command on the main port, blank-line
 * commands sent over a second connection to port 9101, or, for IFBD-HE05/06 interfaces, the last
 * status found in the incoming stream. Every read first drains the raw port into receivedBuffer
 * and parses it into lastStatus and dataBuffer, then serves bytes from dataBuffer. Purge clears
 * both buffers along with the base state.
 */
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Util;
using PortRegistry = MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager.PortRegistry;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    internal class RasterPrinterPort : PrinterPortBase
    {
        /// <summary>
        /// Raw bytes read from the port that have not yet been parsed into a complete frame.
        /// </summary>
        private BoundedCollection<byte> receivedBuffer;
        /// <summary>
        /// Payload bytes from parsed frames, served by the ReadAsync overloads and
        /// ReadAvailableAsync.
        /// </summary>
        private BoundedCollection<byte> dataBuffer;
        private bool useStatusQuery;
        private bool isIfbdHe05;
        /// <summary>
        /// Status from the most recent successfully parsed frame, or from RequestStatusAsync; null
        /// until one of them sets it.
        /// </summary>
        private StarPrinterStatus lastStatus;

        public RasterPrinterPort(TcpPort rawPort, bool useStatusQuery) : base(rawPort)
        {
            // Both buffers get the same bound of 8388608 elements.
            receivedBuffer = new BoundedCollection<byte>(8388608);
            dataBuffer = new BoundedCollection<byte>(8388608);

            this.useStatusQuery = useStatusQuery;
            // If NicInformation or its Name is null, the ?? gives false and the port is treated as
            // a non-HE05 interface.
            if (rawPort.NicInformation?.Name?.Contains("IFBD-HE05/06") ?? false)
            {
                isIfbdHe05 = true;
            }
        }

        #region Override

        /// <summary>
        /// On IFBD-HE05/06 interfaces, flushing sends a status request that stores lastStatus; on
        /// other interfaces it clears pending input through a PrinterSession.
        /// </summary>
        public override async Task FlushAsync(int timeout)
        {
            if (isIfbdHe05 == true)
            {
                await RequestStatusAsync(timeout).ConfigureAwait(false);
            }
            else
            {
                await ClearInputAsync(timeout).ConfigureAwait(false);
            }
        }

        protected async override Task<StarPrinterStatus> QueryStatusAsync(int timeout)
        {
            return await SendStatusRequestAsync(timeout).ConfigureAwait(false);
        }

        protected override async Task<StarPrinterStatus> SendStatusRequestAsync(int timeout)
        {
            // IFBD-HE05/06 path: no request is sent; the status comes only from frames parsed out
            // of the stream, and it throws if none has been seen yet.
            if (isIfbdHe05 == true)
            {
                await ParseReceivedDataAsync().ConfigureAwait(false);

                if (lastStatus != null)
                {
                    return lastStatus;
                }
                else
                {
                    VelvoRiaUnknownException velvoRiaUnknownException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 72));
                    LogHelper.Create(this, 73).Log(() =>
                    {
                        return LogHelper.Error(velvoRiaUnknownException);
                    });

                    throw velvoRiaUnknownException;
                }
            }

            // Each later step gets what is left of the budget: with timeout 3000 and 1200 ms spent
            // opening, the send gets 1800.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            EmulationDisabledParser parser = new EmulationDisabledParser(this.Emulation);

            if (useStatusQuery == true)
            {
                // Base initialization runs before the query command is sent on the main port.
                await InitializeAsync().ConfigureAwait(false);

                parser.RequestBytes = MiscCommands.QueryCommands.BuildQuery();

                await CommandDispatcher.SendRawPortCommandAsync(RawPort, parser, timeout - (int)stopwatch.ElapsedMilliseconds, true).ConfigureAwait(false);

                return parser.Status;
            }
            else
            {
                StarPrinterStatus status;
                // Retries until a status is parsed. On a VelvoRiaException it closes the port,
                // waits 100 ms and tries again, until the elapsed time reaches timeout. Then it
                // rethrows the same exception with its original stack trace.
                while (true)
                {
                    // Each attempt opens a new connection to port 9101 on the same host, with the
                    // main port's NIC information.
                    TcpPort statusPort = new TcpPort(((TcpPort)RawPort).Identifier, 9101, null) { NicInformation = ((TcpPort)RawPort).NicInformation };
                    parser.RequestBytes = MiscCommands.BlankLineCommands.BuildBlankLines();
                    try
                    {
                        await statusPort.OpenTimedAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
                        await CommandDispatcher.SendRawPortCommandAsync(statusPort, parser, timeout - (int)stopwatch.ElapsedMilliseconds, true).ConfigureAwait(false);
                        statusPort.Close2();
                        status = parser.Status;
                        break;
                    }
                    catch (VelvoRiaException ex)
                    {
                        statusPort.Close2();

                        if (timeout <= stopwatch.ElapsedMilliseconds)
                            ExceptionDispatchInfo.Capture(ex).Throw();

                        await Task.Delay(100).ConfigureAwait(false);
                    }
                }

                // After the status is read over 9101, a single zero byte is written to the main
                // port.
                await WriteAsync(new byte[1], timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

                return status;
            }
        }

        public override void Purge()
        {
            base.Purge();
            receivedBuffer.Clear();
            dataBuffer.Clear();
        }

        public override async Task<byte[]> ReadAsync(int length)
        {
            await ParseReceivedDataAsync().ConfigureAwait(false);

            // Pops up to length payload bytes, so they are consumed; ReadAvailableAsync below only
            // peeks.
            return dataBuffer.Pop(length).ToArray();
        }
        public override async Task<byte[]> ReadAsync(int offset, int length)
        {
            await ParseReceivedDataAsync().ConfigureAwait(false);

            return dataBuffer.PopRange(offset, length).ToArray();
        }
        public override async Task<byte[]> ReadAvailableAsync(int length)
        {
            await ParseReceivedDataAsync().ConfigureAwait(false);

            return dataBuffer.Peek(length).ToArray();
        }

        #endregion Override

        private async Task ClearInputAsync(int timeout)
        {
            await new PrinterSession(this, false, false).ClearInputAsync(timeout).ConfigureAwait(false);
        }

        private async Task RequestStatusAsync(int timeout)
        {
            try
            {
                // The stopwatch starts right away, so the send gets about the full timeout.
                var stopwatch = new Stopwatch();
                {
                    stopwatch.Start();

                    EmulationDisabledParser parser = new EmulationDisabledParser(Emulation);
                    await CommandDispatcher.SendRawPortCommandAsync(RawPort, parser, timeout - (int)stopwatch.ElapsedMilliseconds, false).ConfigureAwait(false);
                    lastStatus = parser.Status;
                }
            }
            catch (Exception)
            {
                VelvoRiaInUseException portInUseException = new VelvoRiaInUseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.TheDeviceIsInUseByAnotherHost));
                LogHelper.Create(typeof(PortRegistry), 192).Log(() =>
                {
                    return LogHelper.Error(portInUseException);
                });

                throw portInUseException;
            }
        }

        private async Task ParseReceivedDataAsync()
        {
            // Drains the port in chunks of 1024 bytes until a read returns nothing.
            while (true)
            {
                byte[] readBytes = await base.ReadAsync(1024).ConfigureAwait(false);

                if (readBytes.Length == 0)
                    break;

                receivedBuffer.Push(readBytes);
            }

            EmulationDisabledParser parser = new EmulationDisabledParser(Emulation);
            byte[] byteArray = receivedBuffer.ToArray().ToArray();
            List<byte> byteList = new List<byte>();

            // Grows a candidate frame one byte at a time and parses it again after each byte.
            // Success stores the status and payload and removes that many bytes from the front of
            // receivedBuffer. Failure drops the candidate, so parsing starts over at the next
            // byte. Any other result keeps the bytes and waits for more. Example: if A and AB are
            // incomplete and ABC succeeds, three bytes are removed.
            for (int i = 0; i < byteArray.Length; i++)
            {
                byteList.Add(byteArray[i]);

                ParseResult2 parseResult = parser.Parse(byteList.ToArray(), byteList.Count);
                if (parseResult.ReturnCode == ParseResult.Success)
                {
                    lastStatus = parser.Status;
                    dataBuffer.Push(parser.Payload);

                    receivedBuffer.RemoveRange(0, byteList.Count);

                    byteList.Clear();
                }
                else if (parseResult.ReturnCode == ParseResult.Failure)
                {
                    byteList.Clear();
                }
            }
        }
    }
}
