/*
 * Extends the payload parser by copying the located payload into RawBytes after a successful base
 * parse.
 */
using System;
using MivaDex.StarIOExtension;

internal class PayloadDataParser : PayloadResponseParser
{
	public override ParseResult Parse(byte[] buffer, int lengthReceived)
	{
		ParseResult pr = base.Parse(buffer, lengthReceived); 

		if (pr != ParseResult.Success) {
			return pr;
		}

		// A zero-length payload leaves RawBytes as it was, initially an empty array.
		if (this.PayloadLength == 0) {
			return ParseResult.Success; //0-byte
		}

		byte[] response = new byte[this.PayloadLength];

		Array.Copy(buffer, this.PayloadOffset, response, 0, this.PayloadLength);

		this.RawBytes = response;

		return ParseResult.Success;
	}
}
