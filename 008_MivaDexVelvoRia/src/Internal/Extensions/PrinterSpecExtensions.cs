/*
 * Reads per-model properties from PrinterModelProfile.ProfilesByModel and checks ContainsKey
 * before each indexer access. Only GetModelName is strict: it logs and throws
 * VelvoRiaUnknownException when the model has no profile or the profile's Name is null. The rest
 * fall back for unknown models. Flag queries give false, GetCharacterWidth gives 0 and GetSpec
 * gives null. GetEmulation gives StarPrinterEmulation.Unknown, and GetCommandName gives the
 * VersionOneZero spooler version.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using Command;
	using Log;
	using PrinterSpec;

	internal static class PrinterSpecExtensions
	{
		public static string GetModelName(this StarPrinterModel value)
		{
			if (!PrinterModelProfile.ProfilesByModel.ContainsKey(value))
			{
				var e = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterSpecExtensions), 15));
				// The exception is passed to the logger before the throw.
				LogHelper.Create(typeof(PrinterSpecExtensions), 16).Log(() => LogHelper.Error(e));
				throw e;
			}

			var result = PrinterModelProfile.ProfilesByModel[value].Name;
			// A profile whose Name is null fails the same way, so any name returned is non-null.
			if (result == null)
			{
				var e = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterSpecExtensions), 24));
				LogHelper.Create(typeof(PrinterSpecExtensions), 25).Log(() => LogHelper.Error(e));
				throw e;
			}

			return result;
		}

		public static StarPrinterEmulation GetEmulation(this StarPrinterModel value) => !PrinterModelProfile.ProfilesByModel.ContainsKey(value) ? StarPrinterEmulation.Unknown : PrinterModelProfile.ProfilesByModel[value].Emulation;

		/// <summary>
		/// Supported means the profile exists and its UsesLegacyProtocol is set.
		/// </summary>
		public static bool IsSupported(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].UsesLegacyProtocol;

		public static string GetCommandName(this StarPrinterModel value) => !PrinterModelProfile.ProfilesByModel.ContainsKey(value) ? SpoolCommands.SpoolerVersion.VersionOneZero.Version : PrinterModelProfile.ProfilesByModel[value].FirmwareVersion;

		/// <summary>
		/// Each flag query returns exactly the profile property it reads, here IsUsbSupported, and
		/// false when the model has no profile.
		/// </summary>
		public static bool HasDisplay(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].IsUsbSupported;

		public static bool HasPaperCutter(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsPaperCut;

		public static bool HasCashDrawer(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsBitmapPrinting;

		public static bool IsNetworkCapable(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsDrawerStatus;

		public static bool HasBlackMarkSensor(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].IsEnabled;

		public static bool SupportsPartialCut(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsCashDrawer;

		public static bool SupportsCodePage(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsBlackMark;

		/// <summary>
		/// Reads the profile's PollingIntervalMs; a missing profile gives 0.
		/// </summary>
		public static int GetCharacterWidth(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) ? PrinterModelProfile.ProfilesByModel[value].PollingIntervalMs : 0;

		public static bool HasAutoCutter(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsNetworkStatus;

		public static bool IsMobile(this StarPrinterModel value) => PrinterModelProfile.ProfilesByModel.ContainsKey(value) && PrinterModelProfile.ProfilesByModel[value].SupportsMultiplePages;

		/// <summary>
		/// Unknown models give null, so callers must check the returned capabilities for null.
		/// </summary>
		public static PrinterCapabilities GetSpec(this StarPrinterModel value) => !PrinterModelProfile.ProfilesByModel.ContainsKey(value) ? null : PrinterModelProfile.ProfilesByModel[value].Capabilities;
	}
}
