/*
 * Holds a model together with the interface pattern that identifies it and an optional second
 * pattern used as a fallback match.
 */
namespace MivaDex.VelvoRia.Internal.Extensions
{
	using MivaDex.VelvoRia.Internal.CommandParser;

	internal class PrinterEntry
	{
		/// <summary>
		/// The all-false default is replaced by the constructor's filter argument, which may be
		/// null.
		/// </summary>
		private PrinterInterfaces _defaultFilter = new PrinterInterfaces(false, false, false, false, false, false, false, false, false, false, false, false);

		public StarPrinterModel Model { get; set; }

		public PrinterInterfaces Filter
		{
			get => this._defaultFilter;
			set => this._defaultFilter = value;
		}

		public PrinterInterfaces SecondaryFilter { get; set; }

		public PrinterEntry(StarPrinterModel model, PrinterInterfaces filter, PrinterInterfaces secondaryFilter = null)
		{
			this.Model           = model;
			this.Filter          = filter;
			this.SecondaryFilter = secondaryFilter;
		}
	}
}
