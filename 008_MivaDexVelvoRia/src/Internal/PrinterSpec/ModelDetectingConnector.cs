/*
 * Detects the printer model for a Bluetooth LE port from the peripheral name the port reports, and
 * sets the matching emulation.
 */
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;

#nullable enable

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class ModelDetectingConnector : PrinterDetectorBase
    {
        public ModelDetectingConnector(RawPort2 port)
            : base(port)
        { }

        protected override async Task DetectModelAsync(RawPort2 port, int timeout)
        {
            await Task.Run(() =>
                {
                    // Only BleRawPort is handled. Any other port logs and throws a
                    // VelvoRiaUnknownException, which surfaces through the awaited task.
                    if (!(port is BleRawPort))
                    {
                        VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                        LogHelper.Create(this, 22).Log(() => LogHelper.Error(exception));
                        throw exception;
                    }

                    BluetoothLEInformation? information = ((BleRawPort)port).BleInfo;
                    // Without BLE information neither the model nor the emulation is set, and the
                    // method still completes normally.
                    if (information is not null)
                    {
                        this.ModelDetectionInformation = PrinterModelProfile.DetectModelWithPeripheralName(information.MmodelName);
                        // Must follow the line above, since the emulation is derived from the
                        // model just detected.
                        base.Emulation = MivaDex.VelvoRia.Internal.Extensions.PrinterSpecExtensions.GetEmulation(ModelDetectionInformation.Model);
                    }
                }).ConfigureAwait(false);
        }
    }
}
