using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MivaDex.StarIO;
using USBSerialNumberSettingUtility.Properties;

namespace USBSerialNumberSettingUtility
{
    /// <summary>
    /// Reads and writes the USB serial number setting with setting commands on the StarIO port of
    /// the queue ("usbprn:&lt;queue&gt;"). Frames: ESC GS ) C nL nH fn data (n = 1 + data length);
    /// fn 0x50 query (the reply frame's data: enabled 0/1, then the number in ASCII), fn 0x51 set
    /// (same data). Each call opens the port and releases it again.
    /// </summary>
    public class USBSerialNumberByLegacy : IUSBSerialNumber
    {
        private static readonly byte[] FrameHeader = { 0x1b, 0x1d, 0x29, 0x43 };
        private const byte QuerySerialNumber = 0x50;
        private const byte SetSerialNumber = 0x51;
        private const int timeoutMs = 10000;
        /// <summary>
        /// The last query reply (enabled, then the number). Only the serial number read refreshes
        /// it; the enabled check reuses it when it is there.
        /// </summary>
        private byte[] setting;

        public bool CheckPrinterConnection(string printerQueueName, string portName)
        {
            IPort port = null;
            try
            {
                port = Factory.I.GetPort(PortName(printerQueueName), "", timeoutMs);
                if (port.GetParsedStatus().Offline)
                {
                    MessageBox.Show(Resources.String_Printer_Offline, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;
            }
            catch
            {
                MessageBox.Show(Resources.String_Communication_Error, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                Factory.I.ReleasePort(port);
            }
        }

        public string GetSerialNumberData(string printerQueueName, string portName)
        {
            setting = Send(printerQueueName, Frame(QuerySerialNumber), true);
            return Encoding.ASCII.GetString(setting, 1, setting.Length - 1);
        }

        public bool IsSerialNumberEnabled(string printerQueueName, string portName)
        {
            if (setting == null)
            {
                setting = Send(printerQueueName, Frame(QuerySerialNumber), true);
            }
            return setting[0] != 0;
        }

        public void WriteSerialNumberSettings(string printerQueueName, string portName, string usbSerialNumberData, bool isUsbSerialNumberEnabled, bool isSnReadablePrinter, string printerDriverName)
        {
            bool result = false;
            try
            {
                byte[] data = new[] { (byte)(isUsbSerialNumberEnabled ? 1 : 0) }.Concat(Encoding.ASCII.GetBytes(usbSerialNumberData)).ToArray();
                Send(printerQueueName, Frame(SetSerialNumber, data), false);
                result = true;
            }
            catch
            {
            }

            if (result)
            {
                MessageBox.Show(Resources.String_Success_Description_New, Resources.String_Success, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(Resources.String_Communication_Error, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static string PortName(string printerQueueName)
        {
            return "usbprn:" + printerQueueName;
        }

        private static byte[] Frame(byte function, params byte[] data)
        {
            int n = data.Length + 1;
            return FrameHeader.Concat(new[] { (byte)(n & 0xff), (byte)(n >> 8), function }).Concat(data).ToArray();
        }

        /// <summary>
        /// Sends the command to an online printer; with waitReply, returns the data of the reply
        /// frame. Throws when the printer is offline, takes less than the whole command or does
        /// not answer in time.
        /// </summary>
        private static byte[] Send(string printerQueueName, byte[] command, bool waitReply)
        {
            IPort port = Factory.I.GetPort(PortName(printerQueueName), "", timeoutMs);
            try
            {
                if (port.GetParsedStatus().Offline) { throw new PortException("The printer is offline."); }
                if (port.WritePort(command, 0, (uint)command.Length) != command.Length) { throw new PortException("The command was not sent."); }
                if (!waitReply) { return null; }

                var reply = new List<byte>();
                byte[] buffer = new byte[256];
                var watch = Stopwatch.StartNew();
                while (reply.Count < 7 || reply.Count < 6 + (reply[4] | (reply[5] << 8)))
                {
                    if (watch.ElapsedMilliseconds > timeoutMs) { throw new PortException("The printer did not answer."); }
                    uint read = port.ReadPort(ref buffer, 0, (uint)buffer.Length);
                    reply.AddRange(buffer.Take((int)read));
                }
                if (!reply.Take(4).SequenceEqual(FrameHeader) || reply[6] != command[6]) { throw new PortException("Unexpected reply."); }
                return reply.Skip(7).Take((reply[4] | (reply[5] << 8)) - 1).ToArray();
            }
            finally
            {
                Factory.I.ReleasePort(port);
            }
        }
    }
}
