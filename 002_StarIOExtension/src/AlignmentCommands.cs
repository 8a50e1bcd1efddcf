/// <summary>
/// Appends printer alignment commands to a byte list the caller owns, using code byte 48 for Left,
/// 49 for Center and 50 for Right. AppendAlignment writes a four-byte sequence that starts with Esc
/// and Gs. AppendAlignmentSimple writes a three-byte sequence that starts with Esc alone.
/// AppendNoOpAlignment leaves the list as it is.
/// </summary>
internal class AlignmentCommands
{
	public static void AppendAlignment(System.Collections.Generic.List<byte> commands, MivaDex.StarIOExtension.AlignmentPosition position)
	{
		System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.AlignmentPosition, byte> codes = new System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.AlignmentPosition, byte>()
		{
			{ MivaDex.StarIOExtension.AlignmentPosition.Left, 48 },
			{ MivaDex.StarIOExtension.AlignmentPosition.Center, 49 },
			{ MivaDex.StarIOExtension.AlignmentPosition.Right, 50 }
		};
		// If the position has no entry in the table, the indexer throws KeyNotFoundException
		// before anything is appended.
		commands.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Gs, 97, codes[position] });
	}
	public static void AppendNoOpAlignment(System.Collections.Generic.List<byte> commands, MivaDex.StarIOExtension.AlignmentPosition position)
	{
	}
	public static void AppendAlignmentSimple(System.Collections.Generic.List<byte> commands, MivaDex.StarIOExtension.AlignmentPosition position)
	{
		System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.AlignmentPosition, byte> codes = new System.Collections.Generic.Dictionary<MivaDex.StarIOExtension.AlignmentPosition, byte>()
		{
			{ MivaDex.StarIOExtension.AlignmentPosition.Left, 48 },
			{ MivaDex.StarIOExtension.AlignmentPosition.Center, 49 },
			{ MivaDex.StarIOExtension.AlignmentPosition.Right, 50 }
		};
		commands.AddRange(new byte[] { ControlBytes.Esc, 97, codes[position] });
	}
}
