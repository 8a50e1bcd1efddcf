using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.RawPort;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    /// <summary>
    /// A model detector as PrinterSpecProvider hands it out; PrinterDetectorBase implements it.
    /// </summary>
    internal interface PrinterSpecification
    {
        RawPort2 Port { get; }

        ModelDetectionInformation ModelDetectionInformation { get; }

        StarPrinterEmulation Emulation { get; }

        Task EnsureDetectedAsync(int timeout);
    }
}
