/*
 * Sends a four-byte status request and looks for the first matching four-byte marker in the reply.
 * IsConnected is set from the 0x02 bit of the byte after that marker. When no marker is found,
 * IsConnected keeps its previous value.
 */
using MivaDex.StarIOExtension;

internal class StatusA1Parser : IPeripheralConnectParser, IPeripheralCommandParser
{
	public StatusA1Parser()
	{
		IsConnected = false;
	}

	public bool IsConnected { get; private set; }

	public ParseResult Parse(byte[] buffer, int lengthReceived)
	{
		if (lengthReceived < 5) {
			return ParseResult.Invalid;
		}

		for (int i = 0; i <= lengthReceived - 5; i++) {

			if (buffer [i] == ControlBytes.Esc && buffer [i + 1] == ControlBytes.Rs && buffer [i + 2] == 0x42 && buffer [i + 3] == 0x41) {

				byte dataByte = buffer [i + 4];

				// Example: a data byte of 0x23 has 0x02 set and gives true, while 0x21 gives
				// false.
				IsConnected = (dataByte & 0x02) == 0x02;

				return ParseResult.Success;
			}
		}

		return ParseResult.Invalid;
	}

	public byte[] SendCommands
	{
		get
		{
			return new byte[]
			{
				ControlBytes.Esc,
				ControlBytes.Rs,
				0x42,
				0x41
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
