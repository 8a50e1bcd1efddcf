namespace MivaDex.VelvoRia.Internal.Enum
{
    /// <summary>
    /// Firmware model ids (see PrinterModelMap, ModelNameExtensions). The member names stay as
    /// the code uses them.
    /// </summary>
    internal enum PrinterModelId
    {
        Unknown,
        a, b, c, d, e, f, g, h, i, j, k, l, m, n, o, p, q, r, s, t, u, v, w, x, y, z, aa, ab, ac,
        mPOPLegacy,
    }

    /// <summary>Fields of the device information reply (DeviceInfoParser).</summary>
    internal enum DeviceInfoField
    {
        BluetoothAddress,
        LanMacAddress,
        WlanMacAddress,
        UsbSerialNumber,
        PrinterSerialNumber,
        BleAddress,
    }

    /// <summary>How a USB printer is attached: the driver class it was found under.</summary>
    internal enum PrinterConnectionType
    {
        Win,
        Win7,
        Osx,
        Cups,
        Printer,
        Class,
        UsbHid,
        UsbCommunication,

        /// <summary>Named as UsbPort compares it; nothing sets it here.</summary>
        c,
    }
}

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>GATT service set of a Bluetooth LE printer (BleRawPort).</summary>
    internal enum BleServiceKind
    {
        Thermal,
        Inkjet,
    }
}

namespace MivaDex.VelvoRia.Internal.Log
{
    /// <summary>Level of a log line (ObjectLogger), named as the code uses it.</summary>
    internal enum LogLevel
    {
        a,
    }
}
