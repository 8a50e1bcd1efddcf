/*
 * Two peripheral channels for AppendPeripheral, where No1 has the value 0, not 1.
 */
namespace MivaDex.StarIOExtension
{
    public enum PeripheralChannel
    {
        No1,
        No2,
    }
}
