/*
 * Holds a printer's MAC and IP address; both start null and only this assembly assigns them.
 */
namespace MivaDex.VelvoRia;

public class StarPrinterInformationLan
{
    public StarPrinterInformationLan()
    {
        this.MacAddress = null;
        this.IPAddress = null;
    }

    public string MacAddress { get; internal set; }

    public string IPAddress { get; internal set; }
}
