// Stand-in for MivaDex.StarIO.StarPrinterStatus (the maker's port library is not in the tree).
namespace MivaDex.StarIO
{
    /// <summary>
    /// Printer status parsed from the status reply (see TcpPort.StatusCommand): byte 2 bit 3
    /// means offline.
    /// </summary>
    public class StarPrinterStatus
    {
        public bool Offline { get; private set; }

        internal static StarPrinterStatus Parse(byte[] raw)
        {
            return new StarPrinterStatus { Offline = (raw[2] & 0x08) != 0 };
        }
    }
}
