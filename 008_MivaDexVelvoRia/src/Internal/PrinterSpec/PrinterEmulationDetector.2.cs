/*
 * Works out the model and emulation of a printer on a Bluetooth port. It first decides, from the
 * replies to two queries and a status request, whether the printer speaks the Star command set or
 * ESC/POS. That answer chooses how firmware information is then read. Both steps share one timeout
 * budget. Pending input is drained before each probe is written. If the firmware read gets a bad
 * response, the result is Unknown model and Unknown emulation, and no exception is raised.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.PrinterSpec
{
    internal class PrinterEmulationDetector : PrinterDetectorBase
    {
        public PrinterEmulationDetector(RawPort2 port) : base(port)
        {
        }

        /// <summary>
        /// Only BluetoothRawPort is handled; any other port type is logged and raised as
        /// VelvoRiaUnknownException.
        /// </summary>
        protected override async Task DetectModelAsync(RawPort2 port, int timeout)
        {
            if (port is BluetoothRawPort)
            {
                await ConfirmPrinterAsync((BluetoothRawPort)port, timeout).ConfigureAwait(false);
            }
            else
            {
                var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 25));
                LogHelper.Create(this, 26).Log(() => LogHelper.Error(exception));
                throw exception;
            }
        }

        /// <summary>
        /// One stopwatch spans both steps, so the second step gets only the time left over. With a
        /// 3000 ms timeout and 800 ms spent in the check, detection gets 2200 ms.
        /// </summary>
        private async Task ConfirmPrinterAsync(RawPortBase port, int timeout)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            if (await PrinterEmulationDetector.CheckIsStarAsync(port, timeout).ConfigureAwait(false))
            {
                var typeTuple = await PrinterEmulationDetector.DetectForStarAsync(port, timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
                this.ModelDetectionInformation = typeTuple.Item1;
                this.Emulation            = typeTuple.Item2;
            }
            else
            {
                var typeTuple = await PrinterEmulationDetector.DetectForEscPosAsync(port, timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
                this.ModelDetectionInformation = typeTuple.Item1;
                this.Emulation            = typeTuple.Item2;
            }
        }

        /// <summary>
        /// Tells the plain ESC/POS variant from the mobile one by the shape of the reply to a
        /// combined request. It then reads firmware information with the parser that fits that
        /// variant.
        /// </summary>
        private static async Task<Tuple<ModelDetectionInformation, StarPrinterEmulation>> DetectForEscPosAsync(
            RawPortBase port,
            int timeout)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Drains input already waiting so that leftover bytes are not read as the reply.
            await port.ReadAllAsync().ConfigureAwait(false);
            StarPrinterEmulation mode;
            List<byte> list = new List<byte>();
            // All four commands go out in one write, in this order: version request, drawer
            // command 3, drawer command 2, status request.
            list.AddRange(MiscCommands.StatusCommands.BuildVersionRequest());
            list.AddRange(MiscCommands.DrawerCutCommands.BuildDrawer(3));
            list.AddRange(MiscCommands.DrawerCutCommands.BuildDrawer(2));
            list.AddRange(MiscCommands.StatusCommands.BuildStatusRequest());
            await port.WriteAsync(list.ToArray(), timeout).ConfigureAwait(false);
            List<byte> responseBytes = new List<byte>();
            // Bytes are read one at a time, and each read is limited to the time still left.
            while (true)
            {
                byte[] array = await port.ReadExactAsync(1, timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
                responseBytes.AddRange(array);
                // If both of the first two bytes carry the Mobile flag, the printer is mobile. If
                // either lacks it, the loop reads a third byte and settles on plain EscPos.
                if (responseBytes.Count == 2 &&
                    ByteFlagExtensions.HasFlag(responseBytes[0], ResponseConstants.Mobile) &&
                    ByteFlagExtensions.HasFlag(responseBytes[1], ResponseConstants.Mobile))
                {
                    mode = StarPrinterEmulation.EscPosMobile;
                    break;
                }

                if (responseBytes.Count == 3)
                {
                    mode = StarPrinterEmulation.EscPos;
                    break;
                }

                // The timeout is checked only after a byte arrives and matches neither rule.
                if (timeout < stopWatch.ElapsedMilliseconds)
                {
                    var exception          = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));
                    var objectLogger = LogHelper.Create(typeof(PrinterEmulationDetector), 224);
                    objectLogger.Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
            ModelDetectionParser printerCommandParser;
            // Plain EscPos is read with the firmware name parser; the mobile variant is read with
            // the firmware version parser.
            switch (mode)
            {
                case StarPrinterEmulation.EscPos:
                    printerCommandParser = new FirmwareNameParser();
                    break;
                case StarPrinterEmulation.EscPosMobile:
                    printerCommandParser = new FirmwareVersionParser();
                    break;
                default:
                    printerCommandParser = null;
                    break;
            }
            if (printerCommandParser == null)
            {
                var exception          = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(PrinterEmulationDetector), 239));
                var objectLogger = LogHelper.Create(typeof(PrinterEmulationDetector), 240);
                objectLogger.Log(() => LogHelper.Error(exception));
                throw exception;
            }

            try
            {
                // The parser fills in Information during this call, and it is read once the call
                // returns.
                await CommandDispatcher.SendRawPortCommandAsync(port, printerCommandParser, timeout - (int)stopWatch.ElapsedMilliseconds, true)
                    .ConfigureAwait(false);
            }
            catch (VelvoRiaBadResponseException)
            {
                // A bad response gives Unknown model with both flags false and Unknown emulation,
                // and no exception is raised.
                return new Tuple<ModelDetectionInformation, StarPrinterEmulation>(
                    new ModelDetectionInformation(StarPrinterModel.Unknown, false, false), StarPrinterEmulation.Unknown);
            }
            return new Tuple<ModelDetectionInformation, StarPrinterEmulation>(printerCommandParser.Information, mode);
        }

        /// <summary>
        /// On a Star printer the firmware name is read directly. The emulation is derived from the
        /// detected model, not from the reply bytes.
        /// </summary>
        private static async Task<Tuple<ModelDetectionInformation, StarPrinterEmulation>> DetectForStarAsync(
            RawPortBase port,
            int timeout)
        {
            StarPrinterEmulation mode;
            FirmwareNameParser printerCommandParser = new FirmwareNameParser();
            try
            {
                await CommandDispatcher.SendRawPortCommandAsync(port, printerCommandParser, timeout, true).ConfigureAwait(false);
            }
            catch (VelvoRiaBadResponseException)
            {
                return new Tuple<ModelDetectionInformation, StarPrinterEmulation>(
                    new ModelDetectionInformation(StarPrinterModel.Unknown, false, false), StarPrinterEmulation.Unknown);
            }
            ModelDetectionInformation information = printerCommandParser.Information;
            mode         = information.Model.GetEmulation();
            return new Tuple<ModelDetectionInformation, StarPrinterEmulation>(information, mode);
        }

        /// <summary>
        /// Returns true for a Star command set printer and false for ESC/POS, deciding byte by
        /// byte. Example: bytes that complete one StarPRNT reply set its count to 1. Two later
        /// bytes that each complete a compact status reply raise the StarLine count to 2, and the
        /// method returns true.
        /// </summary>
        private static async Task<bool> CheckIsStarAsync(RawPortBase port, int timeout)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            await port.ReadAllAsync().ConfigureAwait(false);
            EmulationEnabledParser starPrintSpecCommandParser = new EmulationEnabledParser(StarPrinterEmulation.StarPRNT);
            CompactStatusParser escPosBaseCommandParser = new CompactStatusParser();
            SimpleStatusParser escPosPrintCommandParser = new SimpleStatusParser();
            List<byte> responseBytes = new List<byte>();
            // This list holds the outgoing request. The query is sent twice, so two matching
            // replies can confirm the answer.
            responseBytes
                .AddRange(MiscCommands.QueryCommands.BuildQuery());
            responseBytes.AddRange(MiscCommands.QueryCommands.BuildQuery());
            responseBytes.AddRange(MiscCommands.StatusCommands.BuildStatusRequest());
            await port.WriteAsync(responseBytes.ToArray(), timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
            List<byte> list = new List<byte>();
            int detectedCountForStarPRNT           = 0;
            int detectedCountForStarLine    = 0;
            bool result;
            while (true)
            {
                byte[] array = await port.ReadExactAsync(1, timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
                // Once one StarPRNT reply has been seen, each byte is first offered to the compact
                // status parser. A byte it does not complete falls through to StarPRNT parsing
                // below.
                if (detectedCountForStarPRNT >= 1 &&
                    escPosBaseCommandParser.Parse(array, array.Length).ReturnCode == ParseResult.Completed)
                {
                    detectedCountForStarLine++;
                    if (detectedCountForStarLine == 2)
                    {
                        result = true;
                        break;
                    }
                }
                else
                {
                    list.AddRange(array);
                    // The buffer is parsed whole each time because a reply spans several bytes. It
                    // is cleared after each completed reply so that the next reply starts fresh.
                    ParseResult2 parseResult = starPrintSpecCommandParser.Parse(list.ToArray(), list.Count);
                    if (parseResult.ReturnCode == ParseResult.Completed)
                    {
                        detectedCountForStarPRNT++;
                        if (detectedCountForStarPRNT == 2)
                        {
                            result = true;
                            break;
                        }

                        list.Clear();
                    }
                    else if (parseResult.ReturnCode != ParseResult.ContainsMoreData)
                    {
                        list.Clear();
                        if (escPosPrintCommandParser.Parse(array, array.Length).ReturnCode == ParseResult.Completed)
                        {
                            result = false;
                            break;
                        }
                        if (ExtendedStatusParser.IsValidByte(array[0]))
                        {
                            result = false;
                            break;
                        }
                        // The timeout is checked only on this path. While a StarPRNT reply is
                        // partly parsed, or compact replies are coming in, only the time limit
                        // passed to each read bounds the wait.
                        if (timeout < stopWatch.ElapsedMilliseconds)
                        {
                            var exception          = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));
                            var objectLogger = LogHelper.Create(typeof(PrinterEmulationDetector), 150);
                            objectLogger.Log(() => LogHelper.Error(exception));
                            throw exception;
                        }
                    }
                }
            }

            return result;
        }
    }
}
