/*
 * Static writers that append text styling and logo commands to a byte list owned by the caller:
 * character expansion, emphasis, font, inversion and logos. Each group has parallel variants with
 * the same signature, some of them empty, so builders can send the same request to different byte
 * layouts. Booleans and enums are mapped through small dictionaries, so an enum value that is not
 * listed throws KeyNotFoundException. Integers are clamped before they are narrowed to a byte.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class MultipleCommands
{
	// each within the range of 1-6
	internal static void WriteMultipleSimple(List<byte> data, int widthExpansion, int heightExpansion)
	{
		// Each factor is clamped to 1-6 and then sent zero-based. So widthExpansion 3 and
		// heightExpansion 9 produce ESC 'W' 2 ESC 'h' 5.
		if (widthExpansion < 1)
		{
			widthExpansion = 1;
		}

		if (widthExpansion > 6)
		{
			widthExpansion = 6;
		}

		if (heightExpansion < 1)
		{
			heightExpansion = 1;
		}

		if (heightExpansion > 6)
		{
			heightExpansion = 6;
		}

		widthExpansion--;
		heightExpansion--;

		data.AddRange(new byte[]{ControlBytes.Esc,(byte)'W', (byte)widthExpansion,ControlBytes.Esc,(byte)'h', (byte)heightExpansion});
	}

	internal static void WriteMultipleNoOp(List<byte> data, int widthExpansion, int heightExpansion)
	{
	}

	// each within the range of 1-8
	internal static void WriteMultipleMatrix( List<byte> data, int widthExpansion, int heightExpansion)
	{
		if (widthExpansion < 1)
		{
			widthExpansion = 1;
		}

		if (widthExpansion > 8)
		{
			widthExpansion = 8;
		}

		if (heightExpansion < 1)
		{
			heightExpansion = 1;
		}

		if (heightExpansion > 8)
		{
			heightExpansion = 8;
		}

		widthExpansion--;
		heightExpansion--;

		// Both factors are clamped to 1-8, made zero-based and packed into one byte, with width in
		// the high nibble and height in the low nibble. Example: width 2 and height 3 give (1 <<
		// 4) | 2 = 0x12. The 1-8 bound keeps each part within three bits, so the two nibbles never
		// overlap.
		byte data1 = (byte)((widthExpansion << 4) | heightExpansion);

		data.AddRange(new byte[]{ControlBytes.Gs,(byte)'!',data1});
	}

	// each within the range of 1-2
	internal static void WriteMultipleScaled( List<byte> data, int widthExpansion, int heightExpansion)
	{
		if (widthExpansion < 1)
		{
			widthExpansion = 1;
		}

		if (widthExpansion > 2)
		{
			widthExpansion = 2;
		}

		if (heightExpansion < 1)
		{
			heightExpansion = 1;
		}

		if (heightExpansion > 2)
		{
			heightExpansion = 2;
		}

		widthExpansion--;
		heightExpansion--;

		// The factors are limited to 1-2 and sent zero-based, so each ESC 'W' and ESC 'h' argument
		// is either 0 or 1.
		data.AddRange(new byte[]{ControlBytes.Esc,(byte)'W', (byte)widthExpansion,ControlBytes.Esc,(byte)'h', (byte)heightExpansion});

		int wVal;
		// The ESC 'x' argument is the inverse of the height value: height 1 sends 1 and height 2
		// sends 0. Width does not affect it.
		if (0 == heightExpansion) wVal = 1; else wVal = 0;

		data.AddRange(new byte[]{ControlBytes.Esc,(byte)'x',(byte)wVal});
	}
}


internal class EmphasisCommands
{
	internal static void WriteEmphasisLetter(List<byte> data, bool param)
	{
		// false maps to ESC 'F' and true to ESC 'E'. Unlike WriteEmphasisToggle, no parameter byte
		// follows.
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)'F' },
			{ true, (byte)'E' },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, d[param] });
	}

	internal static void WriteEmphasisNone(List<byte> data, bool param)
	{
	}

	internal static void WriteEmphasisToggle(List<byte> data, bool param)
	{
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)0 },
			{ true, (byte)1 },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'E', d[param] });
	}
}


internal class FontStyleCommands
{
	internal static void WriteFontStyleSelect(List<byte> data, FontStyleType param)
	{
		// Only FontStyleType.A and B are mapped; after ESC RS 'F', A sends 0 and B sends 1.
		Dictionary<FontStyleType, byte> d = new Dictionary<FontStyleType, byte> {
			{ FontStyleType.A, (byte)0 },
			{ FontStyleType.B, (byte)1 },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Rs, (byte)'F', d[param] });
	}

	internal static void WriteFontStyleNone(List<byte> data, FontStyleType param)
	{
	}

	internal static void WriteFontStyleMode(List<byte> data, FontStyleType param)
	{
		Dictionary<FontStyleType, byte> d = new Dictionary<FontStyleType, byte> {
			{ FontStyleType.A, (byte)0 },
			{ FontStyleType.B, (byte)1 },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'M', d[param] });
	}

	internal static void WriteFontStyleEmpty(List<byte> data, FontStyleType param)
	{
	}

	internal static void WriteFontStyleStandard(List<byte> data, FontStyleType param)
	{
		// In this variant the command letter itself picks the font, ESC 'M' for A and ESC 'P' for
		// B, with no argument byte.
		Dictionary<FontStyleType, byte> d = new Dictionary<FontStyleType, byte> {
			{ FontStyleType.A, (byte)'M' },
			{ FontStyleType.B, (byte)'P' },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, d[param] });
	}
}


internal class InvertCommands
{
	internal static void WriteInvertFlag(List<byte> data, bool param)
	{
		// true sends ESC '4' and false sends ESC '5'.
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)'5' },
			{ true, (byte)'4' },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, d[param] });
	}

	internal static void WriteInvertNoOp(List<byte> data, bool param)
	{
	}

	internal static void WriteInvertBit(List<byte> data, bool param)
	{
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)0 },
			{ true, (byte)1 },
		};

		data.AddRange(new byte[] { ControlBytes.Gs, (byte)'B', d[param] });
	}
}


internal class LogoCommands
{
	// code : 1-255
	internal static void WriteLogoPrint(List<byte> data, LogoSize size, int code)
	{
		Dictionary<LogoSize, byte> d = new Dictionary<LogoSize, byte> {
			{ LogoSize.Normal, (byte)'0' },
			{ LogoSize.DoubleWidth, (byte)'1' },
			{ LogoSize.DoubleHeight, (byte)'2' },
			{ LogoSize.DoubleWidthDoubleHeight, (byte)'3' },
		};

		// The logo code is clamped to 1-255 and sent as one raw byte, followed by the size as an
		// ASCII digit '0'-'3'.
		if (code < 1)
		{
			code = 1;
		}

		if (code > 255)
		{
			code = 255;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Fs, (byte)'p', (byte)code, d[size] });
	}

	// code : 1-255
	internal static void WriteLogoDefine(List<byte> data, LogoSize size, int code)
	{
		Dictionary<LogoSize, byte> widthTable = new Dictionary<LogoSize, byte> {
			{ LogoSize.Normal, (byte)1 },
			{ LogoSize.DoubleWidth, (byte)2 },
			{ LogoSize.DoubleHeight, (byte)1 },
			{ LogoSize.DoubleWidthDoubleHeight, (byte)2 },
		};

		Dictionary<LogoSize, byte> heightTable = new Dictionary<LogoSize, byte> {
			{ LogoSize.Normal, (byte)1 },
			{ LogoSize.DoubleWidth, (byte)1 },
			{ LogoSize.DoubleHeight, (byte)2 },
			{ LogoSize.DoubleWidthDoubleHeight, (byte)2 },
		};

		if (code < 1)
		{
			code = 1;
		}

		if (code > 255)
		{
			code = 255;
		}

		byte key1;
		byte key2;

		// The code becomes a two-byte key. Below 100 it is two decimal digits, so 7 gives '0','7'
		// and 42 gives '4','2'. From 100 up, 100 is subtracted and the rest is written in base 95
		// counted from the space character. For example, 200 leaves 100, so key1 = 32 + 1 = 33 and
		// key2 = 32 + 5 = 37. The 255 clamp keeps key1 at 32 or 33.
		if (code < 100)
		{
			key1 = (byte)('0' + code / 10);
			key2 = (byte)('0' + code % 10);
		}
		else
		{
			code -= 100;

			key1 = (byte)(' ' + code / 95);
			key2 = (byte)(' ' + code % 95);
		}

		// The six bytes after the 6, 0 pair are '0', 'E', the two key bytes, and the width and
		// height factors taken from the tables.
		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Gs, (byte)'(', (byte)'L', 6, 0, (byte)'0', (byte)'E', key1, key2, widthTable[size], heightTable[size] });
	}

	internal static void WriteLogoNoOp(List<byte> data, LogoSize size, int code)
	{
	}

	// code : 1-255
	internal static void WriteLogoSelect(List<byte> data, LogoSize size, int code)
	{
		Dictionary<LogoSize, byte> d = new Dictionary<LogoSize, byte> {
			{ LogoSize.Normal, (byte)'0' },
			{ LogoSize.DoubleWidth, (byte)'1' },
			{ LogoSize.DoubleHeight, (byte)'2' },
			{ LogoSize.DoubleWidthDoubleHeight, (byte)'3' },
		};

		if (code < 1)
		{
			code = 1;
		}

		if (code > 255)
		{
			code = 255;
		}

		// The layout matches WriteLogoPrint but has no leading ESC.
		data.AddRange(new byte[] { ControlBytes.Fs, (byte)'p', (byte)code, d[size] });
	}

	// code : 1-255
	internal static void WriteLogoRepeat(List<byte> data, LogoSize size, int code)
	{
		if (code < 1)
		{
			code = 1;
		}

		if (code > 255)
		{
			code = 255;
		}

		// The clamped code is sent zero-based, so 1 becomes 0 and 255 becomes 254, and a line feed
		// always follows it.
		code--;

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'f', (byte)code, ControlBytes.Lf });
	}
}
