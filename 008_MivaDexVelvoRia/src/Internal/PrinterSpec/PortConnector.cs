/*
 * Works out the model and emulation of a printer on a TCP port by sending probes, and stores the
 * outcome in the inherited ModelDetectionInformation and Emulation properties. ProbeAsync accepts
 * only TcpPort; any other port is logged and rejected with an unknown-state exception.
 * ConfirmConnectionAsync runs a first aaq.i probe and races two more probes when it succeeds.
 * Failing that, it tries a lone aaq.j probe and then settles on a plain EscPos result.
 */
using MivaDex.VelvoRia.Internal.RawPort;
using System;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class PortConnector : PrinterDetectorBase
    {
        public PortConnector(RawPort2 port) : base(port)
        {
        }

        protected override async Task ProbeAsync(RawPort2 port, int timeout)
        {
            if (port is TcpPort)
            {
                await ConfirmConnectionAsync((TcpPort)port, timeout).ConfigureAwait(false);
            }
            else
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 21));
                LogHelper.Create(this, 22).a(() => LogHelper.Error(exception));
                throw exception;
            }
        }

        private async Task ConfirmConnectionAsync(TcpPort port, int timeout)
        {
            if (await aaq.i(port, timeout, ac.b, this.ao, false).ConfigureAwait(false))
            {
                Task[] requests = new[]
                {
                    aaq.i(port, timeout, ac.b, this.ao, true),
                    aaq.j(port, timeout, ac.b, this.ao)
                };
                await Task.WhenAny(requests).ConfigureAwait(false);
                // A probe still running counts as not faulted, so this check fails only when both
                // probes have faulted by the time the first one finishes.
                bool firstSucceeded = requests[0].Status != TaskStatus.Faulted;
                bool secondSucceeded = requests[1].Status != TaskStatus.Faulted;

                if (firstSucceeded || secondSucceeded)
                {
                    // Blocks in 10 ms steps until the first probe ends, since its outcome picks
                    // the branch below; the flag is then read again.
                    while (!requests[0].IsCompleted)
                    {
                        Extensions.TaskExtensions.WaitSync(Task.Delay(10));
                    }
                    firstSucceeded = requests[0].Status != TaskStatus.Faulted;
                    if (firstSucceeded)
                    {
                        ModelDetectionInformation = VelvoRiaManager.q(port, ac.cp, timeout);
                        Emulation = StarPrinterEmulation.EscPos;
                        // When the awaited MeasurementModels entry for the detected model is true,
                        // EscPosMobilePOS replaces the EscPos default.
                        Emulation = await VelvoRiaManager.MeasurementModels[ModelDetectionInformation.Model] ? StarPrinterEmulation.EscPosMobilePOS : StarPrinterEmulation.EscPos;
                        return;
                    }

                    ModelDetectionInformation = VelvoRiaManager.q(port, ac.b, timeout, true);
                    Emulation = StarPrinterEmulation.EscPos;
                    return;
                }
            }

            if (await aaq.j(port, timeout, ac.b, this.ao).ConfigureAwait(false))
            {
                ModelDetectionInformation = VelvoRiaManager.q(port, ac.b, timeout);
                Emulation = StarPrinterEmulation.EscPos;
                Emulation = await VelvoRiaManager.MeasurementModels[ModelDetectionInformation.Model] ? StarPrinterEmulation.EscPosMobilePOS : StarPrinterEmulation.EscPos;
                return;
            }

            // No probe path confirmed the printer, so the model is read with the extra true
            // argument and EscPos is assumed.
            ModelDetectionInformation = VelvoRiaManager.q(port, ac.b, timeout, true);
            Emulation = StarPrinterEmulation.EscPos;
        }
    }
}
