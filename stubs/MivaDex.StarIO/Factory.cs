// Stand-in for MivaDex.StarIO.Factory (the maker's port library is not in the tree).
using System;

namespace MivaDex.StarIO
{
    public interface IFactory
    {
        IPort GetPort(string portName, string portSettings, int timeoutMs);

        void ReleasePort(IPort port);
    }

    /// <summary>
    /// Every port name (TCP:..., BT:..., usbprn:..., COMn, ...) is opened as a TCP connection to
    /// the stand-in printer, whose address is the environment variable STANDIN_PRINTER
    /// ("host:port", default 127.0.0.1:9100). It is read at every GetPort.
    /// </summary>
    public class Factory : IFactory
    {
        private const string AddressVariable = "STANDIN_PRINTER";

        public static IFactory I = new Factory();

        private Factory()
        {
        }

        public IPort GetPort(string portName, string portSettings, int timeoutMs)
        {
            string address = Environment.GetEnvironmentVariable(AddressVariable);
            if (string.IsNullOrEmpty(address)) { address = "127.0.0.1:9100"; }
            int colon = address.LastIndexOf(':');
            string host = colon < 0 ? address : address.Substring(0, colon);
            int port = colon < 0 ? 9100 : int.Parse(address.Substring(colon + 1));
            return new TcpPort(portName, host, port, timeoutMs);
        }

        /// <summary>Null and a port released before are both accepted.</summary>
        public void ReleasePort(IPort port)
        {
            (port as TcpPort)?.Dispose();
        }
    }
}
