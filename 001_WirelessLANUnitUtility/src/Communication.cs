/*
 * Sends one byte buffer to the printer: it sets the open timeout, opens the connection, writes
 * with the same 10000 timeout, then closes. The close sits in a finally, so it runs even when the
 * write fails.
 */
using MivaDex.VelvoRia;
using System;
using System.Threading.Tasks;

namespace WirelessLANUnitUtility
{
    class Communication
    {
        private StarPrinter Printer { get; set; }
        public Communication(StarPrinter starPrinter)
        {
            Printer = starPrinter;
        }
        public async Task sendtoPrinterAsync(byte[] data)
        {
            // Any exception from opening, writing or closing is caught here and is not passed to
            // the awaiting caller.
            try
            {
                Int32 timeout = 10000;
                Printer.OpenTimeout = timeout;
                await Printer.OpenAsync();
                try
                {
                    await Printer.WriteAsync(data, timeout);
                }
                finally
                {
                    await Printer.CloseAsync();
                }
            }
            catch
            {

            }

        }


    }
}
