/*
 * Discovers classic Bluetooth printers. StopAll in the base class throws when
 * BluetoothDeviceLocator reports no support. Otherwise RunDiscoveryAsync repeats the subclass's
 * DiscoverDevicesAsync pass until it is cancelled. BluetoothClassicDiscovery's pass lists
 * Bluetooth devices from the locator, keeps those whose address starts with a listed prefix, and
 * reports each one through OnPrinterDiscovered.
 */
namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.PrinterSpec;
    using MivaDex.VelvoRia.Internal.SystemManager;
    using MivaDex.VelvoRia.Information;

    internal abstract class BluetoothDiscovery : DeviceDiscoveryManagerBase
    {
        /// <summary>
        /// One pass over the devices, which RunDiscoveryAsync calls repeatedly.
        /// </summary>
        protected abstract Task DiscoverDevicesAsync(CancellationToken cancellationToken);

        public override void StopAll()
        {
            // Logged and thrown with ErrorCode 2000; when support is present the method does
            // nothing.
            if (BluetoothDeviceLocator.IsSupported == false)
            {
                var e = new VelvoRiaIllegalDeviceStateException(
                    ErrorMessages.GetMessage(VelvoRiaErrorMessage.BluetoothUnavailable))
                {
                    ErrorCode = 2000
                };
                LogHelper.Create(typeof(BluetoothDiscovery), 32).Log(() => LogHelper.Error(e));

                throw e;
            }
        }

        protected override async Task RunDiscoveryAsync(CancellationToken cancellationToken)
        {
            // Cancellation is checked only after a pass completes, so at least one full pass
            // always runs, and the same device can be reported again on every later pass.
            while (true)
            {
                await DiscoverDevicesAsync(cancellationToken).ConfigureAwait(false);

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                await Task.Delay(10).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Compared exactly, and so case-sensitively, with the first six characters of a device
        /// address.
        /// </summary>
        protected static readonly string[] supportedMacPrefixes = new string[] { "0012F3", "001162", "00150E", "1CB857", "8CDE52", "3481F4" };
    }

    internal class BluetoothClassicDiscovery : BluetoothDiscovery
    {
        protected override Task DiscoverDevicesAsync(CancellationToken cancellationToken)
        {
            // Moves the blocking device enumeration onto the thread pool so the loop in
            // RunDiscoveryAsync can await it.
            return Task.Run(() => DiscoverBluetoothDeviceProcess(cancellationToken));
        }

        void DiscoverBluetoothDeviceProcess(CancellationToken cancellationToken)
        {
            var devices = BluetoothDeviceLocator.GetDevices(InterfaceType.Bluetooth);
            foreach (var device in devices)
            {
                if (device.Address == null)
                {
                    continue;
                }

                // An address shorter than six characters makes Substring throw
                // ArgumentOutOfRangeException.
                var macMake = device.Address.Substring(0, 6);
                if (!Array.Exists(supportedMacPrefixes, x => x.Equals(macMake)))
                {
                    continue;
                }

                var printerInformation = new StarPrinterInformation()
                {
                    BluetoothDeviceInformation = device
                };
                printerInformation.ConnectionIdentifier.BluetoothAddress = device.Address;
                // A null device name is detected as an empty string instead.
                printerInformation.ModelDetectionInformation = PrinterModelProfile.DetectModelWithBluetoothDeviceName(device.Name ?? "");
                printerInformation.Model = printerInformation.ModelDetectionInformation.Model;
                printerInformation.Emulation = PrinterSpecExtensions.GetEmulation(printerInformation.Model);

                var connectionSettings = new StarConnectionSettings(InterfaceType.Bluetooth, device.Address, true);

                OnPrinterDiscovered(
                    new StarPrinter(printerInformation, connectionSettings),
                    cancellationToken);
            }
        }
    }
}
