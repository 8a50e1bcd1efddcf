// Stand-in for Communication of the maker's MivaDex.StarIO.StarBluetoothManager library (not in the tree).
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaDex.StarIO.StarBluetoothManager
{
    public static class Communication
    {
        /// <summary>Models whose Bluetooth settings this library handles.</summary>
        private static readonly string[] SupportedModels =
        {
            Constants.MODEL_NAME_PREFIX_POP10, Constants.MODEL_NAME_PREFIX_MCPRINT, Constants.MODEL_NAME_PREFIX_MCLABEL,
            Constants.MODEL_NAME_PREFIX_TSP100IV, Constants.MODEL_NAME_PREFIX_MCCONNECT, Constants.MODEL_NAME_PREFIX_SML,
        };

        /// <summary>Models that also talk Bluetooth Low Energy.</summary>
        private static readonly string[] BleModels =
        {
            Constants.MODEL_NAME_PREFIX_POP10CBI, Constants.MODEL_NAME_PREFIX_MCPRINT, Constants.MODEL_NAME_PREFIX_MCLABEL,
            Constants.MODEL_NAME_PREFIX_TSP100IV, Constants.MODEL_NAME_PREFIX_MCCONNECT,
        };

        /// <summary>
        /// Connects with the device's BLE pass key, reads its model and firmware version into
        /// firmwareInformation, and tells whether its Bluetooth settings can be handled.
        /// </summary>
        public static CheckFirmwareInformationResult CheckFirmwareInformation(BluetoothDeviceInformation device, int timeoutMs, ref Dictionary<string, string> firmwareInformation)
        {
            try
            {
                using (var link = new DeviceLink(device, timeoutMs))
                {
                    if (link.Query(DeviceLink.BlePassKeyCheck, device.BlePassKey)[0] == 0)
                    {
                        return CheckFirmwareInformationResult.NeedBlePassKeyError;
                    }
                    firmwareInformation = link.Port.GetFirmwareInformation();
                }
            }
            catch (PortException)
            {
                return CheckFirmwareInformationResult.CommunicationError;
            }
            string model = firmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY];
            return SupportedModels.Any(p => model.StartsWith(p, StringComparison.Ordinal))
                ? CheckFirmwareInformationResult.Support
                : CheckFirmwareInformationResult.NotSupport;
        }

        public static bool IsSupportedBleCommunication(Dictionary<string, string> firmwareInformation)
        {
            string model = firmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY];
            return BleModels.Any(p => model.StartsWith(p, StringComparison.Ordinal));
        }
    }
}
