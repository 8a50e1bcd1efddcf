// Part of the stand-in printer (stubs/StandInPrinter): the server. Stands in for a real printer's
// data/status port (TCP 9100) on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInPrinter
{
    /// <summary>
    /// Listens on TCP (setting "listen", default 127.0.0.1:9100; port 0 takes a free one, see
    /// Port), hands what each connection sends to the handlers, and records every command and
    /// every unhandled byte run (Record, and the file named by the setting "record").
    /// </summary>
    public class Printer : IDisposable
    {
        public PrinterState State { get; } = new PrinterState();
        private List<Handler> HandlerList { get; }
        public IPAddress Address { get; private set; }
        public int Port { get; private set; }
        /// <summary>How long a reboot keeps the printer unreachable (setting "reboot-ms").</summary>
        private int RebootMs { get; }
        public object Lock { get; } = new object();

        private readonly List<string> record = new List<string>();
        private readonly string recordFile;
        private readonly List<Socket> clients = new List<Socket>();
        private TcpListener listener;
        private volatile bool stopped;

        public Printer(Options options)
        {
            string listen = options.Get("listen", Environment.GetEnvironmentVariable("STANDIN_PRINTER") ?? "127.0.0.1:9100");
            int colon = listen.LastIndexOf(':');
            Address = IPAddress.Parse(listen.Substring(0, colon));
            if (!IPAddress.IsLoopback(Address)) { throw new ArgumentException("The stand-in printer listens on loopback only, not " + listen); }
            Port = int.Parse(listen.Substring(colon + 1));
            RebootMs = options.GetInt("reboot-ms", 3000);
            recordFile = options.Get("record", null);
            State.ModelName = options.Get("model", State.ModelName);
            State.FirmwareVersion = options.Get("firmware", State.FirmwareVersion);
            HandlerList = Handlers.All();
            foreach (Handler h in HandlerList) { h.Configure(options, State); }
        }

        /// <summary>Everything recorded so far, one line each ("CMD ..." or "DATA &lt;hex&gt;").</summary>
        public List<string> Record
        {
            get { lock (record) { return record.ToList(); } }
        }

        [ThreadStatic] private static List<string> deferred;

        public void Log(string line)
        {
            if (deferred != null) { deferred.Add(line); return; }
            lock (record)
            {
                record.Add(line);
                if (recordFile != null) { File.AppendAllText(recordFile, line + Environment.NewLine); }
            }
        }

        public void Start()
        {
            Listen();
            foreach (Handler h in HandlerList) { h.Start(this); }
        }

        private void Listen()
        {
            // No ReuseAddress: it would let a second stand-in listen on a port in use; that start must fail.
            var l = new TcpListener(Address, Port);
            l.Start();
            Port = ((IPEndPoint)l.LocalEndpoint).Port;
            listener = l;
            new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = "StandInPrinter accept" }.Start();
        }

        private void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                Socket s;
                try { s = l.AcceptSocket(); }
                catch (Exception) { return; }
                lock (clients) { clients.Add(s); }
                new Thread(() => Serve(s)) { IsBackground = true, Name = "StandInPrinter connection" }.Start();
            }
        }

        private void Serve(Socket s)
        {
            var pending = new List<byte>();
            byte[] buf = new byte[4096];
            try
            {
                while (true)
                {
                    int n = s.Receive(buf);
                    if (n == 0) { break; }
                    pending.AddRange(buf.Take(n));
                    List<byte> reply = new List<byte>();
                    deferred = new List<string>();
                    lock (Lock) { Dispatch(pending, reply); }
                    List<string> lines = deferred;
                    deferred = null;
                    foreach (string line in lines) { Log(line); }
                    if (reply.Count > 0) { s.Send(reply.ToArray()); }
                }
            }
            catch (Exception) { }
            finally
            {
                lock (clients) { clients.Remove(s); }
                s.Close();
            }
        }

        /// <summary>Gives the bytes to the handlers in list order; bytes no handler takes are print data.</summary>
        private void Dispatch(List<byte> pending, List<byte> reply)
        {
            byte[] b = pending.ToArray();
            int pos = 0, dataStart = -1;
            while (pos < b.Length)
            {
                int used = 0, mark = deferred.Count;
                bool needMore = false;
                foreach (Handler h in HandlerList)
                {
                    used = h.Handle(this, b, pos, b.Length - pos, reply);
                    if (used > 0) { break; }
                    if (used == Handler.NeedMore) { needMore = true; }
                }
                if (used > 0 || needMore)
                {
                    if (dataStart >= 0) { deferred.Insert(mark, DataLine(b, dataStart, pos)); dataStart = -1; }
                    if (used <= 0) { break; }
                    pos += used;
                }
                else
                {
                    if (dataStart < 0) { dataStart = pos; }
                    pos++;
                }
            }
            if (dataStart >= 0) { Log(DataLine(b, dataStart, pos)); }
            pending.RemoveRange(0, pos);
        }

        private static string DataLine(byte[] b, int from, int to)
        {
            return "DATA " + BitConverter.ToString(b, from, to - from).Replace("-", " ");
        }

        /// <summary>
        /// Like a printer resetting itself: drops every connection, refuses new ones for
        /// RebootMs, then comes back logged out. Called by handlers (e.g. after a save).
        /// </summary>
        public void Reboot()
        {
            Log("CMD reboot");
            new Thread(() =>
            {
                Thread.Sleep(100);
                listener?.Stop();
                lock (clients) { foreach (Socket c in clients) { try { c.Shutdown(SocketShutdown.Both); c.Close(); } catch (Exception) { } } }
                Thread.Sleep(RebootMs);
                lock (Lock) { State.LoggedIn = false; }
                if (!stopped) { Listen(); Log("CMD ready"); }
            }) { IsBackground = true, Name = "StandInPrinter reboot" }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            foreach (Handler h in HandlerList) { h.Stop(); }
            listener?.Stop();
            lock (clients) { foreach (Socket c in clients) { c.Close(); } }
        }
    }
}
