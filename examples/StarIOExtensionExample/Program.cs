using System;
using System.Text;
using MivaDex.StarIOExtension;

/// <summary>
/// Builds one receipt (text, alignment, a barcode, a QR code, cut) for each emulation named on the
/// command line (StarPRNT and EscPos when none is) and prints its bytes as hex.
/// </summary>
internal static class Program
{
	private static int Main(string[] args)
	{
		string[] names = args.Length != 0 ? args : new[] { "StarPRNT", "EscPos" };
		foreach (string name in names)
		{
			Emulation emulation;
			if (!Enum.TryParse(name, out emulation))
			{
				Console.Error.WriteLine("Unknown emulation: " + name);
				return 1;
			}
			ICommandBuilder builder = CommandBuilderFactory.CreateCommandBuilder(emulation);
			builder.BeginDocument();
			builder.AppendAlignment(AlignmentPosition.Center);
			builder.AppendLineFeed(Encoding.ASCII.GetBytes("MivaDex Store"));
			builder.AppendAlignment(AlignmentPosition.Left);
			builder.AppendLineFeed(Encoding.ASCII.GetBytes("Coffee        3.50"));
			builder.AppendBarcode(Encoding.ASCII.GetBytes("12345678"), BarcodeSymbology.Code128, BarcodeWidth.Mode2, 40, true);
			builder.AppendQrCode(Encoding.ASCII.GetBytes("https://127.0.0.1/receipt/1"), QrCodeModel.No2, QrCodeLevel.M, 4);
			builder.AppendCutPaper(CutPaperAction.PartialCutWithFeed);
			builder.EndDocument();
			byte[] commands = builder.Commands;
			Console.WriteLine("{0} ({1} bytes):", emulation, commands.Length);
			Console.WriteLine(BitConverter.ToString(commands).Replace("-", " "));
		}
		return 0;
	}
}
