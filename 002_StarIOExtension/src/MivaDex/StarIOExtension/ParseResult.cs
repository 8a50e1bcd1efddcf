/*
 * Outcome of IPeripheralCommandParser.Parse, where Invalid at 0 is distinct from Failure at 2.
 */
namespace MivaDex.StarIOExtension
{
    public enum ParseResult
    {
        Invalid,
        Success,
        Failure,
    }
}
