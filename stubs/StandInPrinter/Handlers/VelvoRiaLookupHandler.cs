// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's LAN look-up (UDP 22222),
// which 008 (MivaDex.VelvoRia) sends to find a LAN printer, before every open and in its discovery.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandInPrinter
{
    public partial class PrinterState
    {
        /// <summary>The printer's MAC address, sent in the LAN look-up reply.</summary>
        public string MacAddress = "00:11:62:00:00:01";
    }

    /// <summary>
    /// Answers the look-up on the printer's address, UDP port 22222 (run only while the data port is
    /// 9100, the one 008 connects to). Request: "STR_BCAST" in 16 bytes, "RQ&lt;version&gt;" in 8, 4 more.
    /// Reply, from the state: the same name, "RS&lt;version&gt;", at 24 the total length and at 26..33 the
    /// offsets of the NIC, configuration, device and extension blocks (16-bit big endian), then the
    /// blocks, each led by its own length. The device model is the one 008 matches for the model name
    /// ("mC-Label3" → "MCL31 (STR-001)", other names → "&lt;name&gt; (STR-001)"). Setting: mac.
    /// </summary>
    public class VelvoRiaLookupHandler : Handler
    {
        private const int LookupPort = 22222;
        private UdpClient udp;

        public override void Configure(Options options, PrinterState state)
        {
            state.MacAddress = options.Get("mac", state.MacAddress);
        }

        public override void Start(Printer printer)
        {
            if (printer.Port != VelvoRiaStatusHandler.DataPort) { return; }
            udp = new UdpClient(new IPEndPoint(printer.Address, LookupPort));
            new Thread(() => Serve(printer, udp)) { IsBackground = true, Name = "StandInPrinter look-up" }.Start();
        }

        public override void Stop()
        {
            udp?.Close();
        }

        private static void Serve(Printer printer, UdpClient u)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] request;
                try { request = u.Receive(ref from); }
                catch (Exception) { return; }
                string text = Encoding.ASCII.GetString(request);
                if (request.Length < 24 || !text.StartsWith("STR_BCAST") || text.Substring(16, 2) != "RQ") { continue; }
                string version = text.Substring(18, 6).TrimEnd('\0');
                byte[] reply;
                lock (printer.Lock) { reply = Reply(printer, version); }
                printer.Log("CMD lan-lookup RQ" + version);
                try { u.Send(reply, reply.Length, from); }
                catch (Exception) { return; }
            }
        }

        private static string DeviceModel(string modelName)
        {
            Match m = Regex.Match(modelName, @"^mC-([A-Za-z])[a-z]*([0-9])$");
            return (m.Success ? "MC" + m.Groups[1].Value.ToUpperInvariant() + m.Groups[2].Value + "1" : modelName) + " (STR-001)";
        }

        private static byte[] Reply(Printer printer, string version)
        {
            PrinterState s = printer.State;
            byte[] ip = printer.Address.GetAddressBytes();
            byte[] mask = { 255, 0, 0, 0 };
            byte[] gateway = new byte[4];
            var mac = new List<byte>();
            foreach (string part in s.MacAddress.Split(':', '-')) { mac.Add(Convert.ToByte(part, 16)); }
            mac.AddRange(new byte[4]);

            byte[] nic = Block(Text("StandIn LAN", 16), Text(s.FirmwareVersion, 8), Text("1.0", 8), Text("", 8), Text("4", 2),
                mac.ToArray(), ip, Text("DHCP", 16), mask, gateway);
            byte[] config = Block(Text("1", 2), ip, mask, gateway, Text("0", 2), Text("1", 2), Text("0", 2));
            byte[] device = Block(Text("StandIn", 32), Text("", 32), Text(DeviceModel(s.ModelName), 64), Text("PRINTER", 32));
            byte[] extension = Block(Text("standin", 64), new byte[] { VelvoRiaStatusHandler.DataPort >> 8, VelvoRiaStatusHandler.DataPort & 0xff },
                ip, new byte[32], Text(s.ModelName, 64), Text(s.SerialNumber, 32), Text("", 64));

            var reply = new List<byte>(Text("STR_BCAST", 16));
            reply.AddRange(Text("RS" + version, 8));
            int offset = 34;
            int total = offset + nic.Length + config.Length + device.Length + extension.Length;
            reply.AddRange(BigEndian(total));
            foreach (byte[] b in new[] { nic, config, device })
            {
                reply.AddRange(BigEndian(offset));
                offset += b.Length;
            }
            reply.AddRange(BigEndian(offset));
            reply.AddRange(nic);
            reply.AddRange(config);
            reply.AddRange(device);
            reply.AddRange(extension);
            return reply.ToArray();
        }

        private static byte[] Block(params byte[][] fields)
        {
            var b = new List<byte>();
            foreach (byte[] f in fields) { b.AddRange(f); }
            b.InsertRange(0, BigEndian(b.Count + 2));
            return b.ToArray();
        }

        private static byte[] Text(string value, int width)
        {
            byte[] b = new byte[width];
            byte[] t = Encoding.ASCII.GetBytes(value ?? "");
            Array.Copy(t, b, Math.Min(t.Length, width));
            return b;
        }

        private static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }
    }
}
