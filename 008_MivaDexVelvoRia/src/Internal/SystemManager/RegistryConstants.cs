/*
 * Holds registry key paths and value names as shared static strings, grouped into device values,
 * key paths and property values. The key paths are relative to a hive. The Bluetooth locator
 * combines BluetoothDevicesKey with a device address and reads NameValue under HKEY_LOCAL_MACHINE.
 */
using System;

namespace MivaDex.VelvoRia.Internal.SystemManager
{
    internal class RegistryConstants
    {
        public class DeviceRegistryValues
        {
            /// <summary>
            /// Same text as DevicePropertyKeys.HardwareIdPropertyValue, so either field names the
            /// same registry value.
            /// </summary>
            public static readonly string HardwareIdValue = "HardwareID";
            public static readonly string PnpDataValue = "PnPData";
            public static readonly string DeviceParametersKey = "Device Parameters";
        }

        public class RegistryKeys
        {
            /// <summary>
            /// Parent of one subkey per device; the locator appends the 12-character address cut
            /// from a PnP ID with Path.Combine and reads the Name value there.
            /// </summary>
            public static readonly string BluetoothDevicesKey = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices";
            public static readonly string UsbKey = @"SYSTEM\CurrentControlSet\Enum\USB";
            public static readonly string UsbPrintKey = @"SYSTEM\CurrentControlSet\Enum\USBPRINT";
            public static readonly string HidKey = @"SYSTEM\CurrentControlSet\Enum\HID";
            public static readonly string SerialCommKey = @"HARDWARE\DEVICEMAP\SERIALCOMM";
            public static readonly string PrintersKey = @"SYSTEM\CurrentControlSet\Control\Print\Printers";
            public static readonly string WindowsVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            public static readonly string DotNetFrameworkKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        }

        public class DevicePropertyKeys
        {
            public static readonly string DeviceInstanceIdValue = "DeviceInstanceId";
            public static readonly string ParentIdPrefixValue = "ParentIdPrefix";
            public static readonly string ContainerIdValue = "ContainerID";

            public static readonly string FriendlyNameValue = "FriendlyName";
            public static readonly string DeviceDescValue = "DeviceDesc";
            public static readonly string HardwareIdPropertyValue = "HardwareID";
            public static readonly string PortNumberValue = "Port Number";
            public static readonly string PortNameValue = "PortName";
            public static readonly string ProductNameValue = "ProductName";
            public static readonly string ReleaseIdValue = "ReleaseId";
            public static readonly string CurrentBuildValue = "CurrentBuild";
            public static readonly string ReleaseValue = "Release";
            public static readonly string NameValue = "Name";
        }
    }
}
