namespace MivaDex.StarIOExtension
{
	/// <summary>
	/// The public way in: creates the command builder or reply parser that fits a printer
	/// emulation or a peripheral model. A value that no builder or parser serves throws
	/// ArgumentException.
	/// </summary>
	public static class CommandBuilderFactory
	{
		/// <summary>
		/// StarPRNT and StarLine: Star commands with plain raster bitmaps. StarPRNTL: the same
		/// commands with compressed raster bitmaps. EscPos: standard ESC/POS (Gs 'V' cut, Gs '('
		/// 'k' QR and PDF417). EscPosMobile: the mobile ESC/POS variant (legacy QR and PDF417,
		/// Esc 'z' cut).
		/// </summary>
		public static ICommandBuilder CreateCommandBuilder(Emulation emulation)
		{
			switch (emulation)
			{
				case Emulation.StarPRNT:
				case Emulation.StarLine:
					return new PrinterCommandBuilder();
				case Emulation.StarPRNTL:
					return new StarCommandBuilder();
				case Emulation.EscPos:
					return new ReceiptCommandBuilder();
				case Emulation.EscPosMobile:
					return new RasterCommandBuilder();
				default:
					throw new System.ArgumentException(Unsupported(emulation), "emulation");
			}
		}

		public static IDisplayCommandBuilder CreateDisplayCommandBuilder(DisplayModel model)
		{
			switch (model)
			{
				case DisplayModel.SCD222:
					return new DisplayCommandBuilder();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		/// <summary>
		/// MCS10 plays stored melodies (sound numbers 1-255); FVP10 plays preset sounds at volumes
		/// 0-15 and takes WAV uploads.
		/// </summary>
		public static IMelodySpeakerCommandBuilder CreateMelodySpeakerCommandBuilder(MelodySpeakerModel model)
		{
			switch (model)
			{
				case MelodySpeakerModel.MCS10:
					return new MelodySoundCommand();
				case MelodySpeakerModel.FVP10:
					return new SpeakerSoundCommand();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		/// <summary>
		/// Asks whether the display is connected (Esc Rs 'B' 'A', the status beside the display's
		/// pass-through channel Esc Gs 'B' '@').
		/// </summary>
		public static IPeripheralConnectParser CreateDisplayConnectParser(DisplayModel model)
		{
			switch (model)
			{
				case DisplayModel.SCD222:
					return new StatusA1Parser();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		/// <summary>
		/// Asks the speaker for its model text; connected when it names the MCS10.
		/// </summary>
		public static IPeripheralConnectParser CreateMelodySpeakerConnectParser(MelodySpeakerModel model)
		{
			switch (model)
			{
				case MelodySpeakerModel.MCS10:
					return new ModelConnectParser();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		/// <summary>
		/// Asks whether the barcode reader is connected (Esc Rs 'B' '1', the status beside the
		/// reader's channel Esc Gs 'B' '2').
		/// </summary>
		public static IPeripheralConnectParser CreateBcrConnectParser(BcrModel model)
		{
			switch (model)
			{
				case BcrModel.POP1:
				case BcrModel.DS9208:
					return new StatusB1Parser();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		/// <summary>
		/// Reads the scanned data (Esc Gs 'B' '2'); after a successful Parse, RawBytes holds it.
		/// </summary>
		public static IRawCommandParser CreateBcrCommandParser(BcrModel model)
		{
			switch (model)
			{
				case BcrModel.POP1:
				case BcrModel.DS9208:
					return new PayloadDataParser();
				default:
					throw new System.ArgumentException(Unsupported(model), "model");
			}
		}

		private static string Unsupported(object value)
		{
			return System.String.Format("{0} is not supported.", value);
		}
	}
}
