using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.RawPort;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
    /// <summary>
    /// What the printer controls, monitors and settings see of a printer port; PrinterPortBase
    /// implements it.
    /// </summary>
    internal interface PrinterPortConnection
    {
        StarPrinterEmulation Emulation { get; set; }

        RawPort2 RawPort { get; }

        bool IsOpen { get; }

        /// <summary>Lock object that serialises the users of one port.</summary>
        object SyncObject { get; }

        Task FlushAsync(int timeout);

        Task WaitForReadyAsync(int timeout);

        void Purge();

        Task CheckConnectionAsync();

        Task<StarPrinterStatus> GetStatusAsync(int timeout);

        Task<StarPrinterStatus> RequestStatusAsync(int timeout);

        Task<byte[]> ReadAsync(int length);

        Task<byte[]> ReadAsync(int offset, int length);

        Task<byte[]> ReadAvailableAsync(int length);

        Task<byte[]> ReadExactAsync(int length, int timeout);

        Task InitializeAsync();

        Task WriteAsync(IEnumerable<byte> data, int timeout);
    }
}
