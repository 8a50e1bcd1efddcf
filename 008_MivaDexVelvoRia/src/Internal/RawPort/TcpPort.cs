/*
 * Provides a raw byte channel to a networked printer over TCP. Opening first checks that the host
 * has an IPv4 address, then finds the device's NIC details by network discovery from the
 * identifier and any extra MAC addresses, then connects to that IP and port with retries. Once
 * connected, a background loop polls the stream and pushes each chunk it reads into a shared
 * receive buffer, and the read overrides take bytes from that buffer on thread-pool tasks. Writes
 * go straight to the socket stream with their own retry loop. Closing cancels the loop, closes the
 * client and clears the buffer, and the next open waits for the old loop to finish before starting
 * a new one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;
using MivaDex.VelvoRia.Internal.SystemManager;
using MivaDex.VelvoRia.Internal.Util;
using TaskExtensions = MivaDex.VelvoRia.Internal.Extensions.TaskExtensions;

#pragma warning disable SA1503

namespace MivaDex.VelvoRia.Internal.RawPort
{
    internal partial class TcpPort : RawPortBase
    {
        public int Port
        {
            get
            {
                return port;
            }
        }

        /// <summary>
        /// Empty until OpenTransportAsync has resolved the NIC information; after that it is the
        /// device's IP address.
        /// </summary>
        public override string DisplayName => NicInformation?.IPAddress ?? string.Empty;

        /// <summary>
        /// Based only on the client reference, so it turns true once ConnectWithRetry succeeds and
        /// false after CloseTransport, without checking whether the remote end is still connected.
        /// </summary>
        public override bool IsOpen => Client != null;

        public override InterfaceType Interface => interfaceType;

        public override IEnumerable<string> PortNames
        {
            get
            {
                // Entries are appended without removing duplicates, so an identifier given as an
                // IP address appears again as the resolved IP.
                var identifiers = new List<string> { Identifier };
                if (NicInformation != null)
                {
                    identifiers.Add(NicInformation.IPAddress);
                    identifiers.Add(NicInformation.MacAddress);
                }

                if (macAddresses != null)
                {
                    identifiers.AddRange(macAddresses);
                }

                return identifiers;
            }
        }

        private TcpClient Client
        {
            get => client;
            set => client = value;
        }

        private BoundedCollection<byte> ReceiveBuffer
        {
            get => receiveBuffer;
            set => receiveBuffer = value;
        }

        private CancellationTokenSource ReceiveCancellation
        {
            get => receiveCancellation;
            set => receiveCancellation = value;
        }

        public TcpPort(string identifier, int port, List<string> macAddresses = null)
            : base(identifier)
        {
            // The buffer is created with 8 * 1024 * 1024 = 8,388,608 as its constructor argument
            // and lives as long as the port; CloseTransport only clears it.
            receiveBuffer = new BoundedCollection<byte>(8 * 1024 * 1024);

            this.port = port;
            this.macAddresses = macAddresses;
        }

        protected override void PrepareOpen()
        {
            // Fails fast with ErrorCode 2001 before any discovery or connect is tried.
            CheckNetworkAvailability();
        }

        protected override async Task OpenTransportAsync(int timeout)
        {
            // NIC information is resolved once and then reused, so later opens skip discovery and
            // connect to the cached IP directly.
            if (NicInformation == null)
            {
                // Get NicInformation.
                var identifiers = new List<string> { Identifier };
                if (macAddresses != null)
                {
                    identifiers.AddRange(macAddresses);
                }

                if (NicInformation == null)
                {
                    // Throws before discovery starts if Identifier has an unsupported form; see
                    // GetNicInformationAsync.
                    NicInformation = await GetNicInformationAsync(identifiers, timeout).ConfigureAwait(false);
                }
            }
        }

        protected override Task ConfirmOpenAsync(int timeout)
        {
            // OpenTransportAsync must have set the NIC information first; reaching here without it
            // is treated as an unexpected state, which is logged and raised as an unknown error.
            if (NicInformation == null)
            {
                var error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 109));
                LogHelper.Create(this, 110).Log(() => LogHelper.Error(error));
                throw error;
            }

            // The connect blocks the calling thread despite the Task return type, for up to the
            // timeout, or up to min(timeout, 1000) ms when the device keeps refusing.
            Client = ConnectWithRetry(NicInformation.IPAddress, Port, timeout);

            // Wait until the previous receive loop has finished.
            WaitForReceiveLoopToStop();

            // A fresh source is created only after the old loop has run
            // DisposeReceiveCancellation; otherwise that late callback would dispose and null this
            // new source, and CloseTransport could no longer stop the new loop.
            ReceiveCancellation = new CancellationTokenSource();
            // The loop task is not awaited; its end is signalled only through
            // DisposeReceiveCancellation.
            StartReceiveLoop(Client, DisposeReceiveCancellation, ReceiveCancellation.Token);

            return Task.CompletedTask;
        }

        protected override void CloseTransport()
        {
            // Cancel comes first so the loop exits at its next token check, even if a read on the
            // closing stream only raises an IOException, which the loop ignores.
            ReceiveCancellation?.Cancel();
            Client?.Close();
            Client = null;

            // Clearing drops bytes that arrived before the close, so they cannot be read after the
            // next open.
            ReceiveBuffer.Clear();
        }

        protected override Task<byte[]> ReadBytes(int bufferSize)
        {
            // Reads never touch the socket; they take whatever the receive loop has already
            // buffered when the task runs.
            return Task.Run(() => GetBufferedBytes(bufferSize));
        }

        protected override Task<byte[]> ReadBytes(int offset, int bufferSize)
        {
            return Task.Run(() => GetBufferedRange(offset, bufferSize));
        }

        protected override Task<byte[]> ReadFrameAsync(int position)
        {
            return Task.Run(() => GetBufferedFrame(position));
        }

        private byte[] GetBufferedBytes(int bufferSize)
        {
            return ReceiveBuffer.Pop(bufferSize).ToArray();
        }

        private byte[] GetBufferedRange(int offset, int bufferSize)
        {
            return ReceiveBuffer.PopRange(offset, bufferSize).ToArray();
        }

        private byte[] GetBufferedFrame(int position)
        {
            return ReceiveBuffer.Peek(position).ToArray();
        }

        protected override Task WriteBytes(IEnumerable<byte> data, int timeout)
        {
            return Task.Run(() => WriteCore(Client, data, timeout));
        }

        /// <summary>
        /// Tries to connect until it succeeds or time runs out, keeping the last connect exception
        /// as the inner error. A refused connection is retried every 100 ms while elapsed time is
        /// under min(timeout, 1000) ms, then raises an in-use error. Any other failure, including
        /// an attempt that does not finish in the remaining time, is retried every 10 ms until more
        /// than timeout ms have passed, then raises an open-failed error. For example, timeout 500
        /// with repeated refusals gives up after about 500 ms.
        /// </summary>
        public TcpClient ConnectWithRetry(string ipAddress, int port, int timeout)
        {
            TcpClient client = null;
            Exception error = null;
            var errorDeviceInUse = false;

            var sw = new Stopwatch();
            sw.Start();

            while (true)
            {
                errorDeviceInUse = false;
                try
                {
                    var tcpClient = new TcpClient();
                    var task = tcpClient.ConnectAsync(ipAddress, port);

                    // Each attempt gets only what is left of the overall budget: timeout 3000 with
                    // 500 ms elapsed waits 2500 ms, and once elapsed time passes timeout it waits
                    // 0 ms.
                    var prevTimeout = timeout < sw.ElapsedMilliseconds ? 0 : timeout - (int)sw.ElapsedMilliseconds;
                    if (!task.Wait(prevTimeout))
                    {
                        // A timed-out attempt leaves error as it was and the refusal flag false,
                        // so control falls through to the general timeout check.
                        tcpClient.Close();
                    }
                    else
                    {
                        client = tcpClient;
                    }
                }
                catch (Exception e)
                {
                    // Task.Wait wraps the connect failure in an AggregateException, so the
                    // SocketException is looked for as the inner exception.
                    if (e.InnerException is SocketException innerClientError)
                    {
                        errorDeviceInUse |= innerClientError.SocketErrorCode
                            == SocketError.ConnectionRefused;
                    }

                    if (e is AggregateException)
                    {
                        error = e.InnerException;
                    }
                    else
                    {
                        error = e;
                    }
                }

                if (client != null)
                {
                    break;
                }

                if (errorDeviceInUse)
                {
                    if (sw.ElapsedMilliseconds < Math.Min(timeout, 1000))
                    {
                        // When switching the communication destination printer in RawPort mode,
                        // the connection may be refused right after the "Close method".
                        // The connection is retried for up to 1000 msec.
                        TaskExtensions.WaitSync(Task.Delay(100));
                    }
                    else
                    {
                        var inUseError = new VelvoRiaInUseException(
                            ErrorMessages.GetMessage(VelvoRiaErrorMessage.TheDeviceIsInUseByAnotherHost), error);
                        LogHelper.Create(this, 251).Log(() => LogHelper.Error(inUseError));
                        throw inUseError;
                    }
                }
                else
                {
                    if (timeout < sw.ElapsedMilliseconds)
                    {
                        var communicationError = new VelvoRiaCommunicationException(
                            ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), error);
                        LogHelper.Create(this, 258).Log(() => LogHelper.Error(communicationError));
                        throw communicationError;
                    }

                    TaskExtensions.WaitSync(Task.Delay(10));
                }
            }

            return client;
        }

        /// <summary>
        /// Polls rather than blocks. With a 10 ms read timeout, an IOException from a read that
        /// gets no data is swallowed and the loop tries again after a further 10 ms pause, which is
        /// how it notices cancellation. A zero-byte read pushes nothing and polling goes on. Only
        /// cancellation or ObjectDisposedException ends the loop, and onFinished runs after it
        /// ends.
        /// </summary>
        private Task StartReceiveLoop(TcpClient client, Action onFinished, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var ns = client.GetStream();
                ns.ReadTimeout = 10;

                while (true)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    var readBufferSize = 1024;
                    // A new 1024-byte buffer is used on each pass, and only the readCount bytes
                    // actually filled are copied out; for example, a 300-byte read pushes 300
                    // bytes, not 1024.
                    var readBuffer = new byte[readBufferSize];
                    try
                    {
                        var readCount = ns.Read(readBuffer, 0, readBufferSize);
                        if (0 < readCount)
                        {
                            OnDataReceived(readBuffer.Take(readCount).ToArray());
                        }
                    }
                    catch (System.IO.IOException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }

                    TaskExtensions.WaitSync(Task.Delay(10));
                }

                onFinished();
            }); // Task.Run()
        }

        private void OnDataReceived(byte[] data)
        {
            LogHelper.Create(this, 314).Log(() => LogHelper.Received(data));

            ReceiveBuffer.Push(data);
        }

        /// <summary>
        /// Retries the whole write every 10 ms, swallowing any exception, until it succeeds or more
        /// than timeout ms have passed, then throws write-failed without the cause. A null client
        /// fails inside the try and is retried the same way.
        /// </summary>
        private void WriteCore(TcpClient client, IEnumerable<byte> data, int timeout)
        {
            var sw = new Stopwatch();
            sw.Start();

            while (true)
            {
                try
                {
                    var ns = client.GetStream();

                    // NetworkStream.WriteTimeout rejects 0, so a zero or negative timeout becomes
                    // 1 ms; because timeout itself is reassigned, the retry deadline also becomes
                    // 1 ms.
                    timeout = timeout <= 0 ? 1 : timeout;
                    ns.WriteTimeout = timeout;
                    ns.Write(data.ToArray(), 0, data.Count());
                    break;
                }
                catch (Exception)
                {
                }

                if (timeout < sw.ElapsedMilliseconds)
                {
                    throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed));
                }

                TaskExtensions.WaitSync(Task.Delay(10));
            }

            // Logged only after a write has gone through.
            LogHelper.Create(this, 348).Log(() => LogHelper.WriteData(data));
        }

        private async Task<StarNicInformation> GetNicInformationAsync(List<string> identifiers, int timeout)
        {
            // Only three identifier forms are accepted: the literal first-found-device token, an
            // IPv4 address or a MAC address. Anything else fails before discovery starts.
            if (!(Identifier.Equals("FirstFoundDevice__DefinedByStar") ||
                BluetoothPatterns.IsIPv4Address(Identifier) ||
                BluetoothPatterns.IsMacAddress(Identifier)))
            {
                throw new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.InvalidIdentifier));
            }

            // The full list is handed to discovery, including any extra MAC addresses from the
            // constructor.
            var printer = await NetworkDiscovery.DiscoverAsync(identifiers, timeout).ConfigureAwait(false);
            return printer.Information.NicInformation;
        }

        private void CheckNetworkAvailability()
        {
            if (!Ipv4NetworkHelper.HasIPv4Address)
            {
                var error = new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NetworkUnavailable))
                {
                    ErrorCode = 2001,
                };
                LogHelper.Create(this, 371).Log(() => LogHelper.Error(error));
                throw error;
            }
        }

        private void WaitForReceiveLoopToStop()
        {
            // Cancelled but not yet null means a closed loop has not reached onFinished; this
            // waits in 10 ms steps, with no upper limit, until it does.
            while ((ReceiveCancellation != null) && ReceiveCancellation.IsCancellationRequested)
            {
                TaskExtensions.WaitSync(Task.Delay(10));
            }
        }

        private void DisposeReceiveCancellation()
        {
            // Runs on the receive loop's thread as its last step; nulling the field is what
            // releases WaitForReceiveLoopToStop.
            ReceiveCancellation?.Dispose();
            ReceiveCancellation = null;
        }
    }
}
