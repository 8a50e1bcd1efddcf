// Stand-in for BluetoothSettings of the maker's MivaDex.StarIO.StarBluetoothManager library (not in the tree).
namespace MivaDex.StarIO.StarBluetoothManager
{
    /// <summary>A device's Bluetooth settings, each with whether the device has it.</summary>
    public class BluetoothSettings
    {
        public string BluetoothDeviceName { get; set; }
        public string iOSPortName { get; set; }
        public StarBluetoothSecurity SecurityType { get; set; }
        public string PinCode { get; set; }
        public bool IsAutoConnectionPermission { get; set; }
        public bool IsPairingPermission { get; set; }
        public bool IsDiscoveryPermission { get; set; }
        public bool IsBleControl { get; set; }
        public string BlePassKey { get; set; }

        public StarBluetoothSettingCapability BluetoothDeviceNameCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability iOSPortNameCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability SecurityTypeCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability PinCodeCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability AutoConnectCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability PairingPermissionCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability DiscoveryPermissionCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability BleControlPermissionCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;
        public StarBluetoothSettingCapability BlePassKeyCapability { get; set; } = StarBluetoothSettingCapability.Unsupport;

        /// <summary>A copy, so that settings can be restored after a failed write.</summary>
        public BluetoothSettings Clone()
        {
            return (BluetoothSettings)MemberwiseClone();
        }
    }
}
