/// <summary>
/// Appends print-width and horizontal-position commands. Each clamps its argument to 0–1024 and
/// writes it as a low byte then a high byte, so 600 gives 88, 2 and 1024 gives 0, 4. AppendNoOp
/// appends nothing.
/// </summary>
internal class PositionCommands
{
	public static void AppendPrintWidth(System.Collections.Generic.List<byte> commands, int width)
	{
		if (width < 0)
		{
			width = 0;
		}
		if (width > 1024)
		{
			width = 1024;
		}
		int low = width % 256;
		int high = width / 256;
		commands.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Gs, 65, (byte)low, (byte)high });
	}
	public static void AppendNoOp(System.Collections.Generic.List<byte> commands, int position)
	{
	}
	public static void AppendHorizontalPosition(System.Collections.Generic.List<byte> commands, int position)
	{
		if (position < 0)
		{
			position = 0;
		}
		if (position > 1024)
		{
			position = 1024;
		}
		int low = position % 256;
		int high = position / 256;
		commands.AddRange(new byte[] { ControlBytes.Esc, 36, (byte)low, (byte)high });
	}
}
