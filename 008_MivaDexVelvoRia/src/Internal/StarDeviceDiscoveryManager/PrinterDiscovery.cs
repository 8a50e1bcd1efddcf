/*
 * Polls for USB printers until its token is cancelled. Each pass enumerates attached printers on a
 * pool thread and keeps those whose vendor ID matches the configured one. For each kept printer it
 * detects the model, builds connection settings from the device class and raises
 * OnPrinterDiscovered. Passes repeat with a 10 ms pause, and cancellation is checked only after a
 * whole pass has finished.
 */
using MivaDex.VelvoRia.Information;
using MivaDex.VelvoRia.Internal.Const;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.SystemManager;
using System.Threading;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    internal class PrinterDiscovery : DeviceDiscoveryManagerBase
    {
        /// <summary>
        /// StopAll does nothing; the loop below ends only when its token is cancelled.
        /// </summary>
        public override void StopAll() { }

        /// <summary>
        /// 探索を開始する処理
        /// </summary>
        /// <param name="token">
        /// キャンセルするタスク
        /// </param>
        /// <returns>
        /// タスク
        /// </returns>
        protected override async Task RunDiscoveryAsync(CancellationToken token)
        {
            // No record is kept of earlier finds, so the same printer is reported again on every
            // pass.
            while (true)
            {
                await EnumerateAsync(token).ConfigureAwait(false);

                // Because the check comes after the pass, at least one enumeration runs even if
                // the token is already cancelled.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                await Task.Delay(10).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// USBプリンタを探索する処理
        /// </summary>
        /// <param name="token">
        /// キャンセルするタスク
        /// </param>
        /// <returns>
        /// タスク
        /// </returns>
        private Task EnumerateAsync(CancellationToken token)
        {
            // Task.Run gets no token here, so the enumeration starts even after cancellation has
            // been requested.
            return Task.Run(() => EnumeratePrinters(token));
        }

        /// <summary>
        /// 探索処理
        /// </summary>
        /// <param name="token">
        /// キャンセルするタスク
        /// </param>
        private void EnumeratePrinters(CancellationToken token)
        {
            foreach (var usbPrinterInformation in PrinterEnumerator.GetPrinters())
            {
                // Printers from other vendors are skipped before model detection runs.
                if (usbPrinterInformation.VendorId != ConnectionConstants.VendorId)
                {
                    continue;
                }

                var modelDetectionInformation = PrinterModelProfile.DetectModel(usbPrinterInformation);

                var starPrinterInformation = new StarPrinterInformation()
                {
                    ModelDetectionInformation = modelDetectionInformation,
                    Model = modelDetectionInformation.Model,
                    Emulation = PrinterSpecExtensions.GetEmulation(modelDetectionInformation.Model),
                    UsbPrinterInformation = usbPrinterInformation,
                };

                // The serial number is set on the existing ConnectionIdentifier object after the
                // initializer has run.
                starPrinterInformation.ConnectionIdentifier.UsbSerialNumber = usbPrinterInformation.UsbSerialNumber;

                StarConnectionSettings starConnectionSettings;

                // The connection identifier depends on device class. Osx uses the printer name,
                // Win7 a COM prefix plus the port number, and Win a USB prefix plus the port
                // number padded to three digits, so port 5 gives "005". Any other class, or an Osx
                // printer with no name, is skipped. These are the same classes that RawPortFactory
                // uses to pick a USB port type.
                if (usbPrinterInformation.DeviceClass == PrinterConnectionType.Osx)
                {
                    if (usbPrinterInformation.Name == null)
                    {
                        continue;
                    }
                    starConnectionSettings = new StarConnectionSettings(InterfaceType.Usb, usbPrinterInformation.Name, true);
                }
                else if (usbPrinterInformation.DeviceClass == PrinterConnectionType.Win7)
                {
                    starConnectionSettings = new StarConnectionSettings(InterfaceType.Usb, ConnectionConstants.ComInterface + usbPrinterInformation.PortNumber.ToString(), true);
                }
                else if (usbPrinterInformation.DeviceClass == PrinterConnectionType.Win)
                {
                    starConnectionSettings = new StarConnectionSettings(InterfaceType.Usb, ConnectionConstants.UsbInterface + usbPrinterInformation.PortNumber.ToString("000"), true);
                }
                else
                {
                    continue;
                }

                // The token is passed on with each printer that is reported.
                OnPrinterDiscovered(new StarPrinter(starPrinterInformation, starConnectionSettings), token);
            }
        }
    }
}
