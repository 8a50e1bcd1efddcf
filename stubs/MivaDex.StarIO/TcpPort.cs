// Stand-in for the maker's StarIO port implementation: talks to stubs/StandInPrinter over TCP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MivaDex.StarIO
{
    /// <summary>
    /// One TCP connection to the stand-in printer. Queries are Star-style commands:
    /// firmware "ESC # * LF NUL" answered by "&lt;model&gt; Ver&lt;version&gt; LF NUL";
    /// status "ESC ACK SOH" answered by a 9-byte status whose first byte is 0x23.
    /// </summary>
    internal class TcpPort : IPort, IDisposable
    {
        internal static readonly byte[] FirmwareCommand = { 0x1b, 0x23, 0x2a, 0x0a, 0x00 };
        internal static readonly byte[] StatusCommand = { 0x1b, 0x06, 0x01 };

        private readonly string portName;
        private readonly int timeoutMs;
        private Socket socket;

        public TcpPort(string portName, string host, int port, int timeoutMs)
        {
            this.portName = portName;
            this.timeoutMs = timeoutMs > 0 ? timeoutMs : 10000;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IAsyncResult connecting = socket.BeginConnect(host, port, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(this.timeoutMs)) { throw new TimeoutException("connect timed out"); }
                socket.EndConnect(connecting);
                socket.NoDelay = true;
                socket.SendTimeout = this.timeoutMs;
            }
            catch (Exception ex)
            {
                socket?.Close();
                throw new PortException("Cannot open port " + portName + " (printer at " + host + ":" + port + "): " + ex.Message, ex);
            }
        }

        private Socket Open
        {
            get { return socket ?? throw new PortException("Port " + portName + " is released."); }
        }

        public uint WritePort(byte[] writeBuffer, uint offset, uint count)
        {
            try
            {
                return (uint)Open.Send(writeBuffer, (int)offset, (int)count, SocketFlags.None);
            }
            catch (SocketException ex)
            {
                throw new PortException("Write to " + portName + " failed: " + ex.Message, ex);
            }
        }

        /// <summary>Waits at most 100 ms for data; returns 0 when none came. A closed connection throws.</summary>
        public uint ReadPort(ref byte[] readBuffer, uint offset, uint count)
        {
            try
            {
                Socket s = Open;
                if (!s.Poll(100 * 1000, SelectMode.SelectRead)) { return 0; }
                int n = s.Receive(readBuffer, (int)offset, (int)count, SocketFlags.None);
                if (n == 0) { throw new PortException("Port " + portName + " was closed by the printer."); }
                return (uint)n;
            }
            catch (SocketException ex)
            {
                throw new PortException("Read from " + portName + " failed: " + ex.Message, ex);
            }
        }

        public Dictionary<string, string> GetFirmwareInformation()
        {
            string reply = Encoding.ASCII.GetString(Query(FirmwareCommand, r => r.Length >= 2 && r[r.Length - 2] == 0x0a && r[r.Length - 1] == 0x00));
            string text = reply.TrimEnd('\n', '\0');
            int ver = text.LastIndexOf(" Ver", StringComparison.Ordinal);
            if (ver < 0) { throw new PortException("Bad firmware reply from " + portName + ": " + text); }
            return new Dictionary<string, string>
            {
                { "ModelName", text.Substring(0, ver) },
                { "FirmwareVersion", text.Substring(ver + 4) },
            };
        }

        public StarPrinterStatus GetParsedStatus()
        {
            return StarPrinterStatus.Parse(Query(StatusCommand, r => r.Length >= 9 && r[0] == 0x23));
        }

        public bool GetOnlineStatus()
        {
            return !GetParsedStatus().Offline;
        }

        public StarPrinterStatus BeginCheckedBlock()
        {
            return GetParsedStatus();
        }

        public StarPrinterStatus EndCheckedBlock()
        {
            return GetParsedStatus();
        }

        /// <summary>Sends a command and reads until the reply is complete, within the port's timeout.</summary>
        private byte[] Query(byte[] command, Func<byte[], bool> complete)
        {
            uint sent = 0;
            while (sent < command.Length) { sent += WritePort(command, sent, (uint)command.Length - sent); }
            var reply = new List<byte>();
            var watch = Stopwatch.StartNew();
            byte[] buffer = new byte[256];
            while (!complete(reply.ToArray()))
            {
                if (watch.ElapsedMilliseconds > timeoutMs) { throw new PortException("No reply from " + portName + "."); }
                uint n = ReadPort(ref buffer, 0, (uint)buffer.Length);
                for (int i = 0; i < n; i++) { reply.Add(buffer[i]); }
            }
            return reply.ToArray();
        }

        public void Dispose()
        {
            Socket s = Interlocked.Exchange(ref socket, null);
            s?.Close();
        }
    }
}
