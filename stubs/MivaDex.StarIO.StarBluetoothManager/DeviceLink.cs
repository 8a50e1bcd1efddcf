// Part of the MivaDex.StarIO.StarBluetoothManager stand-in: one connection to the device through
// the MivaDex.StarIO stand-in's port, carrying the setting frames of the stand-in printer
// (ESC GS ) C nL nH fn data..., n = 1 + data length; see stubs/StandInPrinter/HANDLERS.md).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace MivaDex.StarIO.StarBluetoothManager
{
    internal sealed class DeviceLink : IDisposable
    {
        internal const byte Login = 0x01, SetPassword = 0x02, Save = 0x03, LoginStateQuery = 0x10, PasswordChangedQuery = 0x11;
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

        internal void Send(byte fn, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            int n = data.Length + 1;
            byte[] frame = Header.Concat(new[] { (byte)(n & 0xff), (byte)(n >> 8), fn }).Concat(data).ToArray();
            for (uint sent = 0; sent < frame.Length;) { sent += Port.WritePort(frame, sent, (uint)frame.Length - sent); }
        }

        /// <summary>Sends a frame and returns the data of the device's answer with the same function.</summary>
        internal byte[] Query(byte fn, string text)
        {
            Send(fn, text);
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

        public void Dispose()
        {
            Factory.I.ReleasePort(Port);
        }
    }
}
