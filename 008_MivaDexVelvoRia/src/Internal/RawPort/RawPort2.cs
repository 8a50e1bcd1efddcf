/*
 * Declares the operations each raw port offers through one shape whatever its transport: opening
 * with a timeout, reading by count, by offset and length, by response length or as an exact count
 * within a timeout, reading everything, writing bytes within a timeout, closing, and checking
 * whether another port has the same identifier.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>
    /// What the layers above see of a raw port; RawPortBase implements it for every transport.
    /// </summary>
    internal interface RawPort2
    {
        bool IsOpen { get; }

        InterfaceType Interface { get; }

        IEnumerable<string> PortNames { get; }

        string Identifier { get; }

        string DisplayName { get; }

        Task OpenAsync(int timeout);

        Task OpenTimedAsync(int timeout);

        void Close2();

        Task<byte[]> ReadAsync(int count);

        Task<byte[]> ReadAsync(int offset, int length);

        Task<byte[]> ReadResponseAsync(int length);

        Task<byte[]> ReadExactAsync(int count, int timeout);

        Task ReadAllAsync();

        Task WriteAsync(IEnumerable<byte> data, int timeout);

        bool SharesIdentifierWith(RawPort2 other);
    }
}
