/*
 * Groups of static writers that append fixed printer byte sequences to a List<byte> owned by the
 * caller: reset, raster on/off, initialization, raw bytes, line feed and line spacing. Several
 * groups offer parallel variants with the same signature, including empty ones that write nothing,
 * so a builder can choose one per printer dialect without changing its calls. Numeric arguments
 * are clamped or snapped to the range their one-byte field can carry before the cast to byte.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class DocumentCommands
{
	internal static void WriteReset(List<byte> data)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@' });
	}

	internal static void WriteRasterEnable(List<byte> data)
	{
		// One call writes three sequences: '*','r','A', then '*','r','P' with '0', then
		// '*','r','E' with '1'. Each ASCII parameter is NUL-terminated.
		data.AddRange(new byte[] {
			ControlBytes.Esc, (byte)'*', (byte)'r', (byte)'A',
			ControlBytes.Esc, (byte)'*', (byte)'r', (byte)'P', (byte)'0', ControlBytes.Nul,
			ControlBytes.Esc, (byte)'*', (byte)'r', (byte)'E', (byte)'1', ControlBytes.Nul });
	}

	internal static void WriteResetAndConfigure(List<byte> data)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@' });
		// The two 180 values are raw bytes, not ASCII digits.
		data.AddRange(new byte[] { ControlBytes.Gs, (byte)'P', 180, 180 });
		data.AddRange(new byte[] { ControlBytes.Fs, (byte)'C', (byte)'1' });
	}

	internal static void WriteDocumentStart(List<byte> data)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@' });
	}
}


internal class DocumentEndCommands
{
	internal static void WriteNoOpStart(List<byte> data)
	{
	}

	internal static void WriteRasterDisable(List<byte> data)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'*', (byte)'r', (byte)'B' });
	}

	internal static void WriteNoOpEnd(List<byte> data)
	{
	}
}


internal class InitializationCommands
{
	/// <summary>
	/// Basic and Minimal write identical bytes, and Extended adds FS 'C' '1' after the same ESC
	/// '@'.
	/// </summary>
	internal static void WriteInitializeBasic(List<byte> data, InitializationType param)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@' });
	}

	internal static void WriteInitializeNoOp(List<byte> data, InitializationType param)
	{
	}

	internal static void WriteInitializeExtended(List<byte> data, InitializationType param)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@', ControlBytes.Fs, (byte)'C', (byte)'1' });
	}

	internal static void WriteInitializeMinimal(List<byte> data, InitializationType param)
	{
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'@' });
	}
}


internal class ByteWriter
{
	internal static void AppendByte(List<byte> data, byte param)
	{
		data.Add(param);
	}

	/// <summary>
	/// A null array is skipped without throwing, so callers may pass null to append nothing.
	/// </summary>
	internal static void AppendBytes(List<byte> data, byte[] param)
	{
		if (param != null)
		{
			data.AddRange(param);
		}
	}
}


internal class LineFeedCommands
{
	internal static void WriteLineFeedSimple(List<byte> data)
	{
		data.Add(ControlBytes.Lf);
	}

	internal static void WriteLineFeedNoOp(List<byte> data)
	{
	}

	internal static void WriteLineFeedCarriage(List<byte> data)
	{
		data.Add(ControlBytes.Lf);
	}

	// dots are 0-127 dots.
	internal static void WriteLineFeedUnits(List<byte> data, int dots)
	{
		// The value is clamped to 0-127, and zero writes no bytes at all. Example: 200 becomes ESC
		// 'a' 127.
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 127)
		{
			dots = 127;
		}

		if (dots != 0)
		{
			data.AddRange(new byte[] { ControlBytes.Esc, (byte)'a', (byte)dots });
		}
	}

	internal static void WriteLineFeedNoOpUnits(List<byte> data, int dots)
	{
	}

	// n : Dots  (0 <= n <= 255)
	internal static void WriteLineFeedDots(List<byte> data, int dots)
	{
		// The value is clamped to 0-255. Unlike WriteLineFeedUnits, a value of 0 still emits ESC
		// 'd' 0. Example: -5 becomes ESC 'd' 0.
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 255)
		{
			dots = 255;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'d', (byte)dots });
	}
}


internal class LineSpaceCommands
{
	// n : Dots (24, 32)
	internal static void WriteLineSpaceStandard(List<byte> data, int dots)
	{
		// Only 24 and 32 are keys, so the value is snapped before the lookup: 24 or less becomes
		// 24 and anything above becomes 32. For example, 28 sends '1'.
		Dictionary<int, byte> d = new Dictionary<int, byte> {
			{ 24, (byte)'0' },
			{ 32, (byte)'1' },
		};

		if (dots <= 24)
		{
			dots = 24;
		}
		else
		{
			dots = 32;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'z', d[dots] });
	}

	internal static void WriteLineSpaceNoOp(List<byte> data, int dots)
	{
	}

	// n : Dots  (0 <= n <= 127)
	internal static void WriteLineSpaceDots(List<byte> data, int dots)
	{
		// WriteLineSpaceDots and WriteLineSpaceFine clamp the same way and emit the same ESC '3' n
		// bytes.
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 127)
		{
			dots = 127;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'3', (byte)dots });
	}

	// n : Dots  (0 <= n <= 127)
	internal static void WriteLineSpaceFine(List<byte> data, int dots)
	{
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 127)
		{
			dots = 127;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'3', (byte)dots });
	}

	// n : Dots  (0 <= n <= 255)
	internal static void WriteLineSpaceRaster(List<byte> data, int dots)
	{
		// The range here is 0-255, so 300 becomes ESC 'y' 255.
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 255)
		{
			dots = 255;
		}

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'y', (byte)dots });
	}
}
