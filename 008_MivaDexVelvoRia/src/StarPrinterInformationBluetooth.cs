/*
 * Holds a printer's Bluetooth address and device name; both start null and only this assembly sets
 * them.
 */
namespace MivaDex.VelvoRia;

public class StarPrinterInformationBluetooth
{
    public StarPrinterInformationBluetooth()
    {
        this.Address = null;
        this.DeviceName = null;
    }

    public string Address { get; internal set; }

    public string DeviceName { get; internal set; }
}
