using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.SystemManager;

namespace MivaDex.VelvoRia.Internal.StarBleDeviceDiscoveryManager
{
    /// <summary>
    /// Looks for Bluetooth LE devices (BluetoothDeviceLocator's WinRT enumeration) and reports each one to its
    /// delegate (BleDiscovery) until the discovery is cancelled.
    /// </summary>
    internal class StarBluetoothManager
    {
        internal interface IStarBluetoothManagerDelegate
        {
            void OnBleInfoFound(BluetoothLEInformation information);
        }

        /// <summary>Throws when Bluetooth can't be used on this system.</summary>
        public void CheckAvailability()
        {
            if (!BluetoothDeviceLocator.IsSupported)
            {
                var error = new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BluetoothUnavailable)) { ErrorCode = 2000 };
                LogHelper.Create(this, 30).Log(() => LogHelper.Error(error));
                throw error;
            }
        }

        public async Task StartBluetoothDiscovery(IStarBluetoothManagerDelegate receiver, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                foreach (var device in BluetoothDeviceLocator.GetDevices(InterfaceType.BluetoothLE))
                {
                    receiver.OnBleInfoFound(new BluetoothLEInformation { Address = device.Address, MmodelName = device.Name });
                }

                await Task.Delay(500).ConfigureAwait(false);
            }
        }
    }
}
