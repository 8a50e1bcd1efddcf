/*
 * Finds printers over Bluetooth LE in two ways. During a run, the class hands itself to
 * StarBluetoothManager as the callback target. Each device reported back is turned into a
 * StarPrinter by CreateStarPrinter and is passed to OnPrinterDiscovered only if it has the print
 * service. The static DiscoverAsync looks for a single printer. It first tries the information
 * saved by BluetoothInfoManager, then falls back to a fresh BleDiscovery whose event handlers pick
 * the match. It saves the result so a later lookup for the same address can skip the scan.
 */
namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.StarBleDeviceDiscoveryManager;
    using MivaDex.VelvoRia.Internal.NoEncryption;
    using MivaDex.VelvoRia.Internal.PrinterSpec;
    using MivaDex.VelvoRia.Internal.Util;
    using MivaDex.VelvoRia.Information;

    internal class BleDiscovery : DeviceDiscoveryManagerBase, StarBluetoothManager.IStarBluetoothManagerDelegate
    {
        CancellationToken _cancellationToken;

        readonly StarBluetoothManager _starBluetoothManager = new StarBluetoothManager();

        //Callback for BLE Device detection
        public void OnBleInfoFound(BluetoothLEInformation ri)
        {
            var printer = CreateStarPrinter(ri);
            // Null-propagation folds every missing level into false, so a null printer, missing
            // information or a false CapPrintService all drop the device.
            if (!(printer?.Information?.BluetoothLEInformation?.CapPrintService ?? false))
            {
                return;
            }

            OnPrinterDiscovered(printer, _cancellationToken);
        }

        public override void StopAll()
        {
            _starBluetoothManager.CheckAvailability();
        }

        protected override async Task RunDiscoveryAsync(CancellationToken cancellationToken)
        {
            // Passing this as the delegate is what routes each found device back into
            // OnBleInfoFound.
            await _starBluetoothManager.StartBluetoothDiscovery(this, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null unless the info, its model name and its address are all present. The model
        /// is detected from the peripheral name, and the address serves as both the MAC identifier
        /// and the BluetoothLE connection target.
        /// </summary>
        static StarPrinter CreateStarPrinter(BluetoothLEInformation ri)
        {
            if (ri == null)
            {
                return null;
            }

            if (ri.MmodelName == null)
            {
                return null;
            }

            if (ri.Address == null)
            {
                return null;
            }

            var modelDetectionInformation = PrinterModelProfile.DetectModelWithPeripheralName(ri.MmodelName);
            var printerInformation = new StarPrinterInformation
            {
                ModelDetectionInformation = modelDetectionInformation,
                Model = modelDetectionInformation.Model,
                Emulation = PrinterSpecExtensions.GetEmulation(modelDetectionInformation.Model),
                BluetoothLEInformation = ri
            };

            printerInformation.ConnectionIdentifier.MacAddress = ri.Address;

            var connectionSettings = new StarConnectionSettings(InterfaceType.BluetoothLE, ri.Address, true);

            return new StarPrinter(printerInformation, connectionSettings);
        }

        public static Task<StarPrinter> DiscoverAsync(string identifier, int timeout)
        {
            return Task.Run(() => FindProcess(identifier, timeout));
        }

        static StarPrinter FindProcess(string identifier, int timeout)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            StarPrinter retval = null;
            bool flag = false;

            // Normalizing first keeps the cache lookup and the address comparison below on the
            // same form.
            var id = StringHelpers.NormalizeAddress(identifier);

            // A saved entry that yields a printer returns at once without scanning; one missing
            // its name or address falls through to discovery.
            var loadedBluetoothInfo = BluetoothInfoManager.Load(id);
            if (loadedBluetoothInfo != null)
            {
                var p = CreateStarPrinter(loadedBluetoothInfo);
                if (p != null)
                {
                    return p;
                }
            }

            // A fresh instance per call keeps the handlers and the captured retval and flag local
            // to this lookup.
            var sbm = new BleDiscovery();

            void finishDetectPrinter(object sender, PrinterFoundEventArgs e)
            {
                // The sentinel identifier accepts the first printer reported; otherwise the LE
                // address must equal the normalized identifier.
                if ((id.Equals("FirstFoundDevice__DefinedByStar"))
                    | e.Printer.Information.BluetoothLEInformation.Address.Equals(id))
                {
                    retval = e.Printer;
                    sbm.StopDiscovery();
                }
            }
            void finishDetect(object sender, EventArgs e)
            {
                flag = true;
            }

            sbm.PrinterFound2 += finishDetectPrinter;
            sbm.Started += finishDetect;

            // Time spent on the cache lookup comes off the budget, clamped at zero: a timeout of
            // 3000 with 120 ms elapsed gives 2880, and 3500 ms elapsed gives 0.
            int timeoutDiscovery = timeout - (int)stopwatch.ElapsedMilliseconds;
            sbm.DiscoveryTime = timeoutDiscovery < 0 ? 0 : timeoutDiscovery;

            sbm.StartDiscovery();

            // Blocks this pool thread, polling every 10 ms until the Started handler has set flag.
            while (flag == false)
            {
                Extensions.TaskExtensions.WaitSync(Task.Delay(10));
            }

            if (retval == null)
            {
                var e = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                LogHelper.Create(typeof(NetworkDiscovery), 135).Log(() => LogHelper.Error(e));
                throw e;
            }

            // Saving the match lets the next call for the same address return from the cache step.
            BluetoothInfoManager.Save(retval.Information.BluetoothLEInformation);

            return retval;
        }
    }
}
