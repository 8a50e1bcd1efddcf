/*
 * SendCommands supplies the outgoing bytes, and Parse returns a ParseResult from a response buffer
 * and a length.
 */
namespace MivaDex.StarIOExtension
{
    public interface IPeripheralCommandParser
    {
        ParseResult Parse(byte[] response, int length);
        byte[] SendCommands { get; }
    }
}
