// Part of the MivaDex.StarIO.StarBluetoothManager stand-in: one connection to the device through
// the MivaDex.StarIO stand-in's port. It carries the stand-in printer's Bluetooth setting frames
// (ESC GS ) C nL nH fn data..., n = 1 + data length; see stubs/StandInPrinter/HANDLERS.md) and the
// login commands and queries of the MivaDex.StarCommandManager stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MivaDex.StarCommandManager.CommandParser;

namespace MivaDex.StarIO.StarBluetoothManager
{
    internal sealed class DeviceLink : IDisposable
    {
        internal const byte SettingsQuery = 0x40, SettingsWrite = 0x41, BlePassKeyCheck = 0x42;
        private static readonly byte[] Header = { 0x1b, 0x1d, 0x29, 0x43 };

        private readonly int timeoutMs;

        /// <summary>Opens the device's port; a BLE host must then give the pass key (BlePassKeyCheck).</summary>
        internal DeviceLink(BluetoothDeviceInformation device, int timeoutMs)
        {
            this.timeoutMs = timeoutMs;
            Port = Factory.I.GetPort("BT:" + (device.MacAddress ?? device.DeviceName), "", timeoutMs);
        }

        internal IPort Port { get; }

        /// <summary>Writes a whole command, e.g. one of CloudPrntCommand's.</summary>
        internal void Send(byte[] command)
        {
            for (uint sent = 0; sent < command.Length;) { sent += Port.WritePort(command, sent, (uint)command.Length - sent); }
        }

        /// <summary>Sends a Bluetooth setting frame and returns the data of the device's answer with the same function.</summary>
        internal byte[] Query(byte fn, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            int n = data.Length + 1;
            Send(Header.Concat(new[] { (byte)(n & 0xff), (byte)(n >> 8), fn }).Concat(data).ToArray());
            var reply = new List<byte>();
            byte[] buffer = new byte[512];
            var watch = Stopwatch.StartNew();
            while (reply.Count < 7 || reply.Count < 6 + (reply[4] | (reply[5] << 8)))
            {
                if (watch.ElapsedMilliseconds > timeoutMs) { throw new PortException("No answer from the device."); }
                uint read = Port.ReadPort(ref buffer, 0, (uint)buffer.Length);
                reply.AddRange(buffer.Take((int)read));
            }
            if (!reply.Take(4).SequenceEqual(Header) || reply[6] != fn) { throw new PortException("Unexpected answer from the device."); }
            return reply.Skip(7).ToArray();
        }

        /// <summary>Runs a StarCommandManager query on the port; no answer or a wrong one throws PortException.</summary>
        internal void Query(CommandParser parser)
        {
            try
            {
                // Task.Run: the parser's awaits must not need the caller's (UI) thread while it waits here.
                Task.Run(() => parser.RetrieveInformationAsync(
                    (command, writeTimeoutMs) => { Send(command.ToArray()); return Task.FromResult(0); },
                    size => { byte[] buffer = new byte[size]; uint read = Port.ReadPort(ref buffer, 0, (uint)size); return Task.FromResult(buffer.Take((int)read).ToArray()); },
                    timeoutMs)).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is TimeoutException || e is InvalidDataException)
            {
                throw new PortException(e.Message, e);
            }
        }

        public void Dispose()
        {
            Factory.I.ReleasePort(Port);
        }
    }
}
