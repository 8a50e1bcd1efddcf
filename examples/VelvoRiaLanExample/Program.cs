// Example for 008 (MivaDex.VelvoRia): discover LAN printers on loopback, open the stand-in printer by its
// address, print a few bytes and a document built with the StarXpandCommand builders, read the status, read and change the USB serial number in the configuration
// document, close. Start stubs/StandInPrinter first (--model mC-Label3: a model with configuration document).
// Argument: the printer's address (default 127.0.0.1). The LAN adapters come from VELVORIA_LAN_ADAPTERS,
// set here to loopback when it is unset, so nothing is sent to any other address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.StarConfigurationFormatHelpers;
using MivaDex.VelvoRia;
using MivaDex.VelvoRia.StarXpandCommand;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELVORIA_LAN_ADAPTERS")))
        {
            Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
        }
        string address = args.Length > 0 ? args[0] : "127.0.0.1";
        try
        {
            IStarDeviceDiscoveryManager discovery = StarDeviceDiscoveryManagerFactory.Create(new[] { InterfaceType.Lan });
            var finished = new ManualResetEventSlim();
            discovery.DiscoveryTime = 2000;
            discovery.PrinterFound += (s, e) => Console.WriteLine("found: {0} {1} at {2}", e.Printer.Information.Model, e.Printer.ConnectionSettings.Identifier, e.Printer.Information.Detail.Lan.IPAddress);
            discovery.DiscoveryFinished += (s, e) => finished.Set();
            discovery.StartDiscovery();
            finished.Wait(10000);

            var printer = new StarPrinter(new StarConnectionSettings(InterfaceType.Lan, address));
            await printer.OpenAsync();
            Console.WriteLine("opened: {0} ({1})", printer.Information.Model, printer.Information.Emulation);

            byte[] data = Encoding.ASCII.GetBytes("Hello from VelvoRia\n");
            await printer.PrintAsync(data);
            Console.WriteLine("printed: {0}", BitConverter.ToString(data).Replace("-", " "));

            string document = new StarXpandCommandBuilder().AddDocument(new DocumentBuilder().AddPrinter(
                new PrinterBuilder().StyleAlignment(Alignment.Center).ActionPrintText("VelvoRia document\n").ActionCut(CutType.Partial))).GetCommand();
            await printer.PrintAsync(document);
            Console.WriteLine("printed document: {0} characters of StarXpandCommand JSON (centred text, partial cut)", document.Length);

            StarPrinterStatus status = await printer.GetStatusAsync();
            Console.WriteLine("status: error {0}, cover open {1}, paper empty {2}", status.HasError, status.CoverOpen, status.PaperEmpty);

            var json = new JsonUtil();
            Console.WriteLine("USB serial number: \"{0}\"", json.DeserializeStarConfigurationFormat(await printer.GetStarConfigurationAsync()).Configurations.First().Interface.Usb.UsbSerialNumberData);
            var change = new StarConfigurationFormat { Configurations = new List<Configurations> { new Configurations { Interface = new Interface { Usb = new Usb { UsbSerialNumberData = "EX-0001" } } } } };
            Console.WriteLine("set USB serial number \"EX-0001\": {0}", await printer.SetStarConfigurationAsync(json.SerializeStarConfigurationFormat(change)));
            Console.WriteLine("USB serial number: \"{0}\"", json.DeserializeStarConfigurationFormat(await printer.GetStarConfigurationAsync()).Configurations.First().Interface.Usb.UsbSerialNumberData);

            await printer.CloseAsync();
            Console.WriteLine("closed");
            return 0;
        }
        catch (VelvoRiaException ex)
        {
            Console.Error.WriteLine("{0}: {1}", ex.GetType().Name, ex.Message);
            return 1;
        }
    }
}
