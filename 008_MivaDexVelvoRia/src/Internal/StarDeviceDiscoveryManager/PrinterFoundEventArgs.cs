/*
 * Carries the StarPrinter found by a discovery run to the PrinterFound2 handlers below. The
 * printer is fixed at construction, and ToString leaves formatting to ObjectFormatter.
 */
namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    using System;
    using MivaDex.VelvoRia.Internal.Util;

    internal class PrinterFoundEventArgs : EventArgs
    {
        readonly StarPrinter printer;

        public StarPrinter Printer
        {
            get
            {
                return printer;
            }
        }

        public PrinterFoundEventArgs(StarPrinter printer)
        {
            this.printer = printer;
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }
    }
}
