/*
 * Chooses the printer channel for a port by its emulation. StarLine, StarDot, StarGraphic and
 * StarPRNT share PrinterSession, StarCD5 gets Cd5Printer, and the two ESC/POS variants each get
 * their own type. Every channel receives the model's auto-cutter flag and its mobile flag as its
 * two constructor flags, in that order.
 */
namespace MivaDex.VelvoRia.Internal.PrinterControl
{
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.PrinterPort;

    internal class PrinterEmulationFactory
    {
        public static PrinterControlChannel CreateEmulation(PrinterPortConnection port, StarPrinterModel printerModel)
        {
            PrinterControlChannel printerInstance = null;

            switch (port.Emulation)
            {
                case StarPrinterEmulation.StarLine:
                    printerInstance = new PrinterSession(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.StarDot:
                    printerInstance = new PrinterSession(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.StarGraphic:
                    printerInstance = new PrinterSession(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.StarPRNT:
                    printerInstance = new PrinterSession(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.StarCD5:
                    // Through the Cd5Printer constructor, the auto-cutter flag becomes
                    // SupportsModel and the mobile flag becomes SupportsExtended, which gate the
                    // spooling and configuration methods of PrinterCommandBase.
                    printerInstance = new Cd5Printer(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.EscPos:
                    printerInstance = new PrinterControlSession(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                case StarPrinterEmulation.EscPosMobile:
                    printerInstance = new PrinterPortControl(port, printerModel.HasAutoCutter(), printerModel.IsMobile());
                    break;

                default:
                    printerInstance = null;
                    break;
            }

            // Every listed case assigns a new instance, so this branch is reached only for an
            // emulation with no case. It logs and throws an unknown-state error instead of
            // returning null.
            if (printerInstance == null)
            {
                var e = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterEmulationFactory), 30));
                LogHelper.Create(typeof(PrinterEmulationFactory), 31).Log(() => LogHelper.Error(e));
                throw e;
            }

            return printerInstance;
        }
    }
}
