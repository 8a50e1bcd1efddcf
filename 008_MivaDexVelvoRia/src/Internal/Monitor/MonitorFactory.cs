/*
 * Builds the per-feature monitors for a printer, returning null instead of a monitor when the
 * inputs do not allow one.
 */
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal class MonitorFactory
    {
        internal static StatusNotifier CreatePrinterLink(MivaDex.VelvoRia.Delegate.PrinterDelegate callback, StarPrinter printer)
        {
            // PrinterMonitor stores a null result as it is, so passing a null callback clears that
            // link.
            if (callback is null || printer is null)
            {
                return null;
            }

            return new StatusNotifier(callback, printer);
        }

        internal static DrawerMonitor CreateDrawerLink(MivaDex.VelvoRia.Delegate.DrawerDelegate callback, StarPrinter printer)
        {
            if (callback is null || printer is null)
            {
                return null;
            }

            return new DrawerMonitor(callback, printer);
        }

        internal static InputDeviceMonitor CreateInputDeviceLink(MivaDex.VelvoRia.Delegate.InputDeviceDelegate callback, StarPrinter printer)
        {
            // Besides a callback and a printer, this needs printer.Information and a model for
            // which PrinterSpecExtensions.HasCashDrawer is true. Information is checked first, so
            // Model is never read from null.
            if (callback is null || printer is null || printer.Information is null || PrinterSpecExtensions.HasCashDrawer(printer.Information.Model) == false)
            {
                return null;
            }

            return new InputDeviceMonitor(callback, printer);
        }

        internal static DisplayMonitor CreateDisplayLink(MivaDex.VelvoRia.Delegate.DisplayDelegate callback, StarPrinter printer)
        {
            // Same model check as the input-device link.
            if (callback is null || printer is null || printer.Information is null || PrinterSpecExtensions.HasCashDrawer(printer.Information.Model) == false)
            {
                return null;
            }

            return new DisplayMonitor(callback, printer);
        }
    }
}
