/*
 * USB section of the printer detail; it declares no members besides its constructor.
 */
namespace MivaDex.VelvoRia;

public class StarPrinterInformationUsb
{
    public StarPrinterInformationUsb()
    {
    }
}
