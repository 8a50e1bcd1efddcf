namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Interface a printer is reached through (StarConnectionSettings, discovery).
    /// </summary>
    public enum InterfaceType
    {
        Unknown,
        Lan,
        Bluetooth,
        BluetoothLE,
        Usb
    }
}
