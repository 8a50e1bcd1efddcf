// Stand-in for a receipt/label printer (the device this machine lacks): run it, then the parts' programs,
// whose MivaDex.StarIO stand-in connects to it. Settings: see HANDLERS.md.
using System;
using System.Threading;

namespace StandInPrinter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                using (var printer = new Printer(new Options(args)))
                {
                    printer.Start();
                    Console.WriteLine("Stand-in printer {0} firmware {1} listening on {2}:{3}", printer.State.ModelName, printer.State.FirmwareVersion, printer.Address, printer.Port);
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
