/*
 * Extends the peripheral command parser contract with a read-only IsConnected flag.
 */
namespace MivaDex.StarIOExtension
{
    public interface IPeripheralConnectParser : IPeripheralCommandParser
    {
        bool IsConnected { get; }
    }
}
