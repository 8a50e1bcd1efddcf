/*
 * Provides a UDP endpoint bound to a local address and port, with broadcast enabled, that stores
 * each received datagram whole as one entry of a receive buffer. Opening only creates and binds
 * the client. The first receive is started at creation and each callback queues the next, so
 * receiving goes on until the client is closed. Reads take or inspect one datagram at a time and
 * never merge datagrams. Writes go to the fixed remote address and port, or to any endpoint
 * through SendAsync, and closing disposes the client and clears buffered datagrams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;

#pragma warning disable SA1503
#pragma warning disable CA1413

namespace MivaDex.VelvoRia.Internal.RawPort
{
    internal partial class UdpPort : RawPortBase
    {
        public string LocalAddress
        {
            get
            {
                return this.localAddress;
            }
        }

        public int LocalPort
        {
            get
            {
                return localPort;
            }
        }

        public string RemoteAddress
        {
            get
            {
                return this.remoteAddress;
            }
        }

        public int RemotePort
        {
            get
            {
                return this.remotePort;
            }
        }

        /// <summary>
        /// Based only on the client reference, which OpenClient sets and CloseTransport clears.
        /// </summary>
        public override bool IsOpen => Client != null;

        private UdpClient Client
        {
            get => client;
            set => client = value;
        }

        private BoundedCollection<byte[]> ReceiveBuffer
        {
            get => this.receiveBuffer;
        }

        protected override void PrepareOpen()
        {
        }

        protected override Task OpenTransportAsync(int timeout)
        {
            return Task.CompletedTask;
        }

        protected override Task ConfirmOpenAsync(int timeout)
        {
            // Binding and starting the receive run on a thread-pool task, so failures surface
            // through the returned task as an open-failed error.
            return Task.Run(() => OpenClient());
        }

        protected override void CloseTransport()
        {
            Client?.Close();
            Client = null;

            // Datagrams received before the close are dropped so they cannot be read after
            // reopening.
            ReceiveBuffer.Clear();
        }

        protected override Task<byte[]> ReadBytes(int bufferSize)
        {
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

        /// <summary>
        /// Returns the data from Pop() cut to bufferSize, or an empty array when nothing is buffered.
        /// Bytes past bufferSize are dropped, not kept for a later read.
        /// </summary>
        private byte[] GetBufferedBytes(int bufferSize)
        {
            var buffer = ReceiveBuffer.Pop();
            if (buffer == null)
            {
                return Array.Empty<byte>();
            }

            if (bufferSize < buffer.Length)
            {
                buffer = buffer.Take(bufferSize).ToArray();
            }

            return buffer;
        }

        private byte[] GetBufferedRange(int offset, int bufferSize)
        {
            // Like GetBufferedBytes, an empty buffer gives an empty array.
            return ReceiveBuffer.Pop()?.Skip(offset).Take(bufferSize).ToArray() ?? Array.Empty<byte>();
        }

        /// <summary>
        /// Takes a snapshot of the buffered datagrams and returns the first one, cut to at most
        /// position bytes, with nothing popped: position 4 on a 10-byte datagram gives 4 bytes, and
        /// position 20 gives all 10.
        /// </summary>
        private byte[] GetBufferedFrame(int position)
        {
            var buffers = ReceiveBuffer.ToArray();
            if (!buffers.Any())
            {
                return Array.Empty<byte>();
            }

            var buffer = buffers.First();
            if (position < buffer.Length)
            {
                buffer = buffer.Take(position).ToArray();
            }

            return buffer;
        }

        public Task SendAsync(IEnumerable<byte> data, string ipAddress, int port)
        {
            // Unlike WriteBytes, this checks for an open client first and fails synchronously
            // rather than through the task.
            if (!IsOpen)
            {
                throw new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
            }

            return Task.Run(() => SendCore(Client, data, ipAddress, port));
        }

        protected override Task WriteBytes(IEnumerable<byte> data, int timeout)
        {
            // The timeout is not applied; the send goes to the fixed remote address and port.
            return Task.Run(() => SendCore(Client, data, RemoteAddress, RemotePort));
        }

        private UdpClient CreateClient(string ipAddress, int port)
        {
            UdpClient client;

            try
            {
                // A parse failure of the address, an address already in use and other bind errors
                // are all wrapped as open-failed, with the cause kept as the inner exception.
                client = new UdpClient(new IPEndPoint(IPAddress.Parse(ipAddress), port));
                client.EnableBroadcast = true;
                // Receiving starts before the client is stored in Client, so a datagram can be
                // buffered before the open task finishes.
                client.BeginReceive(OnReceive, client);
            }
            catch (Exception e)
            {
                throw new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), e);
            }

            return client;
        }

        /// <summary>
        /// Failures are logged and rethrown as write-failed with the cause inside; success is
        /// logged after the send returns.
        /// </summary>
        private void SendCore(UdpClient client, IEnumerable<byte> data, string ipAddress, int port)
        {
            try
            {
                client.Send(data.ToArray(), data.Count(), ipAddress, port);
            }
            catch (Exception e)
            {
                var error = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed), e);
                LogHelper.Create(this, 200).Log(() => LogHelper.Error(error));
                throw error;
            }

            LogHelper.Create(this, 204).Log(() => LogHelper.WriteData(data));
        }

        /// <summary>
        /// Each completed receive queues the next one. A socket error, such as a reset after a
        /// send to a closed remote port, drops only that receive; any other exception, such as the
        /// one raised after Close, ends the receive chain without any error being reported.
        /// </summary>
        private void OnReceive(IAsyncResult ar)
        {
            var client = (UdpClient)ar.AsyncState;
            IPEndPoint remoteEndPoint = null;
            try
            {
                // remoteEndPoint receives the sender's address but is not kept; only the payload
                // is buffered.
                byte[] response = client.EndReceive(ar, ref remoteEndPoint);
                ReceiveBuffer.Push(response);

                LogHelper.Create(this, 219).Log(() => LogHelper.Received(response));
                client.BeginReceive(OnReceive, client);
            }
            catch (SocketException)
            {
                try
                {
                    client.BeginReceive(OnReceive, client);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
        }

        private void OpenClient()
        {
            Client = CreateClient(LocalAddress, LocalPort);
        }
    }
}
