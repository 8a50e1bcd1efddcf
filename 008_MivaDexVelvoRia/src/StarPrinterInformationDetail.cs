/*
 * Groups the LAN, Bluetooth and USB sections; the constructor creates all three, so callers can
 * read a section's fields without first checking the section for null.
 */
namespace MivaDex.VelvoRia;

public class StarPrinterInformationDetail
{
    public StarPrinterInformationDetail()
    {
        this.Lan = new StarPrinterInformationLan();
        this.Bluetooth = new StarPrinterInformationBluetooth();
        this.Usb = new StarPrinterInformationUsb();
    }

    public StarPrinterInformationLan Lan { get; internal set; }

    public StarPrinterInformationBluetooth Bluetooth { get; internal set; }

    public StarPrinterInformationUsb Usb { get; internal set; }
}
