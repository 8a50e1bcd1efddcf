/*
 * Opens a COM port whose name is PortNamePrefix followed by the number QueryBaudRate gives for the
 * identifier, then reads and writes it on thread-pool tasks for RawPortBase. ConfirmOpenAsync must
 * succeed before any read or write, because those use the port it stores; CloseTransport drops
 * that port again. Reads ask only for the bytes the driver already reports in BytesToRead. A
 * failure to open or write is logged and rethrown as VelvoRiaCommunicationException, with the
 * cause inside.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>
    /// Raw port over a COM port (USB virtual COM, Bluetooth SPP). Subclasses name the COM port
    /// number through QueryBaudRate.
    /// </summary>
    internal abstract class SerialRawPort : RawPortBase
    {
        public const string PortNamePrefix = "COM";

        private SerialPort serialPort;

        protected SerialRawPort(string identifier)
            : base(identifier)
        {
        }

        public override bool IsOpen => serialPort != null && serialPort.IsOpen;

        /// <summary>Number of the COM port to open for the device.</summary>
        protected abstract int QueryBaudRate(string deviceName);

        protected override Task ConfirmOpenAsync(int timeout)
        {
            return Task.Run(() =>
            {
                // The name is the prefix plus the number, so a result of 5 gives "COM5". A
                // ReadTimeout of 10 ms keeps reads short. WriteTimeout is kept at 1 or more,
                // because SerialPort rejects zero and negative values other than its infinite
                // setting.
                var port = new SerialPort(PortNamePrefix + QueryBaudRate(Identifier))
                {
                    ReadTimeout = 10,
                    WriteTimeout = Math.Max(timeout, 1),
                };
                try
                {
                    port.Open();
                }
                catch (Exception e)
                {
                    port.Dispose();
                    var error = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed), e);
                    LogHelper.Create(this, 40).Log(() => LogHelper.Error(error));
                    throw error;
                }

                // The field is set only after Open succeeds, so IsOpen never reports a port that
                // failed to open.
                serialPort = port;
            });
        }

        protected override void CloseTransport()
        {
            // With the null-conditional call, closing a port that was never opened does nothing;
            // clearing the field then makes IsOpen false.
            serialPort?.Close();
            serialPort = null;
        }

        protected override Task<byte[]> ReadBytes(int count)
        {
            return Task.Run(() => ReadCore(count));
        }

        protected override Task<byte[]> ReadBytes(int offset, int length)
        {
            // Reads offset + length bytes and drops the first offset of them, so the skipped bytes
            // are consumed as well. With offset 2, length 3 and 10 bytes buffered, it reads 5 and
            // returns the bytes at positions 2 to 4; with only 4 bytes buffered, it returns 2.
            return Task.Run(() => ReadCore(offset + length).Skip(offset).ToArray());
        }

        protected override Task<byte[]> ReadFrameAsync(int length)
        {
            return Task.Run(() => ReadCore(length));
        }

        protected override Task WriteBytes(IEnumerable<byte> data, int timeout)
        {
            return Task.Run(() =>
            {
                var bytes = data.ToArray();
                try
                {
                    // The write timeout is set again on each call from the caller's value, with a
                    // floor of 1 ms.
                    serialPort.WriteTimeout = Math.Max(timeout, 1);
                    serialPort.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    var error = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed), e);
                    LogHelper.Create(this, 85).Log(() => LogHelper.Error(error));
                    throw error;
                }

                // Logged only after the whole buffer has been written; a failed write logs the
                // error instead.
                LogHelper.Create(this, 89).Log(() => LogHelper.WriteData(bytes));
            });
        }

        private byte[] ReadCore(int count)
        {
            // The count is clamped to the range 0 to BytesToRead. A negative count or an empty
            // driver buffer gives an empty array without calling Read; a count of 8 with 3 bytes
            // waiting asks for 3.
            var available = Math.Min(Math.Max(count, 0), serialPort.BytesToRead);
            var buffer = new byte[available];
            var read = available == 0 ? 0 : serialPort.Read(buffer, 0, available);
            // Read may return fewer bytes than were asked for, so the result is trimmed to what
            // was actually read.
            var result = buffer.Take(read).ToArray();
            if (0 < read)
            {
                LogHelper.Create(this, 100).Log(() => LogHelper.Received(result));
            }

            return result;
        }
    }
}
