/*
 * Sends a nine-byte query, then scans the reply for a seven-byte header, a two-byte length with
 * the low byte first, and that many bytes of ASCII text. IsConnected becomes true only when that
 * text contains "Mdl=MCS10".
 */
using System;
using System.Text;
using System.Linq;
using MivaDex.StarIOExtension;

internal class ModelConnectParser : IPeripheralConnectParser, IPeripheralCommandParser
{
	private static readonly string ModelKeyword = "Mdl=";
	private static readonly string DeviceName = "MCS10";

	public ParseResult Parse(byte[] buffer, int lengthReceived)
	{
		if (lengthReceived < 10) {
			return ParseResult.Invalid;
		}

		for (int i = 0; i <= lengthReceived - 10; i++) {

			if (buffer [i] == ControlBytes.Esc && buffer [i + 1] == ControlBytes.Gs && buffer [i + 2] == 0x29 && buffer [i + 3] == 0x49 && buffer [i + 4] == 0x03 && buffer [i + 5] == 0x00 && buffer [i + 6] == 0x34) {

				// Example: a header at i = 0 with size 20 needs lengthReceived of at least 29. A
				// shorter buffer returns Invalid at once, without scanning for a later header.
				int size = buffer [i + 7] + buffer [i + 8] * 256;
				if (lengthReceived < i + 9 + size) {
					return ParseResult.Invalid;
				}

				string model = Encoding.ASCII.GetString((from k in buffer.Skip(i + 9) select k).Take(size).ToArray());

				// The match is case-sensitive, and IsConnected is left untouched on any Invalid
				// result.
				IsConnected = model.Contains(ModelKeyword + DeviceName);   //for only mCS10 series

				return ParseResult.Success;
			}
		}

		return ParseResult.Invalid;
	}

	public bool IsConnected { get; internal set; }

	public byte[] SendCommands
	{
		get
		{
			return new byte[]
			{
				ControlBytes.Esc,
				ControlBytes.Gs,
				0x29,
				0x49,
				0x03,
				0x00,
				0x34,
				0x00,
				0x00
			};
		}
	}

	public byte[] ReceiveCommands
	{
		get
		{
			return null;
		}
	}
}
