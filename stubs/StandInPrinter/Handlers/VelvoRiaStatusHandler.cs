// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's status as 008
// (MivaDex.VelvoRia) reads it over LAN: the status port (TCP 9101), the ETB counter that tells when a
// job is printed, and the print-mode commands around a job on the data port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        /// <summary>Counts the ETB bytes received since the last ETB reset (0..31).</summary>
        public int EtbCounter;
    }

    /// <summary>The status frame, built from the state.</summary>
    public static class StatusFrame
    {
        /// <summary>
        /// 9 bytes: 0x23 (a frame of 9), 0x06, byte 2 bit 3 while offline (an error), byte 7 the ETB
        /// counter (its bits 0-4 in bits 1-3 and 5-6), the rest 0.
        /// </summary>
        public static byte[] Build(PrinterState s)
        {
            int e = s.EtbCounter;
            byte etb = (byte)(((e & 0x07) << 1) | ((e & 0x18) << 2));
            return new byte[] { 0x23, 0x06, (byte)(s.Offline ? 0x08 : 0x00), 0, 0, 0, 0, etb, 0 };
        }

        /// <summary>
        /// How the printer sends a reply on the data port: a status frame whose byte 1 bit 7 says a
        /// block follows, the block's length (16-bit big endian), then the block: 0x00, ':' 'B', the
        /// payload length (16-bit big endian), the payload.
        /// </summary>
        public static byte[] Wrap(PrinterState s, List<byte> payload)
        {
            var b = new List<byte>(Build(s));
            b[1] |= 0x80;
            int block = 5 + payload.Count;
            b.AddRange(new[] { (byte)(block >> 8), (byte)block, (byte)0x00, (byte)':', (byte)'B', (byte)(payload.Count >> 8), (byte)payload.Count });
            b.AddRange(payload);
            return b.ToArray();
        }
    }

    /// <summary>
    /// Data port: ESC RS a n (008's open) makes the connection's replies status frames (StatusFrames),
    /// ETB (0x17) counts up when print-disable follows it, as 008 sends it after a job (a 0x17 in a
    /// command or in print data is not counted), ESC RS E 0 resets the count, ESC GS ETX 3/4 0 0 enable/disable printing and
    /// ESC * r B ends raster mode (recorded only). Status port: TCP 9101 on the printer's address (run
    /// only while the data port is 9100, the one 008 connects to); whatever a client sends
    /// there is answered by one status frame.
    /// </summary>
    public class VelvoRiaStatusHandler : Handler
    {
        public const int DataPort = 9100;
        public const int StatusPort = 9101;

        private static readonly byte[] JobEnd = { 0x17, 0x1b, 0x1d, 0x03, 0x04, 0x00, 0x00 };
        private static readonly byte[] EtbReset = { 0x1b, 0x1e, 0x45, 0x00 };
        private static readonly byte[] StatusSetting = { 0x1b, 0x1e, 0x61 };
        /// <summary>Per connection (each is served on its own thread): it sent ESC RS a n.</summary>
        [ThreadStatic] public static bool StatusFrames;
        private static readonly byte[][] Recorded = { new byte[] { 0x1b, 0x1d, 0x03, 0x03, 0x00, 0x00 }, new byte[] { 0x1b, 0x1d, 0x03, 0x04, 0x00, 0x00 }, new byte[] { 0x1b, 0x2a, 0x72, 0x42 } };
        private static readonly string[] RecordedNames = { "print-enable", "print-disable", "raster-end" };
        private TcpListener listener;

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            StatusFrames |= Match(buf, offset, count, StatusSetting) == 1;
            int m = Match(buf, offset, count, JobEnd);
            if (m == 1)
            {
                printer.State.EtbCounter = (printer.State.EtbCounter + 1) % 32;
                printer.Log("CMD etb " + printer.State.EtbCounter);
                return 1;
            }
            bool needMore = m == NeedMore;
            m = Match(buf, offset, count, EtbReset);
            if (m == 1)
            {
                printer.State.EtbCounter = 0;
                printer.Log("CMD etb-reset");
                return EtbReset.Length;
            }
            needMore |= m == NeedMore;
            for (int i = 0; i < Recorded.Length; i++)
            {
                m = Match(buf, offset, count, Recorded[i]);
                if (m == 1)
                {
                    printer.Log("CMD " + RecordedNames[i]);
                    return Recorded[i].Length;
                }
                needMore |= m == NeedMore;
            }
            return needMore ? NeedMore : 0;
        }

        public override void Start(Printer printer)
        {
            if (printer.Port != DataPort) { return; }
            var l = new TcpListener(printer.Address, StatusPort);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            listener = l;
            new Thread(() =>
            {
                while (true)
                {
                    Socket s;
                    try { s = l.AcceptSocket(); }
                    catch (Exception) { return; }
                    new Thread(() => Serve(printer, s)) { IsBackground = true, Name = "StandInPrinter status port" }.Start();
                }
            }) { IsBackground = true, Name = "StandInPrinter status accept" }.Start();
        }

        public override void Stop()
        {
            listener?.Stop();
        }

        private static void Serve(Printer printer, Socket s)
        {
            byte[] buf = new byte[1024];
            try
            {
                while (s.Receive(buf) > 0)
                {
                    byte[] frame;
                    lock (printer.Lock) { frame = StatusFrame.Build(printer.State); }
                    s.Send(frame);
                    printer.Log("CMD status-port");
                }
            }
            catch (Exception) { }
            finally { s.Close(); }
        }
    }
}
