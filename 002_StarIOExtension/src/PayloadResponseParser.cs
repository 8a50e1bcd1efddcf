/*
 * Finds a six-byte header in received data: four fixed bytes plus a two-byte length with the low
 * byte first. It records where the content starts and how long it is, and subclasses such as
 * PayloadDataParser read those two protected values afterwards. RawBytes starts as an empty array
 * and is never filled here.
 */
using MivaDex.StarIOExtension;

internal class PayloadResponseParser : IRawCommandParser, IPeripheralCommandParser
{
	protected static readonly int HeaderLength = 6;
	private byte[] rawBytes;
	private int payloadOffset;
	private int payloadLength;

	public PayloadResponseParser()
	{
		RawBytes = new byte[0];
	}

	public byte[] RawBytes
	{
		get
		{
			return rawBytes;
		}
		protected set
		{
			rawBytes = value;
		}
	}

	protected int PayloadOffset
	{
		get
		{
			return payloadOffset;
		}
		set
		{
			payloadOffset = value;
		}
	}

	protected int PayloadLength
	{
		get
		{
			return payloadLength;
		}
		set
		{
			payloadLength = value;
		}
	}

	public virtual ParseResult Parse (byte[] buffer, int lengthReceived)
	{
		if (lengthReceived < PayloadResponseParser.HeaderLength) {
			return ParseResult.Invalid;
		}

		// A header whose content is incomplete is skipped and scanning goes on, so the first
		// complete match wins. Example: a header at index 3 with length 10 needs at least 19
		// received bytes and sets PayloadOffset to 9.
		for (int index=0; index<=lengthReceived - PayloadResponseParser.HeaderLength; index++) {
			if (buffer [index] == ControlBytes.Esc && buffer [index + 1] == ControlBytes.Gs && buffer [index + 2] == 0x42 && buffer [index + 3] == 0x32) {
				int contentLength = (buffer [index + 4] & 0xff) + (buffer [index + 5] & 0xff) * 256;
				// The content must end within the received bytes, counted from the match index.
				if (index + PayloadResponseParser.HeaderLength + contentLength <= lengthReceived) {
					PayloadOffset = index + PayloadResponseParser.HeaderLength;
					PayloadLength = contentLength;

					return ParseResult.Success;
				}
			}
		}

		return ParseResult.Invalid;
	}

	public virtual byte[] SendCommands
	{
		get
		{
			return new byte[]
			{
				ControlBytes.Esc,
				ControlBytes.Gs,
				0x42,
				0x32
			};
		}
	}

	public virtual byte[] ReceiveCommands
	{
		get
		{
			return null;
		}
	}
}
