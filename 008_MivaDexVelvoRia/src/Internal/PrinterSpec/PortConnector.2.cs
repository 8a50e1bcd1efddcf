/*
 * Finds the model and emulation of a network printer and stores them in ModelDetectionInformation
 * and Emulation. Data from the port's NicInformation is used when it is present. Otherwise a
 * network discovery is run on the port identifier. Any other port type is logged and raised as
 * VelvoRiaUnknownException.
 */
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class PortConnector : PrinterDetectorBase
    {
        public PortConnector(RawPort2 port) : base(port)
        {
        }

        protected override async Task DetectModelAsync(RawPort2 port, int timeout)
        {
            // Only NetworkRawPort is handled here.
            if (port is NetworkRawPort)
            {
                await ConfirmConnectionAsync((NetworkRawPort)port, timeout).ConfigureAwait(false);
            }
            else
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 21));
                LogHelper.Create(this, 22).Log(() => LogHelper.Error(exception));
                throw exception;
            }
        }

        private async Task ConfirmConnectionAsync(NetworkRawPort port, int timeout)
        {
            StarPrinter printer;
            // With NIC data present, the model is first taken from the device model. If that model
            // is supported, it is replaced by the result of the extended model name lookup.
            if (port.NicInformation != null)
            {
                this.ModelDetectionInformation = PrinterModelProfile.DetectModelByDeviceModel(port.NicInformation);
                if (this.ModelDetectionInformation.Model.IsSupported())
                {
                    this.ModelDetectionInformation = PrinterModelProfile.DetectModelByExModelName(port.NicInformation);
                }
                // The emulation always follows the model finally kept, not the first lookup.
                this.Emulation = this.ModelDetectionInformation.Model.GetEmulation();
            }
            else
            {
                // Without NIC data, discovery is given a one-element list holding this port's
                // identifier and the same timeout. Both the detection information and the
                // emulation come from the printer it returns.
                printer = await NetworkDiscovery.DiscoverAsync(new List<string>
                {
                    port.Identifier
                }, timeout).ConfigureAwait(false);
                this.ModelDetectionInformation = printer.Information.ModelDetectionInformation;
                this.Emulation    = printer.Information.Model.GetEmulation();
            }
        }
    }
}
