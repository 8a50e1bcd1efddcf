// Stand-in for the maker's MivaDex.VelvoRiaHelpers.StarPrinterWrapper (not in the tree). It is meant
// to hand on to 008's MivaDex.VelvoRia.StarPrinter, which does not build yet: until it does, every
// call throws NotSupportedException saying so.
using System;
using System.Threading.Tasks;

namespace MivaDex.VelvoRiaHelpers.StarPrinterWrapper
{
    /// <summary>Status as the callers read it (008's StarPrinterStatus.HasError once handed on).</summary>
    public class PrinterStatus
    {
        public bool HasError { get; set; }
    }

    public interface IStarPrinterWrapper
    {
        Task<PrinterStatus> GetStatusAsync();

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
    /// Hand-on plan, once 008 builds: the port name's prefix picks 008's InterfaceType
    /// (TCP: → Lan, BT: → Bluetooth, USBPRN:/USBCDC: → Usb) and the rest is the identifier;
    /// each call opens a StarPrinter(new StarConnectionSettings(type, identifier)), sets
    /// StarConfigurationTimeout from timeoutMs, calls the same-named method and closes it;
    /// WaitForReconnection retries OpenAsync + GetStatusAsync every 500 ms until timeoutMs.
    /// </summary>
    internal class StarPrinterWrapper : IStarPrinterWrapper
    {
        private readonly string portName;

        public StarPrinterWrapper(string portName)
        {
            this.portName = portName;
        }

        private Exception NotAvailable()
        {
            return new NotSupportedException("MivaDex.VelvoRiaHelpers: the configuration-document path (port " + portName + ") is not available until 008_MivaDexVelvoRia builds.");
        }

        public Task<PrinterStatus> GetStatusAsync()
        {
            throw NotAvailable();
        }

        public Task<string> GetStarConfigurationAsync(string password, int timeoutMs)
        {
            throw NotAvailable();
        }

        public Task SetStarConfigurationAsync(string json, int timeoutMs)
        {
            throw NotAvailable();
        }

        public Task WaitForReconnection(int timeoutMs)
        {
            throw NotAvailable();
        }
    }
}
