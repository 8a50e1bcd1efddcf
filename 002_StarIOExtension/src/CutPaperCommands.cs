/*
 * Static helpers that each append one paper-cut command to a byte list owned by the caller, with a
 * different byte layout for the same CutPaperAction values. A builder picks one variant and passes
 * in its own buffer. The action is turned into bytes through a small dictionary or an if test, and
 * an action value missing from a dictionary makes the lookup throw KeyNotFoundException.
 */
using System.Collections.Generic;
using MivaDex.StarIOExtension;

internal class CutPaperCommands
{
	internal static void WriteCutPaperEscD(List<byte> data, CutPaperAction param, bool isAutoCut)
	{
		// When isAutoCut is true, one LF byte is written before the cut sequence.
		if (isAutoCut == true)
		{
			data.AddRange(new byte[] { ControlBytes.Lf });
		}

		Dictionary<CutPaperAction, byte> d = new Dictionary<CutPaperAction, byte> {
			{ CutPaperAction.FullCut, (byte)'0' },
			{ CutPaperAction.PartialCut, (byte)'1' },
			{ CutPaperAction.FullCutWithFeed, (byte)'2' },
			{ CutPaperAction.PartialCutWithFeed, (byte)'3' },
			{ CutPaperAction.TearOff, (byte)'t' },
		};

		// Example: PartialCutWithFeed gives ESC, 'd', '3', and TearOff gives the character 't' as
		// the last byte.
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'d', d[param] });
	}

	internal static void WriteCutPaperEscRe(List<byte> data, CutPaperAction param, bool isAutoCut)
	{
		// Each action maps to an ASCII digit string that ends in NUL; PartialCutWithFeed and
		// TearOff share '1','3',NUL.
		Dictionary<CutPaperAction, byte[]> d = new Dictionary<CutPaperAction, byte[]>();

		d.Add(CutPaperAction.FullCut, new byte[] { (byte)'8', ControlBytes.Nul });
		d.Add(CutPaperAction.PartialCut, new byte[] { (byte)'1', (byte)'2', ControlBytes.Nul });
		d.Add(CutPaperAction.FullCutWithFeed, new byte[] { (byte)'9', ControlBytes.Nul });
		d.Add(CutPaperAction.PartialCutWithFeed, new byte[] { (byte)'1', (byte)'3', ControlBytes.Nul });
		d.Add(CutPaperAction.TearOff, new byte[] { (byte)'1', (byte)'3', ControlBytes.Nul });


		// The mapped string is written twice, first after the '*','r','e' prefix and then after
		// '*','r','F'. Each copy is closed by its own ESC FF trailer, with EM after the first and
		// NUL after the second.
		data.AddRange(new byte[]{ControlBytes.Esc,(byte)'*',(byte)'r',(byte)'e'});
		data.AddRange(d[param]);
		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Ff, ControlBytes.Em });

		data.AddRange(new byte[]{ControlBytes.Esc,(byte)'*',(byte)'r',(byte)'F'});
		data.AddRange(d[param]);
		data.AddRange(new byte[] { ControlBytes.Esc, ControlBytes.Ff, ControlBytes.Nul });
	}

	internal static void WriteCutPaperEscV(List<byte> data, CutPaperAction param, bool isAutoCut)
	{
		if (isAutoCut == true)
		{
			data.AddRange(new byte[] { ControlBytes.Lf });
		}

		Dictionary<CutPaperAction, byte> d = new Dictionary<CutPaperAction, byte> {
			{ CutPaperAction.FullCut, (byte)'0' },
			{ CutPaperAction.PartialCut, (byte)'1' },
			{ CutPaperAction.FullCutWithFeed, (byte)'A' },
			{ CutPaperAction.PartialCutWithFeed, (byte)'B' },
			{ CutPaperAction.TearOff, (byte)'B' },
		};

		// Example: FullCutWithFeed emits GS, 'V', 'A', 0, and the trailing 0 is sent for every
		// action.
		data.AddRange(new byte[] { ControlBytes.Gs, (byte)'V', d[param], 00 });
	}

	internal static void WriteCutPaperEscZ(List<byte> data, CutPaperAction param, bool isAutoCut)
	{
		if (isAutoCut == true)
		{
			data.AddRange(new byte[] { ControlBytes.Lf });
		}

		// The feed actions get three extra LF bytes before the cut, while FullCut and PartialCut
		// get none. So isAutoCut together with TearOff writes four LFs in total.
		if (param == CutPaperAction.FullCutWithFeed ||
			param == CutPaperAction.PartialCutWithFeed ||
			param == CutPaperAction.TearOff)
		{
			data.AddRange(new byte[] { ControlBytes.Lf, ControlBytes.Lf, ControlBytes.Lf });
		}

		// These four bytes are the same for every action; only the line feeds before them differ.
		data.AddRange(new byte[] { ControlBytes.Esc, (byte)'z', ControlBytes.Esc, (byte)'y' });
	}
}
