/*
 * Collects byte commands for a 160 by 40 pixel display into one growing list, in call order. Each
 * Append method adds a fixed byte sequence, sometimes with argument bytes picked by a switch or
 * clamped to a range. Commands returns a copy of everything appended so far. PassThroughCommands
 * returns the same copy behind a six-byte header that carries its length. Nothing is ever removed,
 * so one instance keeps accumulating until it is discarded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MivaDex.StarIOExtension;

internal class DisplayCommandBuilder : IDisplayCommandBuilder
{
	private static readonly int ImageWidth = 160;
	private static readonly int ImageHeight = 40;
	/// <summary>
	/// Each image column is packed into 40 / 8 = 5 bytes, so a full bitmap carries 160 × 5 = 800
	/// data bytes.
	/// </summary>
	private static readonly int BytesPerLine = ImageHeight / 8;

	/// <summary>
	/// Every Append method adds to this list, and both command properties read it without clearing
	/// it.
	/// </summary>
	private List<byte> buffer;

	public DisplayCommandBuilder()
	{
		buffer = new List<byte>();
	}

	public byte[] Commands
	{
		get
		{
			return buffer.ToArray();
		}
	}

	/// <summary>
	/// Builds a new array on each read: four fixed bytes, then the command length as two bytes with
	/// the low byte first, then the commands. Example: 300 command bytes give l0 = 300 % 256 = 44
	/// and l1 = 300 / 256 = 1.
	/// </summary>
	public byte[] PassThroughCommands
	{
		get
		{
			List<byte> buf = new List<byte>();

			int l = this.Commands.Length;
			byte l0 = (byte)(l % 256);
			byte l1 = (byte)(l / 256);

			buf.AddRange(new byte[]{0x1b, 0x1d, 0x42, 0x40, l0, l1});
			buf.AddRange(this.Commands);

			return buf.ToArray();
		}
	}

	public void Append(byte b)
	{
		buffer.Add(b);
	}

	public void Append(byte[] b)
	{
		buffer.AddRange(b);
	}

	public void AppendBackSpace()
	{
		Append((byte)0x08);
	}

	public void AppendHorizontalTab()
	{
		Append((byte)0x09);
	}

	public void AppendLineFeed()
	{
		Append((byte)0x0a);
	}

	public void AppendCarriageReturn()
	{
		Append((byte)0x0d);
	}

	/// <summary>
	/// A bitmap that is not already 160 by 40 goes through DitheredBitmap.Resize first. The result
	/// is then read pixel by pixel through IsBlack and packed column by column behind the two
	/// command bytes. The diffusion flag is passed straight to DitheredBitmap.
	/// </summary>
	public void AppendBitmap(Bitmap bitmap, bool diffusion)
	{
		byte[] command = new byte[]{0x1b, 0x20};
		byte[] data = new byte[ImageWidth * BytesPerLine];

		Bitmap convertedBitmap;
		if (bitmap.Width == ImageWidth && bitmap.Height == ImageHeight) {
			convertedBitmap = bitmap;
		} else {
			convertedBitmap = DitheredBitmap.Resize(bitmap, ImageWidth, ImageHeight);
		}

		DitheredBitmap bc = new DitheredBitmap(convertedBitmap, diffusion, ImageWidth, false, BitmapConverterRotation.Normal);

		for (int x = 0; x < ImageWidth; x++) {
			for (int yByte = 0; yByte < BytesPerLine; yByte++) {
				byte v = 0x00;

				// Eight rows go into one byte with the top row in the high bit, because each step
				// shifts left before setting bit 0. Example: pixel (2, 13) has yByte 1 and i 5, so
				// it lands in data[2 * 5 + 1] = data[11] as bit 7 - 5 = 2, value 0x04.
				for (int i = 0; i < 8; i++) {
					v <<= 1;
					// A bit is set only for pixels that are not black, so an all-black image sends
					// 800 zero bytes.
					if (bc.IsBlack(x, yByte * 8 + i) == false) {
						v |= 0x01; //Bit On
					}
				}

				data[x * BytesPerLine + yByte] = v;
			}

		}

		Append(command);
		Append(data);
	}

	public void AppendInternational(DisplayInternationalType type)
	{
		byte dt;
		// Values not listed fall to the default and send 0x00, the same byte as USA.
		switch (type) {
			case DisplayInternationalType.USA:
			default:
				dt = 0x00;
				break;
			case DisplayInternationalType.France:
				dt = 0x01;
				break;
			case DisplayInternationalType.Germany:
				dt = 0x02;
				break;
			case DisplayInternationalType.UK:
				dt = 0x03;
				break;
			case DisplayInternationalType.Denmark:
				dt = 0x04;
				break;
			case DisplayInternationalType.Sweden:
				dt = 0x05;
				break;
			case DisplayInternationalType.Italy:
				dt = 0x06;
				break;
			case DisplayInternationalType.Spain:
				dt = 0x07;
				break;
			case DisplayInternationalType.Japan:
				dt = 0x08;
				break;
			case DisplayInternationalType.Norway:
				dt = 0x09;
				break;
			case DisplayInternationalType.Denmark2:
				dt = 0x0a;
				break;
			case DisplayInternationalType.Spain2:
				dt = 0x0b;
				break;
			case DisplayInternationalType.LatinAmerica:
				dt = 0x0c;
				break;
			case DisplayInternationalType.Korea:
				dt = 0x0d;
				break;
		}
			
		Append(new byte[]{0x1b, 0x52, dt});

	}

	public void AppendCodePage(DisplayCodePageType type)
	{
		byte da;
		// Values not listed fall to the default and send 0x30, the same byte as CP437.
		switch (type) {
			case DisplayCodePageType.CP437:
			default:
				da = 0x30;
				break;
			case DisplayCodePageType.Katakana:
				da = 0x31;
				break;
			case DisplayCodePageType.CP850:
				da = 0x32;
				break;
			case DisplayCodePageType.CP860:
				da = 0x33;
				break;
			case DisplayCodePageType.CP863:
				da = 0x34;
				break;
			case DisplayCodePageType.CP865:
				da = 0x35;
				break;
			case DisplayCodePageType.CP1252:
				da = 0x36;
				break;
			case DisplayCodePageType.CP866:
				da = 0x37;
				break;
			case DisplayCodePageType.CP852:
				da = 0x38;
				break;
			case DisplayCodePageType.CP858:
				da = 0x39;
				break;
			case DisplayCodePageType.Japanese:
				da = 0x3a;
				break;
			case DisplayCodePageType.SimplifiedChinese:
				da = 0x3b;
				break;
			case DisplayCodePageType.TraditionalChinese:
				da = 0x3c;
				break;
			case DisplayCodePageType.Hangul:
				da = 0x3d;
				break;
		}

		Append(new byte[]{0x1b, 0x52, da});
	}

	public void AppendDeleteToEndOfLine()
	{
		Append(new byte[]{0x1b, 0x5b, 0x30, 0x4b});
	}

	public void AppendClearScreen()
	{
		Append(new byte[]{0x1b, 0x5b, 0x32, 0x4a});
	}

	public void AppendHomePosition()
	{
		Append(new byte[]{0x1b, 0x5b, 0x48, 0x27});
	}

	public void AppendTurnOn(bool turnOn)
	{
		byte da;
		if (turnOn) {
			da = 0x01;
		} else {
			da = 0x00;
		}
		Append(new byte[]{0x1b, 0x5b, da, 0x50});
	}

	public void AppendSpecifiedPosition(int x, int y)
	{
		// Out-of-range coordinates are not rejected but reset to 1: columns must be 1 to 20 and
		// rows 1 to 2. Example: (25, 2) is sent as column 1, row 2, with the row byte written
		// first.
		if (1 > x || x > 20) {
			x = 1;
		}
		if (1 > y || y > 2) {
			y = 1;
		}
		Append(new byte[]{0x1b, 0x5b, (byte)y, 0x3b, (byte)x, 0x48});
	}

	public void AppendCursorMode(DisplayCursorMode mode)
	{
		byte da;
		switch (mode) {
			case DisplayCursorMode.Off:
			default:
				da = 0x00;
				break;
			case DisplayCursorMode.Blink:
				da = 0x01;
				break;
			case DisplayCursorMode.On:
				da = 0x02;
				break;
		}

		Append(new byte[]{0x1b, 0x5c, 0x3f, 0x4C, 0x43, da});
	}

	public void AppendContrastMode(DisplayContrastMode mode)
	{
		byte da;
		// Modes not listed get 0x03, the same byte as Default, which sits in the middle of the
		// seven levels 0x00 to 0x06.
		switch (mode) {
			case DisplayContrastMode.Minus3:
				da = 0x00;
				break;
			case DisplayContrastMode.Minus2:
				da = 0x01;
				break;
			case DisplayContrastMode.Minus1:
				da = 0x02;
				break;
			case DisplayContrastMode.Default:
			default:
				da = 0x03;
				break;
			case DisplayContrastMode.Plus1:
				da = 0x04;
				break;
			case DisplayContrastMode.Plus2:
				da = 0x05;
				break;
			case DisplayContrastMode.Plus3:
				da = 0x06;
				break;

		}

		Append(new byte[]{0x1b, 0x5c, 0x3f, 0x4C, 0x44, da, 0x03});
	}


	public void AppendUserDefinedCharacter(int charCode, int blockCount, byte[] glyphData)
	{
		// charCode and blockCount are cast to byte, so only their low eight bits are sent.
		Append(new byte[]{0x1b, 0x5c, 0x3f, 0x4C, 0x57, 0x01, 0x3b, (byte)charCode, 0x3b, (byte)blockCount, 0x3b});

		// The glyph is always sent as exactly 16 bytes. Longer data is cut, shorter data is padded
		// with zeros, and null sends 16 zero bytes.
		byte[] p = new byte[16];
		if (glyphData != null) {
			if (p.Length <= glyphData.Length) {
				Array.Copy(glyphData, 0, p, 0, p.Length);
			} else {
				Array.Copy(glyphData, 0, p, 0, glyphData.Length);
			}
		}		
		Append(p);
	}

	public void AppendUserDefinedDbcsCharacter(int charCode, int blockCode, byte[] glyphData)
	{
		// blockCode is split into two bytes with the high byte first: 0x1234 is sent as 0x12 then
		// 0x34.
		Append(new byte[]{0x1b, 0x5c, 0x3f, 0x4C, 0x57, 0x02, 0x3b, (byte)charCode, 0x3b, (byte)(blockCode / 0x100), (byte)(blockCode % 0x100), 0x3b});

		// The glyph length is fixed the same way as in the single-byte version, but to 32 bytes.
		byte[] p = new byte[32];
		if (glyphData != null) {
			if (p.Length <= glyphData.Length) {
				Array.Copy(glyphData, 0, p, 0, p.Length);
			} else {
				Array.Copy(glyphData, 0, p, 0, glyphData.Length);
			}
		}		
		Append(p);
	}
}
