/*
 * Appends printer command bytes to a list the caller owns: dot feeds (Esc 'J' n), underline on or
 * off (Esc '-') and top margin (Esc Rs 'T' n). Dot counts are clamped to 0-255 so each fits one
 * byte.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class UnitFeedCommands
{
	// n : Dots  (0 <= n <= 255)
	internal static void AppendUnitFeed(List<byte> data, int dots)
	{
		// Clamping keeps the byte cast from wrapping; 300 would otherwise be sent as 44.
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 255)
		{
			dots = 255;
		}

		// A zero feed is dropped instead of sending Esc 'J' 0, as the line feed does.
		if (dots != 0)
		{
			data.AddRange(new byte[] { ControlBytes.Esc, (byte)'J', (byte)dots });
		}
	}

	// n : Dots  (0 <= n <= 255)
	internal static void AppendUnitFeedRaster(List<byte> data, int dots)
	{
		// The raster form sends the same bytes as the standard form, including a zero feed.
		AppendUnitFeedStandard(data, dots);
	}

	// n : Dots  (0 <= n <= 255)
	internal static void AppendUnitFeedStandard(List<byte> data, int dots)
	{
		if (dots < 0)
		{
			dots = 0;
		}

		if (dots > 255)
		{
			dots = 255;
		}

		// Unlike AppendUnitFeed, a zero feed is still sent here, as Esc 'J' 0.
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'J', (byte)dots });
	}
}


internal class UnderLineCommands
{
	internal static void AppendUnderLine(List<byte> data, bool param)
	{
		// This form sends the ASCII digit '0' or '1' as the parameter.
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)'0' },
			{ true, (byte)'1' },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'-', d[param] });
	}

	internal static void AppendUnderLineRaster(List<byte> data, bool param)
	{
		AppendUnderLineStandard(data, param);
	}

	internal static void AppendUnderLineStandard(List<byte> data, bool param)
	{
		// This form sends the binary value 0 or 1 rather than an ASCII digit.
		Dictionary<bool, byte> d = new Dictionary<bool, byte> {
			{ false, (byte)0 },
			{ true, (byte)1 },
		};

		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'-', d[param] });
	}
}


internal class TopMarginCommands
{
	// margin : Dots  (0 <= margin <= 255)
	internal static void AppendTopMargin(List<byte> data, int margin)
	{
		if (margin < 0)
		{
			margin = 0;
		}

		if (margin > 255)
		{
			margin = 255;
		}

		// Rs sits between Esc and 'T', and the margin is clamped the same way as the feeds.
		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Rs, (byte)'T', (byte)margin });
	}
}
