/*
 * Feeds hand-built byte replies to the status, NIC-information and firmware-version parsers. Each
 * case checks the return code of Parse(buffer, count) and then the fields the parser exposes
 * afterwards. Each case also shows that a cut-off reply gives Incomplete rather than Failure. A
 * fresh parser is made for each Parse call, since results are read from the parser's own
 * properties.
 */
using System.Linq;
using System.Text;
using MivaDex.VelvoRia;
using MivaDex.VelvoRia.Internal.CommandParser;
using Xunit;

namespace Tests.Part008
{
	/// <summary>
	/// 008's reply parsers (status, NIC information, firmware version) on replies built here.
	/// </summary>
	public class ReplyParserTests
	{
		/// <summary>A 9-byte automatic status frame: cover open and error, paper empty.</summary>
		private static readonly byte[] StatusFrame = { 0x23, 0x00, 0x28, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00 };

		[Fact]
		public void StatusFrameAfterStrayByteGivesPrinterStateOnceWhole()
		{
			// A leading 0xFF that belongs to no frame checks that the parser skips junk before the
			// status frame.
			byte[] reply = new byte[] { 0xFF }.Concat(StatusFrame).ToArray();
			var parser = new EmulationDisabledParser(StarPrinterEmulation.StarPRNT);

			ParseResult2 result = parser.Parse(reply, reply.Length);
			Assert.Equal(ParseResult.Success, result.ReturnCode);
			// The range read off the port covers the stray byte and the whole frame.
			Assert.Equal(reply.Length, result.Range.X + result.Range.Y);
			Assert.True(parser.Status.CoverOpen);
			Assert.True(parser.Status.HasError);
			Assert.True(parser.Status.PaperEmpty);
			Assert.False(parser.Status.DrawerOpenCloseSignal);
			// Only 5 of the frame's 9 bytes are given, so the parser must wait for more rather
			// than succeed or fail.
			Assert.Equal(ParseResult.Incomplete, new EmulationDisabledParser(StarPrinterEmulation.StarPRNT).Parse(StatusFrame.Take(5), 5).ReturnCode);
		}

		/// <summary>
		/// Writes the low 16 bits of value high byte first, e.g. 302 (0x012E) becomes 0x01, 0x2E at
		/// offset and offset + 1.
		/// </summary>
		private static void BigEndian(byte[] target, int offset, int value)
		{
			target[offset] = (byte)(value >> 8);
			target[offset + 1] = (byte)value;
		}

		/// <summary>
		/// A NIC look-up reply: header, a NIC block at 40 and empty config, device and extension
		/// blocks.
		/// </summary>
		private static byte[] NicReply()
		{
			// Unset bytes stay zero, which also ends each ASCII field copied in below.
			var reply = new byte[302];
			Encoding.ASCII.GetBytes("STR_BCAST").CopyTo(reply, 0);
			Encoding.ASCII.GetBytes("RS1.0.0").CopyTo(reply, 16);
			// Offset 24 holds the total length, here 302, which must match the bytes passed for a
			// Success.
			BigEndian(reply, 24, reply.Length);
			// Offsets 26 to 32 give where each block starts: NIC at 40, then config, device and
			// extension at 290, 294 and 298.
			BigEndian(reply, 26, 40);
			BigEndian(reply, 28, 290);
			BigEndian(reply, 30, 294);
			BigEndian(reply, 32, 298);
			BigEndian(reply, 40, 82);
			Encoding.ASCII.GetBytes("IFBD-HE07").CopyTo(reply, 42);
			Encoding.ASCII.GetBytes("1.5").CopyTo(reply, 58);
			// The IP version is stored as the ASCII digit "4", and the parser reports it as the
			// number 4.
			Encoding.ASCII.GetBytes("4").CopyTo(reply, 82);
			new byte[] { 0x00, 0x11, 0x62, 0x0A, 0x0B, 0x0C }.CopyTo(reply, 84);
			new byte[] { 127, 0, 0, 1 }.CopyTo(reply, 94);
			new byte[] { 255, 0, 0, 0 }.CopyTo(reply, 114);
			// Each of the last three blocks is 2 bytes long and holds only its own length of 2, so
			// each is empty.
			BigEndian(reply, 290, 2);
			BigEndian(reply, 294, 2);
			BigEndian(reply, 298, 2);
			return reply;
		}

		[Fact]
		public void WholeNicReplyGivesAddressesAndVersions()
		{
			byte[] reply = NicReply();
			var parser = new NicInfoParser();

			Assert.Equal(ParseResult.Success, parser.Parse(reply, reply.Length).ReturnCode);
			Assert.Equal("1.0.0", parser.NicInformation.ResponseVersion);
			Assert.Equal("IFBD-HE07", parser.NicInformation.Name);
			Assert.Equal("1.5", parser.NicInformation.FirmwareVersionMain);
			Assert.Equal(4, parser.NicInformation.IPVersion);
			Assert.Equal("0011620A0B0C", parser.NicInformation.MacAddress);
			Assert.Equal("127.0.0.1", parser.NicInformation.IPAddress);
			Assert.Equal("255.0.0.0", parser.NicInformation.SubnetMask);

			// Declaring 400 bytes while only 302 are passed makes the reply look unfinished,
			// giving Incomplete.
			BigEndian(reply, 24, 400); // shorter than its declared length
			Assert.Equal(ParseResult.Incomplete, new NicInfoParser().Parse(reply, reply.Length).ReturnCode);
		}

		private static byte[] Ascii(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		[Fact]
		public void WholeFirmwareNameGivesModelAndVersion()
		{
			// An ESC RS prefix comes before the firmware text, which ends in a newline and a NUL;
			// "SM-T300" maps to SMT300, and ModelName carries the text after "Ver".
			byte[] reply = Ascii("\x1b\x1e" + "SM-T300Ver1.2\n\0");
			var parser = new FirmwareVersionParser();

			Assert.Equal(ParseResult.Success, parser.Parse(reply, reply.Length).ReturnCode);
			Assert.Equal(StarPrinterModel.SMT300, parser.Information.Model);
			Assert.Equal("1.2", parser.ModelName);
			// Without the version digits after the dot and the closing newline, the reply is not
			// yet whole.
			Assert.Equal(ParseResult.Incomplete, new FirmwareVersionParser().Parse(Ascii("SM-T300Ver1"), 11).ReturnCode);
		}

		[Fact]
		public void FirmwareNameOfUnknownModelFails()
		{
			// A whole reply whose model name maps to no known model is a Failure, not Incomplete.
			byte[] unknown = Ascii("SM-X999Ver1.0\n\0");

			Assert.Equal(ParseResult.Failure, new FirmwareVersionParser().Parse(unknown, unknown.Length).ReturnCode);
		}
	}
}
