// Stand-in for the maker's MivaDex.VelvoRiaHelpers.StarPrinterWrapper (not in the tree): hands each call on
// to 008's MivaDex.VelvoRia.StarPrinter.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaDex.VelvoRia;

namespace MivaDex.VelvoRiaHelpers.StarPrinterWrapper
{
    public interface IStarPrinterWrapper
    {
        Task<StarPrinterStatus> GetStatusAsync();

        /// <summary>The configuration document (JSON); password may be null.</summary>
        Task<string> GetStarConfigurationAsync(string password, int timeoutMs);

        Task SetStarConfigurationAsync(string json, int timeoutMs);

        /// <summary>Completes once the printer answers again after a reset; throws after timeoutMs.</summary>
        Task WaitForReconnection(int timeoutMs);
    }

    public interface IFactory
    {
        IStarPrinterWrapper New_StarPrinterWrapper(string portName);
    }

    public class Factory : IFactory
    {
        public static IFactory I = new Factory();

        private Factory()
        {
        }

        public IStarPrinterWrapper New_StarPrinterWrapper(string portName)
        {
            return new StarPrinterWrapper(portName);
        }
    }

    /// <summary>
    /// The port name's prefix picks 008's interface (TCP: → Lan, BT: → Bluetooth, USBPRN:/USBCDC: → Usb)
    /// and the rest is the identifier. Like the MivaDex.StarIO stand-in, every port name goes to the
    /// stand-in printer over LAN while STANDIN_PRINTER ("host:port") is set, without auto switch (008's
    /// LAN port is fixed: a port other than 9100 is refused). 008's LAN look-up is pointed at loopback
    /// (VELVORIA_LAN_ADAPTERS) unless that is set already. Each call opens a StarPrinter, makes the
    /// same-named call and closes it.
    /// </summary>
    internal class StarPrinterWrapper : IStarPrinterWrapper
    {
        private readonly StarConnectionSettings settings;

        public StarPrinterWrapper(string portName)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELVORIA_LAN_ADAPTERS")))
            {
                Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
            }
            string standIn = Environment.GetEnvironmentVariable("STANDIN_PRINTER");
            int colon = portName.IndexOf(':');
            string prefix = colon < 0 ? "" : portName.Substring(0, colon).ToUpperInvariant();
            string identifier = portName.Substring(colon + 1);
            InterfaceType type = prefix == "TCP" ? InterfaceType.Lan : prefix == "BT" ? InterfaceType.Bluetooth : InterfaceType.Usb;
            if (!string.IsNullOrEmpty(standIn))
            {
                string[] address = standIn.Split(':');
                if (address.Length > 1 && address[1] != "9100")
                {
                    throw new InvalidOperationException("STANDIN_PRINTER=" + standIn + ": 008 reaches a LAN printer on port 9100 only; run the stand-in printer there.");
                }
                type = InterfaceType.Lan;
                identifier = address[0];
            }
            settings = new StarConnectionSettings(type, identifier, string.IsNullOrEmpty(standIn));
        }

        private async Task<T> WithPrinterAsync<T>(int timeoutMs, Func<StarPrinter, Task<T>> call)
        {
            var printer = new StarPrinter(settings);
            if (timeoutMs > 0) { printer.StarConfigurationTimeout = timeoutMs; }
            await printer.OpenAsync().ConfigureAwait(false);
            try
            {
                return await call(printer).ConfigureAwait(false);
            }
            finally
            {
                await printer.CloseAsync().ConfigureAwait(false);
            }
        }

        public Task<StarPrinterStatus> GetStatusAsync()
        {
            return WithPrinterAsync(0, p => p.GetStatusAsync());
        }

        public Task<string> GetStarConfigurationAsync(string password, int timeoutMs)
        {
            return WithPrinterAsync(timeoutMs, p => p.GetStarConfigurationAsync(password));
        }

        public Task SetStarConfigurationAsync(string json, int timeoutMs)
        {
            return WithPrinterAsync(timeoutMs, p => p.SetStarConfigurationAsync(json));
        }

        public async Task WaitForReconnection(int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    await GetStatusAsync().ConfigureAwait(false);
                    return;
                }
                catch (VelvoRiaException)
                {
                    if (watch.ElapsedMilliseconds > timeoutMs) { throw; }
                }
                await Task.Delay(500).ConfigureAwait(false);
            }
        }
    }
}
