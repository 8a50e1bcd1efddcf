// Stand-in for the enums, constants and device information of the maker's
// MivaDex.StarIO.StarBluetoothManager library (not in the tree).
namespace MivaDex.StarIO.StarBluetoothManager
{
    public enum StarBluetoothSettingCapability { Support, Unsupport }

    public enum StarBluetoothSecurity { Disable, PINCode, SSP }

    public enum CheckFirmwareInformationResult { Unknown, Support, NotSupport, CommunicationError, NeedBlePassKeyError }

    public enum LoginState { Unknown, Success, WrongPassword, NeedNewPassword }

    public enum StarDeviceType { Printer, BluetoothAccessory }

    public static class Constants
    {
        /// <summary>Keys of the firmware information (those of MivaDex.StarIO's GetFirmwareInformation).</summary>
        public const string FIRMWARE_INFORMATION_MODEL_NAME_KEY = "ModelName";
        public const string FIRMWARE_INFORMATION_FIRMWARE_VERSION_KEY = "FirmwareVersion";

        public const string MODEL_NAME_PREFIX_POP10 = "POP10";
        public const string MODEL_NAME_PREFIX_POP10CBI = "POP10CBI";
        public const string MODEL_NAME_PREFIX_MCPRINT = "mC-Print";
        public const string MODEL_NAME_PREFIX_MCLABEL = "mC-Label";
        public const string MODEL_NAME_PREFIX_TSP100IV = "TSP100IV";
        public const string MODEL_NAME_PREFIX_TSP100IVSK = "TSP100IVSK";
        public const string MODEL_NAME_PREFIX_MCCONNECT = "mC-Connect";
        public const string MODEL_NAME_PREFIX_SML = "SM-L";
    }

    /// <summary>The paired device a host picked: its name and MAC address, and the BLE pass key to connect with.</summary>
    public class BluetoothDeviceInformation
    {
        public string DeviceName { get; set; }
        public string MacAddress { get; set; }
        public string BlePassKey { get; set; }
    }
}
