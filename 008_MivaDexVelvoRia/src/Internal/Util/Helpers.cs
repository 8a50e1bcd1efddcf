using System;
using System.Management;
using Microsoft.Win32;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;

namespace MivaDex.VelvoRia.Internal.Util
{
    internal static class ByteArrayExtensions
    {
        /// <summary>The first four bytes as a little-endian int (see ObjectFormatter.BytesToInt).</summary>
        public static int ToInt(this byte[] bytes) => ObjectFormatter.BytesToInt(bytes);
    }

    /// <summary>The eight bits of a raster byte, from the rightmost pixel to the leftmost.</summary>
    internal enum BitPositions : byte
    {
        Bit0 = 0x01,
        Bit1 = 0x02,
        Bit2 = 0x04,
        Bit3 = 0x08,
        Bit4 = 0x10,
        Bit5 = 0x20,
        Bit6 = 0x40,
        Bit7 = 0x80,
    }

    /// <summary>First lines of a log file: library, runtime and system.</summary>
    internal class CreateLogHeader
    {
        public string PerformMakeLogHeader()
        {
            return $"VelvoRia {typeof(CreateLogHeader).Assembly.GetName().Version}, CLR {Environment.Version}, {Environment.OSVersion}, {(Environment.Is64BitProcess ? "64" : "32")}-bit, {DateTime.Now:yyyy-MM-dd HH:mm:ss}";
        }
    }
}

namespace MivaDex.VelvoRia.Internal.Extensions
{
    /// <summary>Registry reads that give null or nothing for a missing key.</summary>
    internal static class RegistryExtensions
    {
        public static string[] GetSubKeyNames(RegistryKey root, string path)
        {
            using (var key = root.OpenSubKey(path))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        public static object GetValue(RegistryKey root, string path, string name)
        {
            using (var key = root.OpenSubKey(path))
            {
                return key?.GetValue(name);
            }
        }

        public static object ReadValue(RegistryKey root, string path, string name)
        {
            return GetValue(root, path, name);
        }
    }
}

namespace MivaDex.VelvoRia.Internal.SystemManager
{
    /// <summary>Properties of a WMI Win32_PnPEntity.</summary>
    internal static class ManagementExtensions
    {
        public static string GetDeviceId(ManagementObject managementObject)
        {
            return managementObject["DeviceID"] as string;
        }

        /// <summary>The device's name, which holds its COM port, e.g. "... (COM5)".</summary>
        public static string GetRegistryDeviceId(this ManagementObject managementObject)
        {
            return managementObject["Name"] as string;
        }

        public static string GetRegistryPnpDeviceId(this ManagementObject managementObject)
        {
            return managementObject["PNPDeviceID"] as string;
        }
    }
}

namespace MivaDex.VelvoRia.Internal.Setting.Firmware.FirmwareUpdater
{
    /// <summary>
    /// Picks the firmware updater: printers whose control reads the StarConfiguration get the
    /// file-transfer updater, the others the raw-image updater.
    /// </summary>
    internal static class UpdaterFactory
    {
        public static IFirmwareUpdater Create(PrinterPortConnection port, StarPrinterModel model, PrinterControlChannel control)
        {
            if (control is PrinterSession)
            {
                return new ModernFirmwareUpdater(port, control);
            }

            return new LegacyFirmwareUpdater(port, control);
        }
    }
}
