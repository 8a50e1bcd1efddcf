/*
 * Extends IPeripheralCommandParser with read-only access to a raw byte array.
 */
using MivaDex.StarIOExtension;

public interface IRawCommandParser : IPeripheralCommandParser
{
	byte[] RawBytes { get; }
}
