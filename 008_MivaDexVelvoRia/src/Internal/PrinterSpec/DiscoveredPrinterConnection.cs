/*
 * Works out the model and emulation of a printer reached over a USB port, and stores them in the
 * properties inherited from the base detector. If the port already holds a printer object, the
 * model is read from that object and the emulation follows from the model. Otherwise a discovery
 * run is started, and its found-printer events are matched by USB port number. The detected
 * information of the matching printer is then copied.
 */
namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    using System.Threading.Tasks;
    using MivaDex.VelvoRia.Internal.Extensions;
    using MivaDex.VelvoRia.Internal.Log;
    using MivaDex.VelvoRia.Internal.NoEncryption;
    using MivaDex.VelvoRia.Internal.RawPort;
    using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;

    internal class DiscoveredPrinterConnection : PrinterDetectorBase
    {
        public DiscoveredPrinterConnection(RawPort2 a)
            : base(a)
        {
        }

        protected override Task DetectModelAsync(RawPort2 a, int b)
        {
            // Only UsbPort is handled here; any other port type is logged and rejected as an
            // unexpected state.
            if (!(a is UsbPort))
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 20));
                LogHelper.Create(this, 21).Log(() => LogHelper.Error(exception));
                throw exception;
            }

            // Detection can block while polling, so it runs on a thread-pool task and the awaiting
            // caller is not held up.
            return Task.Run(() => this.DetectModelCore((UsbPort)a, b));
        }

        private void DetectModelCore(UsbPort a, int b)
        {
            if (a.Printer != null)
            {
                this.ModelDetectionInformation = PrinterModelProfile.DetectModel(a.Printer);
                this.Emulation = this.ModelDetectionInformation.Model.GetEmulation();
            }
            else
            {
                StarPrinter findPrinter = null;
                var is_finished = false;
                // b is the timeout value passed down from EnsureDetectedAsync, used here as the
                // discovery time.
                var stopper = new PrinterDiscovery { DiscoveryTime = b };
                stopper.PrinterFound2 += (s, e) =>
                {
                    if (a.Printer.PortNumber == e.Printer.Information.UsbPrinterInformation.PortNumber)
                    {
                        findPrinter = e.Printer;
                        // The first printer whose port number matches ends the discovery, so later
                        // events are not awaited.
                        stopper.StopDiscovery();
                    }
                };
                stopper.Started += (s, e) => is_finished = true;
                stopper.StartDiscovery();
                // Polls every 10 ms until the Started handler sets the flag; the handler may run
                // on another thread.
                while (!is_finished)
                {
                    Task.Delay(10).WaitSync();
                }

                // If no printer matched, DeviceNotFound is raised and both stored results keep
                // their previous values.
                if (findPrinter == null)
                {
                    var exception = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                    LogHelper.Create(this, 74).Log(() => LogHelper.Error(exception));
                    throw exception;
                }

                this.ModelDetectionInformation = findPrinter.Information.ModelDetectionInformation;
                this.Emulation = findPrinter.Information.Emulation;
            }
        }
    }
}
