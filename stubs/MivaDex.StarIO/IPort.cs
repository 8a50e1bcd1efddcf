// Stand-in for MivaDex.StarIO.IPort (the maker's port library is not in the tree).
using System.Collections.Generic;

namespace MivaDex.StarIO
{
    /// <summary>An open printer port, as handed out by Factory.I.GetPort.</summary>
    public interface IPort
    {
        /// <summary>Writes count bytes from offset; returns how many were taken.</summary>
        uint WritePort(byte[] writeBuffer, uint offset, uint count);

        /// <summary>Copies what the printer has sent so far (at most count bytes) to offset; returns how many.</summary>
        uint ReadPort(ref byte[] readBuffer, uint offset, uint count);

        /// <summary>Keys "ModelName" and "FirmwareVersion".</summary>
        Dictionary<string, string> GetFirmwareInformation();

        StarPrinterStatus GetParsedStatus();

        bool GetOnlineStatus();

        /// <summary>Status at the start of a block of print data.</summary>
        StarPrinterStatus BeginCheckedBlock();

        /// <summary>Status once the block has been taken by the printer.</summary>
        StarPrinterStatus EndCheckedBlock();
    }
}
