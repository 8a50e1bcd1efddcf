/*
 * Adapts a USB-connected printer to the serial raw port base by looking up its printer record from
 * the identifier. The record is fetched lazily by whichever of QueryBaudRate or OpenTransportAsync
 * runs first and then cached, and PortNames reads it to add a COM-style name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Const;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.SystemManager;

#pragma warning disable SA1503

namespace MivaDex.VelvoRia.Internal.RawPort
{
    internal partial class UsbPort : SerialRawPort
    {
        public override InterfaceType Interface => interfaceType;

        public override IEnumerable<string> PortNames
        {
            get
            {
                var identifiers = new List<string> { Identifier };

                // The extra name is the COM interface prefix plus the printer's port number, added
                // only once the record is known and its DeviceClass equals
                // PrinterConnectionType.c.
                if ((Printer != null) && (Printer.DeviceClass == PrinterConnectionType.c))
                {
                    identifiers.Add(ConnectionConstants.ComInterface + Printer.PortNumber);
                }

                return identifiers;
            }
        }

        public UsbPort(string identifier)
            : base(identifier)
        {
            interfaceType = InterfaceType.Usb;
        }

        protected override int QueryBaudRate(string deviceName)
        {
            if (Printer == null)
            {
                Printer = GetPrinter(Identifier);
            }

            // Returns the cached record's PortNumber, looking the record up by Identifier first if
            // needed.
            return Printer.PortNumber;
        }

        protected override void PrepareOpen()
        {
        }

        protected override Task OpenTransportAsync(int timeout)
        {
            if (Printer == null)
            {
                Printer = GetPrinter(Identifier);
            }

            return Task.CompletedTask;
        }

        private UsbPrinterInformation GetPrinter(string deviceName)
        {
            var printer = PrinterEnumerator.GetPrinter(deviceName);
            // A missing printer is logged and raised as not-found rather than returned as null, so
            // Printer is set whenever this returns.
            if (printer == null)
            {
                var error = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                LogHelper.Create(this, 73).Log(() => LogHelper.Error(error));
                throw error;
            }

            return printer;
        }
    }
}
