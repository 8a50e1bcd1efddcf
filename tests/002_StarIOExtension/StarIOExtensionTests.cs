/*
 * Checks the bytes that the StarIOExtension builders and parsers from CommandBuilderFactory
 * produce, comparing them with fixed hex strings. Each test asks the factory for a printer,
 * display or speaker builder, or a reply parser, by emulation or model. It then appends commands
 * or feeds reply bytes and compares Commands, PassThroughCommands, RawBytes or the parse result
 * with the expected values. Hex formats output the same way as the expected strings, and Wave
 * builds in-memory WAV input for the speaker tests. The last test checks which models, formats and
 * settings are refused, and that refused speaker calls leave no bytes behind.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using MivaDex.StarIOExtension;
using Xunit;

namespace Tests.Part002
{
	public class StarIOExtensionTests
	{
		/// <summary>
		/// BitConverter.ToString gives uppercase pairs joined by dashes, such as 1B-40, so swapping
		/// each dash for a space matches the expected strings.
		/// </summary>
		private static string Hex(byte[] bytes)
		{
			return BitConverter.ToString(bytes).Replace("-", " ");
		}

		/// <summary>
		/// A mono WAV: the given rate, bits per sample, and samples as data.
		/// </summary>
		private static byte[] Wave(int rate, short bits, byte[] samples)
		{
			// Writes the 44-byte header before the samples: a RIFF size of 36 plus the data
			// length, a 16-byte PCM fmt chunk for one channel, byte rate rate*bits/8 and block
			// size bits/8, all little-endian; for 12800 Hz at 8 bits that is 12800 bytes per
			// second and 1 byte per sample.
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Encoding.ASCII.GetBytes("RIFF"));
			writer.Write(36 + samples.Length);
			writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			writer.Write(16);
			writer.Write((short)1);
			writer.Write((short)1);
			writer.Write(rate);
			writer.Write(rate * bits / 8);
			writer.Write((short)(bits / 8));
			writer.Write(bits);
			writer.Write(Encoding.ASCII.GetBytes("data"));
			writer.Write(samples.Length);
			writer.Write(samples);
			return stream.ToArray();
		}

		/// <summary>
		/// Every emulation gets the same appends. The StarPRNTL string lacks the 1B 1D 29 45 02 00
		/// 30 01 that StarPRNT has after 1B 1E 54 10, so the X1_5 magnification adds nothing there.
		/// </summary>
		[Theory]
		[InlineData(Emulation.StarPRNT, "1B 40 1B 1D 61 31 41 0A 1B 2D 31 1B 4A 08 1B 1E 54 10 1B 1D 29 45 02 00 30 01 0A 1B 64 33")]
		[InlineData(Emulation.StarPRNTL, "1B 40 1B 1D 61 31 41 0A 1B 2D 31 1B 4A 08 1B 1E 54 10 0A 1B 64 33")]
		[InlineData(Emulation.EscPos, "1B 40 1D 50 B4 B4 1C 43 31 1B 61 31 41 0A 1B 2D 01 1B 4A 08 1B 1E 54 10 0A 1D 56 42 00")]
		[InlineData(Emulation.EscPosMobile, "1B 40 1B 61 31 41 0A 1B 2D 01 1B 4A 08 1B 1E 54 10 0A 0A 0A 0A 1B 7A 1B 79")]
		public void PrinterBytesFollowTheEmulation(Emulation emulation, string expected)
		{
			ICommandBuilder builder = CommandBuilderFactory.CreateCommandBuilder(emulation);
			builder.BeginDocument();
			builder.AppendAlignment(AlignmentPosition.Center);
			builder.AppendLineFeed(new byte[] { 0x41 });
			builder.AppendUnderLine(true);
			builder.AppendUnitFeed(8);
			builder.AppendTopMargin(16);
			builder.AppendTextBaseMagnification(BaseMagnificationType.X1_5);
			builder.AppendCutPaper(CutPaperAction.PartialCutWithFeed);
			builder.EndDocument();
			Assert.Equal(expected, Hex(builder.Commands));
		}

		[Fact]
		public void Code128IsEncodedForEachEmulation()
		{
			ICommandBuilder mobile = CommandBuilderFactory.CreateCommandBuilder(Emulation.EscPosMobile);
			mobile.AppendBarcode(Encoding.ASCII.GetBytes("a{123456"), BarcodeSymbology.Code128, BarcodeWidth.Mode1, 50, false);
			// Code set B for "a{" ('{' doubled), then C for the digit pairs 12 34 56.
			Assert.EndsWith("1D 6B 49 0A 7B 42 61 7B 7B 7B 43 0C 22 38 0A", Hex(mobile.Commands));
			ICommandBuilder star = CommandBuilderFactory.CreateCommandBuilder(Emulation.StarPRNT);
			star.AppendBarcode(new byte[] { 0x41, 0x1E, 0x25 }, BarcodeSymbology.Code128, BarcodeWidth.Mode1, 50, false);
			// The Rs inside the data is escaped, so only the last Rs ends the command.
			Assert.Equal("1B 62 36 31 31 32 41 25 5E 25 30 1E", Hex(star.Commands));
			// A byte Code 128 cannot hold writes nothing on the mobile path.
			mobile = CommandBuilderFactory.CreateCommandBuilder(Emulation.EscPosMobile);
			mobile.AppendBarcode(new byte[] { 0xC0 }, BarcodeSymbology.Code128, BarcodeWidth.Mode1, 50, false);
			// Not even the start of the barcode command is left in Commands.
			Assert.Empty(mobile.Commands);
		}

		[Fact]
		public void DisplayBytesArePackedForPassThrough()
		{
			IDisplayCommandBuilder display = CommandBuilderFactory.CreateDisplayCommandBuilder(DisplayModel.SCD222);
			display.AppendClearScreen();
			display.Append(Encoding.ASCII.GetBytes("Hi"));
			Assert.Equal("1B 5B 32 4A 48 69", Hex(display.Commands));
			// The pass-through form puts 1B 1D 42 40 and a two-byte little-endian length in front:
			// 06 00 counts the 4 clear-screen bytes plus the 2 of Hi.
			Assert.Equal("1B 1D 42 40 06 00 1B 5B 32 4A 48 69", Hex(display.PassThroughCommands));
		}

		[Fact]
		public void SpeakerBytesForSoundsAndWaveData()
		{
			IMelodySpeakerCommandBuilder melody = CommandBuilderFactory.CreateMelodySpeakerCommandBuilder(MelodySpeakerModel.MCS10);
			melody.AppendSound(new SoundSetting { SoundStorageArea = MelodySpeakerSoundStorageArea.Area2, SoundNumber = 3, Count = 300 });
			// Count 300 shows as 2C 01, which is 0x012C little-endian, and SoundNumber 3 as 03.
			Assert.Equal("1B 1D 73 4F 00 01 03 2C 01 00 00 00 00", Hex(melody.Commands));

			IMelodySpeakerCommandBuilder speaker = CommandBuilderFactory.CreateMelodySpeakerCommandBuilder(MelodySpeakerModel.FVP10);
			// Sound codes 253 and 7 select the volume; VolumeMin resolves to level 1, tone index 1.
			speaker.AppendSound(new SoundSetting { Volume = SoundSetting.VolumeMin });
			Assert.Equal("1B 1D 19 11 02 01 06 1B 1D 19 12 02 02 00 1B 1D 19 11 02 06 04 1B 1D 19 12 02 01 00 "
				+ "1B 1D 19 11 02 09 01 1B 1D 19 12 02 01 00 1B 1D 19 11 02 08 02 1B 1D 19 12 02 01 00", Hex(speaker.Commands));

			speaker = CommandBuilderFactory.CreateMelodySpeakerCommandBuilder(MelodySpeakerModel.FVP10);
			speaker.AppendSoundData(Wave(12800, 8, new byte[] { 0, 128, 200 }), new SoundSetting { Volume = SoundSetting.VolumeMax });
			// 8-bit format 1, volume 15, length 3, samples shifted by 128.
			Assert.Equal("1B 1D 73 52 01 0F 03 00 00 80 00 48", Hex(speaker.Commands));
		}

		[Fact]
		public void PeripheralRepliesAreParsed()
		{
			IPeripheralConnectParser display = CommandBuilderFactory.CreateDisplayConnectParser(DisplayModel.SCD222);
			Assert.Equal("1B 1E 42 41", Hex(display.SendCommands));
			// Three of the four reply bytes are not enough for a match.
			Assert.Equal(ParseResult.Invalid, display.Parse(new byte[] { 0x1B, 0x1E, 0x42 }, 3));
			// A stray byte before the reply and one after it still parse, so the reply is found
			// inside the buffer and not only at its start.
			Assert.Equal(ParseResult.Success, display.Parse(new byte[] { 0x00, 0x1B, 0x1E, 0x42, 0x41, 0x02 }, 6));
			Assert.True(display.IsConnected);

			IPeripheralConnectParser speaker = CommandBuilderFactory.CreateMelodySpeakerConnectParser(MelodySpeakerModel.MCS10);
			byte[] model = Encoding.ASCII.GetBytes("Mdl=MCS10");
			// The reply carries model.Length, 9 for Mdl=MCS10, and Concat puts that text right
			// after it.
			byte[] reply = new byte[] { 0x1B, 0x1D, 0x29, 0x49, 0x03, 0x00, 0x34, (byte)model.Length, 0x00 };
			Assert.Equal(ParseResult.Success, speaker.Parse(Concat(reply, model), reply.Length + model.Length));
			Assert.True(speaker.IsConnected);

			IRawCommandParser scanner = CommandBuilderFactory.CreateBcrCommandParser(BcrModel.POP1);
			byte[] data = { 0x07, 0x1B, 0x1D, 0x42, 0x32, 0x02, 0x00, 0x34, 0x39 };
			// The payload must end within the received length, counted from where the header starts.
			Assert.Equal(ParseResult.Invalid, scanner.Parse(data, 8));
			// The header starts at index 1 and the two payload bytes 34 39 end at index 9, so 8
			// received bytes fall one short.
			Assert.Equal(ParseResult.Success, scanner.Parse(data, 9));
			Assert.Equal("49", Encoding.ASCII.GetString(scanner.RawBytes));
		}

		private static byte[] Concat(byte[] first, byte[] second)
		{
			byte[] result = new byte[first.Length + second.Length];
			first.CopyTo(result, 0);
			second.CopyTo(result, first.Length);
			return result;
		}

		[Fact]
		public void PageModeBitmapFeedsPastABlankBand()
		{
			// 8 x 48 dots: the upper 24-row band is blank, the lower one black.
			using (var image = new Bitmap(8, 48))
			{
				// Rows 0 to 23 are white and rows 24 to 47 black, two bands of 24 rows.
				for (int y = 0; y < 48; y++)
					for (int x = 0; x < 8; x++)
						image.SetPixel(x, y, y < 24 ? Color.White : Color.Black);
				ICommandBuilder builder = CommandBuilderFactory.CreateCommandBuilder(Emulation.EscPos);
				// The page area matches the image, 8 by 48 dots.
				builder.BeginPageMode(new Rectangle(0, 0, 8, 48), BitmapConverterRotation.Normal);
				builder.AppendBitmap(image, false);
				// ESC J 24 feeds past the blank band before the black band's ESC * 33.
				Assert.Contains("1B 4A 18 1B 2A 21 08 00", Hex(builder.Commands));
			}
		}

		[Fact]
		public void UnsupportedInputsAreRefused()
		{
			// The factory refuses StarGraphic outright.
			Assert.Throws<ArgumentException>(() => CommandBuilderFactory.CreateCommandBuilder(Emulation.StarGraphic));
			// FVP10 has a speaker builder but no connect parser, unlike MCS10 above.
			Assert.Throws<ArgumentException>(() => CommandBuilderFactory.CreateMelodySpeakerConnectParser(MelodySpeakerModel.FVP10));

			IMelodySpeakerCommandBuilder speaker = CommandBuilderFactory.CreateMelodySpeakerCommandBuilder(MelodySpeakerModel.FVP10);
			// 44.1 kHz 16-bit data is refused, and the error message names the rate that is taken.
			FormatException rate = Assert.Throws<FormatException>(() => speaker.AppendSoundData(Wave(44100, 16, new byte[4]), null));
			Assert.Contains("12.8kHz", rate.Message);
			// Three loose bytes are not a WAV file.
			Assert.Throws<FormatException>(() => speaker.AppendSoundData(new byte[] { 1, 2, 3 }, null));
			// A sound number with no storage area set is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => speaker.AppendSound(new SoundSetting { SoundNumber = 1 }));
			// A storage area of 2 gives InvalidOperationException instead, a different exception
			// from the case with no area.
			Assert.Throws<InvalidOperationException>(() => speaker.AppendSound(new SoundSetting { SoundStorageArea = (MelodySpeakerSoundStorageArea)2, SoundNumber = 1 }));
			// MCS10 takes no wave data at all, even an empty array.
			Assert.Throws<InvalidOperationException>(() => CommandBuilderFactory.CreateMelodySpeakerCommandBuilder(MelodySpeakerModel.MCS10).AppendSoundData(new byte[0], null));
			// None of the refused calls above left bytes in the FVP10 builder.
			Assert.Empty(speaker.Commands);
		}
	}
}
