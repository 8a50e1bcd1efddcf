/*
 * Finds the model and emulation of a printer on a USB port and stores them in the inherited
 * ModelDetectionInformation and Emulation properties. DetectModelAsync accepts only UsbPort2,
 * logging and throwing an unknown-state exception for any other port, and runs DetectUsbPrinter on
 * the thread pool. DetectUsbPrinter uses the printer already attached to the port when there is
 * one. Otherwise it runs a printer discovery, blocks until it ends and keeps the printer whose USB
 * port number matches.
 */
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class DiscoveryPrinterDetector : PrinterDetectorBase
    {
        public DiscoveryPrinterDetector(RawPort2 port) : base(port)
        {
        }

        protected override Task DetectModelAsync(RawPort2 port, int timeout)
        {
            if (port is UsbPort2)
            {
                // Task.Run keeps the blocking poll loop in DetectUsbPrinter off the caller's
                // thread.
                return Task.Run(() => DetectUsbPrinter((UsbPort2)port, timeout));
            }

            var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 21));
            LogHelper.Create(this, 22).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        private void DetectUsbPrinter(UsbPort2 port, int timeout)
        {
            if (port.Printer != null)
            {
                ModelDetectionInformation = PrinterModelProfile.DetectModel(port.Printer);
                Emulation = PrinterSpecExtensions.GetEmulation(ModelDetectionInformation.Model);
                return;
            }
            StarPrinter foundPrinter = null;
            bool finished = false;
            // DiscoveryTime takes the same timeout value the caller passed in.
            var discovery = new PrinterDiscovery { DiscoveryTime = timeout };
            discovery.PrinterFound2 += (sender, e) =>
             {
                 if (port.Printer.PortNumber == e.Printer.Information.UsbPrinterInformation.PortNumber)
                 {
                     foundPrinter = e.Printer;
                     // Stopping here ends discovery early once the matching printer is seen.
                     discovery.StopDiscovery();
                 }
             };
            // Started stores the DiscoveryFinished handlers, so the loop ends when discovery ends.
            discovery.Started += (sender, e) =>
             {
                 finished = true;
             };
            discovery.StartDiscovery();
            // Polls every 10 ms and blocks this thread until the Started handler sets finished.
            while (!finished)
            {
                Extensions.TaskExtensions.WaitSync(Task.Delay(10));
            }
            // A discovery that ended without a port-number match is reported as DeviceNotFound.
            if (foundPrinter == null)
            {
                var exception = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                LogHelper.Create(this, 74).Log(() => LogHelper.Error(exception));
                throw exception;
            }
            ModelDetectionInformation = foundPrinter.Information.ModelDetectionInformation;
            Emulation = foundPrinter.Information.Emulation;
        }
    }
}
