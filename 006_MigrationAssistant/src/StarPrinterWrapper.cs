using MivaDex.StarIO;

namespace MigrationAssistant
{
    /// <summary>
    /// A print queue's printer, reached through the StarIO port of the queue ("usbprn:&lt;queue&gt;").
    /// </summary>
    class StarPrinterWrapper
    {
        private readonly string portName;
        private IPort port;

        public StarPrinterWrapper(string queueName)
        {
            portName = "usbprn:" + queueName;
        }

        public void OpenPort(int timeoutMs)
        {
            port = Factory.I.GetPort(portName, "", timeoutMs);
        }

        public StarPrinterStatus GetPrinterStatus()
        {
            return port.GetParsedStatus();
        }

        /// <summary>Returns the number of bytes the printer took.</summary>
        public ulong Write(byte[] data)
        {
            return port.WritePort(data, 0, (uint)data.Length);
        }

        public void Close()
        {
            Factory.I.ReleasePort(port);
            port = null;
        }
    }
}
