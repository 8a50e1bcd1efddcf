/*
 * Streams a firmware image over the port in fixed-size chunks, choosing the chunk size and
 * per-write timeout by interface, and fails if the whole transfer runs past an overall time limit.
 * On Bluetooth LE it also switches the raw port to write-with-response before sending.
 */
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace MivaDex.VelvoRia.Internal.Setting.Firmware.FirmwareUpdater
{
    internal class LegacyFirmwareUpdater : PortUpdater
    {
        public LegacyFirmwareUpdater(PrinterPortConnection port, PrinterControlChannel control) : base(port, control)
        {
        }

        /// <summary>
        ///     arguments : data -> image data
        /// </summary>
        public override async Task SendAsync(IEnumerable<byte> data)
        {
            int chunkSize;
            int num;
            bool isBluetoothLE = Port.RawPort.Interface == InterfaceType.BluetoothLE;
            // Bluetooth LE gets 512-byte chunks and 3000 ms per write; every other interface gets
            // 131072-byte chunks and 15000 ms per write.
            if (isBluetoothLE)
            {
                chunkSize = 512;
                num = 3000;
                ((BleRawPort) Port.RawPort).WriteOption = GattWriteOption.WriteWithResponse;
            }
            else
            {
                chunkSize = 131072;
                num = 15000;
            }
            IEnumerable<byte[]> chunks = ObjectFormatter.ChunkBytes(data, chunkSize);
            // On Bluetooth LE the overall limit scales with the chunk count, so 20 chunks give 20
            // × 3000 = 60000 ms; other interfaces use a fixed 300000 ms.
            int totalTimeout = isBluetoothLE ? num * chunks.Count() : 300000;
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                foreach (byte[] ac in chunks)
                {
                    await Port.WriteAsync(ac, num).ConfigureAwait(false);
                    // The limit is checked only after a write finishes, so the chunk that crosses
                    // it has already been sent when this throws.
                    if (totalTimeout <= stopwatch.ElapsedMilliseconds)
                    {
                        VelvoRiaCommunicationException writeException = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.WriteFailed));
                        LogHelper.Create(this, 70).Log(() => LogHelper.Error(writeException));
                        throw writeException;
                    }
                }
            }
            catch (Exception exception)
            {
                LogHelper.Create(this, 77).Log(() => LogHelper.Error(exception));
                throw;
            }
            // Blocks the calling thread for 10 seconds after the last chunk, before the task
            // completes.
            Thread.Sleep(10000);
        }
    }
}
