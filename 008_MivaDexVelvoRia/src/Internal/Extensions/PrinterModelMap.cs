/*
 * Maps each PrinterModelId in the table to a printer model and one or two interface patterns, with
 * lookups in both directions. GetModel and GetFilter read a single id's entry. FindVariant goes
 * back from a model plus an observed interface set to an id. Many models appear under several ids,
 * so it narrows the table to that model's entries and picks one by interface pattern: first
 * against each primary Filter, then against each SecondaryFilter.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using System.Collections.Generic;
	using System.Linq;
	using CommandParser;
	using Enum;

	internal static class PrinterModelMap
	{
		/// <summary>
		/// Several ids share a model and differ only in their flags; mCPrint3 alone has seven. The
		/// indexer-style initializer assigns, so a repeated key would replace the earlier entry
		/// instead of throwing. One mCLabel2 entry carries a SecondaryFilter, which differs from
		/// its primary pattern only in the third flag.
		/// </summary>
		private static readonly Dictionary<PrinterModelId, PrinterEntry> Entries = new Dictionary<PrinterModelId, PrinterEntry>()
		{
			[PrinterModelId.a] = new PrinterEntry(
				StarPrinterModel.Unknown,
				new PrinterInterfaces(false, false, false, false, false, false, false, false, false, false, false, false)),

			[PrinterModelId.b] = new PrinterEntry(
				StarPrinterModel.mCLabel2,
				new PrinterInterfaces(true, false, false, true, false, false, false, true, true, true, false, true),
				new PrinterInterfaces(true, false, true, true, false, false, false, true, true, true, false, true)),

			[PrinterModelId.c] = new PrinterEntry(
				StarPrinterModel.mCLabel2,
				new PrinterInterfaces(false, false, false, true, false, false, false, true, true, true, false, false)),

			[PrinterModelId.d] = new PrinterEntry(
				StarPrinterModel.mCLabel3,
				new PrinterInterfaces(true, false, false, true, false, false, false, true, true, true, false, false)),

			[PrinterModelId.e] = new PrinterEntry(
				StarPrinterModel.mCLabel3,
				new PrinterInterfaces(false, false, false, true, false, false, false, true, true, true, false, false)),

			[PrinterModelId.f] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(true, false, false, true, true, false, true, false, false, false, false, false)),

			[PrinterModelId.g] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(false, false, false, true, true, false, true, false, false, false, false, false)),

			[PrinterModelId.h] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(false, true, false, true, false, false, false, true, false, false, false, false)),

			[PrinterModelId.i] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(false, false, false, true, false, false, false, true, false, false, false, false)),

			[PrinterModelId.k] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(true, false, false, true, false, false, false, true, true, true, false, false)),

			[PrinterModelId.j] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(false, false, false, true, false, false, false, true, true, true, false, false)),

			[PrinterModelId.l] = new PrinterEntry(
				StarPrinterModel.mCPrint3,
				new PrinterInterfaces(false, false, false, true, false, false, true, false, false, false, false, false)),

			[PrinterModelId.m] = new PrinterEntry(
				StarPrinterModel.mCPrint2,
				new PrinterInterfaces(true, false, false, true, true, false, true, false, false, false, false, false)),

			[PrinterModelId.n] = new PrinterEntry(
				StarPrinterModel.mCPrint2,
				new PrinterInterfaces(true, false, false, true, false, false, true, false, false, false, false, false)),

			[PrinterModelId.o] = new PrinterEntry(
				StarPrinterModel.mCPrint2,
				new PrinterInterfaces(false, false, false, true, false, false, true, false, false, false, false, false)),

			[PrinterModelId.p] = new PrinterEntry(
				StarPrinterModel.mPOP,
				new PrinterInterfaces(true, false, false, false, false, false, true, false, false, false, false, false)),

			[PrinterModelId.q] = new PrinterEntry(
				StarPrinterModel.mPOP,
				new PrinterInterfaces(false, false, false, false, false, false, true, false, true, false, false, false)),

			[PrinterModelId.r] = new PrinterEntry(
				StarPrinterModel.mPOP,
				new PrinterInterfaces(true, false, false, false, false, false, true, false, true, true, false, false)),

			[PrinterModelId.s] = new PrinterEntry(
				StarPrinterModel.TSP100IV,
				new PrinterInterfaces(false, false, false, true, false, true, false, true, false, false, false, false)),

			[PrinterModelId.t] = new PrinterEntry(
				StarPrinterModel.TSP100IV_SK,
				new PrinterInterfaces(false, false, false, true, false, true, false, true, false, false, false, false)),

			[PrinterModelId.u] = new PrinterEntry(
				StarPrinterModel.TSP100IV,
				new PrinterInterfaces(true, false, false, true, false, true, false, true, false, false, false, true)),

			[PrinterModelId.v] = new PrinterEntry(
				StarPrinterModel.TSP100IV_SK,
				new PrinterInterfaces(true, false, false, true, false, true, false, true, false, false, false, true)),

			[PrinterModelId.w] = new PrinterEntry(
				StarPrinterModel.TSP100IIILAN,
				new PrinterInterfaces(false, false, false, true, false, false, false, false, false, false, false, false)),

			[PrinterModelId.x] = new PrinterEntry(
				StarPrinterModel.TSP100IIIW,
				new PrinterInterfaces(false, false, false, false, false, false, false, false, false, false, false, true)),

			[PrinterModelId.y] = new PrinterEntry(
				StarPrinterModel.TSP100IIIBI,
				new PrinterInterfaces(true, false, false, false, false, false, false, false, false, false, false, false)),

			[PrinterModelId.z] = new PrinterEntry(
				StarPrinterModel.TSP100IIIU,
				new PrinterInterfaces(false, false, false, false, true, false, true, false, false, false, false, false)),

			[PrinterModelId.aa] = new PrinterEntry(
				StarPrinterModel.BSC10II,
				new PrinterInterfaces(false, false, false, true, false, true, false, true, false, false, false, false)),

			[PrinterModelId.ab] = new PrinterEntry(
				StarPrinterModel.BSC10II,
				new PrinterInterfaces(false, false, false, false, false, false, false, true, false, false, false, false)),

			[PrinterModelId.ac] = new PrinterEntry(
				StarPrinterModel.mCConnectDrawer,
				new PrinterInterfaces(false, false, true, true, false, false, false, false, false, false, true, true))
		};

		/// <summary>
		/// The indexer throws KeyNotFoundException for an id with no entry instead of returning a
		/// default.
		/// </summary>
		public static StarPrinterModel GetModel(this PrinterModelId value) => Entries[value].Model;

		/// <summary>
		/// Only the primary pattern is returned, never the SecondaryFilter.
		/// </summary>
		public static PrinterInterfaces GetFilter(this PrinterModelId value) => Entries[value].Filter;

		public static PrinterModelId FindVariant(StarPrinterModel printerModel, PrinterInterfaces communicationFunction)
		{
			var emulations = PrinterModelMap.Entries.Where(
				x =>
					x.Value.Model == printerModel).ToList();

			// With a single candidate the interfaces aren't checked at all: TSP100IIIU has one
			// entry, so its id comes back whatever communicationFunction holds.
			if (emulations.Count == 1)
			{
				return emulations.First().Key;
			}

			// When several candidates match, the first in dictionary enumeration order wins. A
			// model absent from the table leaves the list empty, and nothing matches.
			var emulationStarRaw = emulations.FirstOrDefault(x => x.Value.Filter.Matches(communicationFunction));

			// A miss yields default(KeyValuePair), with a default key and a null Value. Every
			// table entry has a non-null Value, so the value-type comparison tells a miss from a
			// real match.
			if (emulationStarRaw.Equals(default(KeyValuePair<PrinterModelId, PrinterEntry>)))
			{
				// Entries without a SecondaryFilter evaluate to false through ?. and ??, so they
				// are skipped rather than throwing.
				emulationStarRaw = emulations.FirstOrDefault(x => x.Value.SecondaryFilter?.Matches(communicationFunction) ?? false);
			}

			// If both passes miss, this is default(PrinterModelId), the enum's zero value, and no
			// error is raised.
			return emulationStarRaw.Key;
		}
	}
}
