/*
 * Works out the model and emulation of a printer on a Bluetooth port and stores them in the
 * inherited ModelDetectionInformation and Emulation properties. ProbeAsync accepts only
 * BluetoothRawPort and otherwise logs and throws an unknown-state exception. ConfirmPrinterAsync
 * asks for the system status byte first, and ESC/POS probing runs only when that check allows it.
 * When the check fails or ESC/POS probing returns null, Star probing runs, and DeviceNotFound is
 * thrown if that also returns null.
 */
using System;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.RawPort;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class PrinterEmulationDetector : PrinterDetectorBase
    {
        public PrinterEmulationDetector(RawPort2 port) : base(port)
        {
        }

        protected override async Task ProbeAsync(RawPort2 port, int timeout)
        {
            if (port is BluetoothRawPort)
            {
                await ConfirmPrinterAsync((BluetoothRawPort)port, timeout).ConfigureAwait(false);
            }
            else
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 25));
                LogHelper.Create(this, 26).a(() => LogHelper.Error(exception));
                throw exception;
            }
        }

        protected async Task ConfirmPrinterAsync(BluetoothRawPort port, int timeout)
        {
            // A false status skips ESC/POS probing and goes straight to Star probing.
            if (await CheckSystemStatusAsync(port, timeout).ConfigureAwait(false))
            {
                Tuple<ModelDetectionInformation, StarPrinterEmulation> escPosResult = await DetectForEscPosAsync(port, timeout).ConfigureAwait(false);

                if (escPosResult != null)
                {
                    ModelDetectionInformation = escPosResult.Item1;
                    Emulation = escPosResult.Item2;
                    return;
                }
            }

            Tuple<ModelDetectionInformation, StarPrinterEmulation> starResult = await DetectForStarAsync(port, timeout).ConfigureAwait(false);

            if (starResult == null)
            {
                var exception = new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
                LogHelper.Create(this, 74).a(() => LogHelper.Error(exception));
                throw exception;
            }

            ModelDetectionInformation = starResult.Item1;
            Emulation = starResult.Item2;
        }

        private static async Task<bool> CheckSystemStatusAsync(BluetoothRawPort port, int timeout)
        {
            // The null-conditional gives null when the port has no authentication key information,
            // and that null is passed on to the command builder.
            string randomString = port.Information.AuthenticationKeyInformation?.RandomString;

            (byte[] data, int length) command = aaq.e.buildEscPosCommandForRequestSystemStatusByte(PrinterSpecList.a.e.aqj, randomString);
            // received below holds how many bytes actually arrived, and only that count is handed
            // to the parser.
            var response = new byte[268];
            await port.Print(PortSettings.a(), new Command(ErrorThrower.CreateArray(command.data), command.length)).ConfigureAwait(false);
            int received = await port.Checked(PortSettings.a(), response, 0, response.Length, timeout).ConfigureAwait(false);
            (byte systemType, byte errorReason) = aaq.e.parseRequestSystemStatusByteSystemCode(response, received);
            // An unknown system type, or the error reason for a clearing result, means ESC/POS
            // probing should not run.
            if (systemType == SystemType.a.Unknown.NumericValue || errorReason == SystemStatusByteErrorReason.EscPosModelDetectionClearingResult.NumericValue)
            {
                return false;
            }
            // Types above Unknown's value pass outright. Otherwise the table aaq.d is indexed from
            // 32, so a type of 34 reads entry 2, and the type passes only when that entry's return
            // timing is ReturnWhenItDid.
            return systemType > SystemType.a.Unknown.NumericValue || aaq.d[systemType - 32].ReturnTiming == ReturnTiming.a.ReturnWhenItDid;
        }

        private static async Task<Tuple<ModelDetectionInformation, StarPrinterEmulation>> DetectForStarAsync(BluetoothRawPort port, int timeout)
        {
            Task[] requests = new[]
            {
                a(port, timeout, am.a),
                a(port, timeout, @as.a)
            };
            await Task.WhenAny(requests).ConfigureAwait(false);
            // A probe still running counts as not faulted, so null is returned only when both have
            // faulted by the time the first one finishes.
            bool firstSucceeded = requests[0].Status != TaskStatus.Faulted;
            bool secondSucceeded = requests[1].Status != TaskStatus.Faulted;

            if (!firstSucceeded && !secondSucceeded)
            {
                return null;
            }
            // Waits in 10 ms steps for the first probe; firstSucceeded is not reread, so a first
            // probe still running when the race ended is treated as succeeded.
            while (!requests[0].IsCompleted)
            {
                Extensions.TaskExtensions.WaitSync(Task.Delay(10));
            }
            if (!firstSucceeded)
            {
                // A faulted first probe means StarLine.
                return Tuple.Create(VelvoRiaManager.q(port, ac.b, timeout), StarPrinterEmulation.StarLine);
            }

            ModelDetectionInformation? information = null;
            StarPrinterModel? starPrinterModel;
            // A successful model read means StarPRNT; an exception is swallowed and the
            // StarGraphic or StarDotImpact choice below runs.
            try
            {
                information = VelvoRiaManager.q(port, ac.b, timeout);
                return Tuple.Create(information.Value, StarPrinterEmulation.StarPRNT);
            }
            catch (Exception)
            {
            }
            if (information != null)
            {
                return Tuple.Create(information.Value, StarPrinterEmulation.StarPRNT);
            }
            // A value from u selects StarGraphic and no value selects StarDotImpact; the model is
            // read again with q.
            starPrinterModel = VelvoRiaManager.u(port, ac.b, timeout);
            return Tuple.Create(VelvoRiaManager.q(port, ac.b, timeout), starPrinterModel.HasValue ? StarPrinterEmulation.StarGraphic : StarPrinterEmulation.StarDotImpact);
        }

        private static async Task<Tuple<ModelDetectionInformation, StarPrinterEmulation>> DetectForEscPosAsync(BluetoothRawPort port, int timeout)
        {
            ModelDetectionInformation detected;

            // The first aaq.i probe decides whether the two-probe race runs or only the lone aaq.j
            // probe further down.
            if (await aaq.i(port, timeout, ac.b, ao, false).ConfigureAwait(false))
            {
                Task<bool>[] requests = new[]
                {
                    aaq.i(port, timeout, ac.b, ao, true),
                    aaq.j(port, timeout, ac.b, ao)
                };
                await Task.WhenAny(requests).ConfigureAwait(false);
                // Here a probe that finished with false also counts as failed, while one still
                // running counts as succeeded. For example, a first probe done with false and a
                // second still running leaves secondSucceeded true.
                bool firstSucceeded = requests[0].Status != TaskStatus.Faulted && (requests[0].Status != TaskStatus.RanToCompletion || requests[0].Result);
                bool secondSucceeded = requests[1].Status != TaskStatus.Faulted && (requests[1].Status != TaskStatus.RanToCompletion || requests[1].Result);

                if (firstSucceeded || secondSucceeded)
                {
                    while (!requests[0].IsCompleted)
                    {
                        Extensions.TaskExtensions.WaitSync(Task.Delay(10));
                    }
                    // firstSucceeded is the snapshot from the race and is not reread after the
                    // wait.
                    if (firstSucceeded)
                    {
                        return Tuple.Create(VelvoRiaManager.q(port, ac.b, timeout), StarPrinterEmulation.StarLine);
                    }

                    ModelDetectionInformation? information = null;
                    StarPrinterModel? starPrinterModel;
                    try
                    {
                        information = VelvoRiaManager.q(port, ac.b, timeout);
                        return Tuple.Create(information.Value, StarPrinterEmulation.StarLine);
                    }
                    catch (Exception)
                    {
                    }
                    if (information != null)
                    {
                        return Tuple.Create(information.Value, StarPrinterEmulation.StarPRNT);
                    }
                    // No value from u means StarDotImpact. A value selects StarGraphic, and its
                    // MeasurementModels entry decides whether the model is read with the extra
                    // true argument.
                    starPrinterModel = VelvoRiaManager.u(port, ac.b, timeout);
                    if (!starPrinterModel.HasValue)
                    {
                        return Tuple.Create(VelvoRiaManager.q(port, ac.b, timeout), StarPrinterEmulation.StarDotImpact);
                    }
                    return Tuple.Create(await VelvoRiaManager.MeasurementModels[starPrinterModel.Value] ? VelvoRiaManager.q(port, ac.b, timeout, true) : VelvoRiaManager.q(port, ac.b, timeout), StarPrinterEmulation.StarGraphic);
                }

                // Both raced probes failed, so the printer is taken as plain EscPos. A
                // VelvoRiaException while reading the model is logged and turns into null, which
                // sends the caller to Star probing.
                try
                {
                    detected = VelvoRiaManager.q(port, ac.b, timeout);
                }
                catch (VelvoRiaException exception)
                {
                    LogHelper.Create(typeof(PrinterEmulationDetector), 65).a(() => LogHelper.Error(exception));
                    return null;
                }
                return Tuple.Create(detected, StarPrinterEmulation.EscPos);
            }

            // With the first probe false, a lone aaq.j probe is tried; any exception while reading
            // the model is swallowed and ends in null.
            if (await aaq.j(port, timeout, ac.b, PortCommunicationMode.a.Unknown).ConfigureAwait(false))
            {
                try
                {
                    detected = VelvoRiaManager.q(port, ac.b, timeout);
                    return Tuple.Create(detected, await VelvoRiaManager.MeasurementModels[detected.Model] ? StarPrinterEmulation.EscPosMobilePOS : StarPrinterEmulation.EscPos);
                }
                catch (Exception)
                {
                }
            }
            // Null makes ConfirmPrinterAsync fall back to Star probing.
            return null;
        }
    }
}
