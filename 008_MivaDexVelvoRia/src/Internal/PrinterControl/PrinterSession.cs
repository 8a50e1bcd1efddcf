/*
 * Drives one printer connection through the steps around a print job and the spooler and
 * configuration requests. WaitBeforeSend polls device status until it is idle and then re-enables
 * print mode. WaitAfterSend polls until the status shows completion, and ResetPortAsync and
 * ClearInputAsync send a switch command, the second one then discarding input until the line goes
 * quiet. The spool and configuration members share one exchange: a parser object supplies the
 * request bytes, which are written to the shared Port, and every read is added to one growing
 * buffer that is parsed again until the parser reports Success or Failure or the deadline passes.
 * Each method starts its own Stopwatch and gives every port call only the budget still left, so
 * one timeout covers the whole exchange and failures are logged and thrown as VelvoRia exceptions,
 * many with numeric ErrorCode values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.Spooler;
using MivaDex.VelvoRia.Spooler;

namespace MivaDex.VelvoRia.Internal.PrinterControl
{
    /// <summary>
    /// The two wait overrides and the two public port helpers call private routines, while the
    /// spool and configuration overrides run their write-then-parse exchange directly on the base
    /// Port.
    /// </summary>
    internal class PrinterSession : PrinterCommandBase
    {
        /// <summary>
        /// Length of silence that ends DrainInputAsync: once more than this many milliseconds pass
        /// with no non-empty read, the input counts as drained.
        /// </summary>
        private static readonly int QuietIntervalMilliseconds = 50;

        /// <summary>
        /// Both flags go unchanged to the base constructor; the class adds no instance state beyond
        /// what the base holds.
        /// </summary>
        public PrinterSession(PrinterPortConnection port, bool disposeIgnoringIsDisposed = false, bool disposeIgnoringIsConnected = false) : base(port, disposeIgnoringIsDisposed, disposeIgnoringIsConnected)
        {
        }

        /// <summary>
        /// Waits on base.Port until the device reports idle, then re-enables print mode; see
        /// WaitUntilReadyAsync.
        /// </summary>
        public override Task WaitBeforeSend(int timeoutMillisecond)
        {
            return WaitUntilReadyAsync(base.Port, timeoutMillisecond);
        }

        /// <summary>
        /// Waits on base.Port until the status shows the job printed; see WaitUntilPrintedAsync.
        /// </summary>
        public override Task WaitAfterSend(int timeoutMillisecond)
        {
            return WaitUntilPrintedAsync(base.Port, timeoutMillisecond);
        }

        public Task ResetPortAsync(int timeoutMillisecond)
        {
            return SendResetAsync(base.Port, timeoutMillisecond);
        }

        public Task ClearInputAsync(int timeoutMillisecond)
        {
            return DrainInputAsync(base.Port, timeoutMillisecond);
        }

        /// <summary>
        /// Waits for an idle device in three phases: an immediate error check, one combined setup
        /// write, then a poll loop followed by a final enable write. Every port call gets
        /// timeoutMillisecond minus the elapsed time; for example, with 3000 ms given and 700 ms
        /// spent, the next call receives 2300.
        /// </summary>
        private async Task WaitUntilReadyAsync(PrinterPortConnection port, int timeoutMillisecond)
        {
            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            // 状態取得
            var status = await port.GetStatusAsync(timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
            // This first check sits outside the try block, so a device error here is logged and
            // thrown directly and is never turned into the timeout errors built in the catch.
            if (status.HasError)
            {
                var e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
                {
                    ErrorCode = 1000,
                    Status = status
                };
                LogHelper.Create(this, 57).Log(() => LogHelper.Error(e1));
                throw e1;
            }

            // The setup write chains four commands into one buffer: raster header, print-mode
            // disable, end-of-job and a status query. Print mode stays disabled for the whole poll
            // and is enabled again only after the loop exits.
            var command = new List<byte>();
            command.AddRange(RasterCommands.RasterHeader.BuildHeader());
            command.AddRange(ModeCommands.PrintModeCommands.BuildDisable());
            command.AddRange(OptionCommands.JobCommands.BuildEndJob());
            command.AddRange(MiscCommands.QueryCommands.BuildQuery());
            await port.WriteAsync(command.ToArray(), timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
            // The buffer is reused from here on and holds only the query command, which is resent
            // on each poll while the device still looks busy.
            command.Clear();
            command.AddRange(MiscCommands.QueryCommands.BuildQuery());

            try
            {
                while (true)
                {
                    // 状態取得
                    status = await port.GetStatusAsync(timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
                    if (status.HasError)
                    {
                        throw new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
                        {
                            ErrorCode = 1000,
                            Status = status
                        };
                    }

                    // The device counts as ready only when all four checks pass together: ETB
                    // counter zero, no paper present, and both external-device pairs ready. Any
                    // one failing check resends the query and keeps polling; for example,
                    // EtbCounter 0 with PaperPresent true still loops until the deadline.
                    if (status.DetailInternal.EtbCounter != 0
                        || status.DetailInternal.PaperPresent == true
                        || status.DetailInternal.ExternalDevice12Ready == false
                        || status.DetailInternal.ExternalDevice34Ready == false)
                    {
                        await port.WriteAsync(command.ToArray(), timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
                    }
                    else
                    {
                        break;
                    }

                    // The deadline check comes after the status read, so a ready status seen late
                    // still wins. This bare exception exists only to reach the catch below, which
                    // replaces it.
                    if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { throw new VelvoRiaException(); }
                    await Task.Delay(100).ConfigureAwait(false);
                }
            }
            catch (VelvoRiaException exception)
            {
                VelvoRiaException e1;
                // Elapsed time, not the exception type, decides how this is reported. Any
                // VelvoRiaException thrown after the deadline, including a device-error exception,
                // is replaced by a held-paper or initialize-failed error built from the last
                // status read.
                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds)
                {
                    // Only the held-paper case sets ErrorCode 1001; the initialize-failed
                    // exception carries Status but sets no ErrorCode.
                    if (status.DetailInternal.PaperPresent == true)
                    {
                        e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrinterIsHoldingPaper))
                        {
                            ErrorCode = 1001,
                            Status = status
                        };
                    }
                    else
                    {
                        e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.InitializeFailed))
                        {
                            Status = status
                        };
                    }
                }
                else
                {
                    // Before the deadline, the caught exception, such as the loop's device-error
                    // one with ErrorCode 1000, is logged and rethrown as is.
                    e1 = exception;
                }
                LogHelper.Create(this, 134).Log(() => LogHelper.Error(e1));
                throw e1;
            }

            // Reached only after the loop breaks on a ready status; print mode, disabled by the
            // setup write, is turned back on with whatever budget remains.
            await port.WriteAsync(ModeCommands.PrintModeCommands.BuildEnable(), timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends wakeup plus print-mode disable, then polls status until EtbCounter reads exactly
        /// 1, whereas the ready wait requires 0. A device error ends the wait at once with
        /// ErrorCode 1000, unless the deadline has already passed.
        /// </summary>
        private async Task WaitUntilPrintedAsync(PrinterPortConnection port, int timeoutMillisecond)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            var command = new List<byte>();
            command.AddRange(OptionCommands.JobCommands.BuildWakeup());
            command.AddRange(ModeCommands.PrintModeCommands.BuildDisable());

            try
            {
                // The initial write is inside the try, so a VelvoRiaException from it after the
                // deadline is also reported as a print timeout.
                await port.WriteAsync(command.ToArray(), timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

                while (true)
                {
                    // 状態取得
                    var status = await port.GetStatusAsync(timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
                    if (status.HasError)
                    {
                        throw new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
                        {
                            ErrorCode = 1000,
                            Status = status
                        };
                    }

                    // Only the value 1 ends the loop; 0, or any count above 1, keeps polling until
                    // the deadline.
                    if (status.DetailInternal.EtbCounter == 1)
                    {
                        break;
                    }

                    if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { throw new VelvoRiaException(); }

                    // The poll interval depends on the base class's SupportsModel flag: 200 ms
                    // when it is true, otherwise 100 ms.
                    if (SupportsModel == true) { await Task.Delay(200).ConfigureAwait(false); } else { await Task.Delay(100).ConfigureAwait(false); }
                }
            }
            catch (VelvoRiaException exception)
            {
                VelvoRiaException e1;
                // After the deadline, any VelvoRiaException is reported as a print timeout with
                // ErrorCode 1002. That exception carries no Status, unlike the ready-wait errors.
                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds)
                {
                    e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrintTimedOut))
                    {
                        ErrorCode = 1002
                    };
                }
                else
                {
                    e1 = exception;
                }
                LogHelper.Create(this, 208).Log(() => LogHelper.Error(e1));
                throw e1;
            }
        }

        /// <summary>
        /// One write of BuildSwitch(true, true) using the full budget; no reply is read or checked.
        /// </summary>
        private static async Task SendResetAsync(PrinterPortConnection port, int timeoutMillisecond)
        {
            await port.WriteAsync(MiscCommands.QueryCommands.BuildSwitch(true, true), timeoutMillisecond).ConfigureAwait(false);
        }

        private static async Task DrainInputAsync(PrinterPortConnection port, int timeoutMillisecond)
        {
            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            // BuildSwitch(false, false) is sent first, and any bytes that follow are read and
            // dropped as leftover input.
            await port.WriteAsync(MiscCommands.QueryCommands.BuildSwitch(false, false), timeoutMillisecond).ConfigureAwait(false);

            // This second clock measures silence only, separately from the overall deadline kept
            // by the first stopwatch.
            var quietStopwatch = new Stopwatch();
            quietStopwatch.Start();
            while (true)
            {
                var temp = await port.ReadAsync(1024).ConfigureAwait(false);
                if (temp.Length > 0)
                {
                    // Any non-empty read restarts the silence window, so steady traffic keeps the
                    // loop running.
                    quietStopwatch.Restart();
                }
                // The comparison is strict, so more than 50 ms of silence is needed. For example,
                // bytes read at 0 ms and 40 ms and then nothing: the clock restarts at 40 and the
                // loop exits at the first check past about 90 ms, give or take the 10 ms pauses.
                if (QuietIntervalMilliseconds < quietStopwatch.ElapsedMilliseconds) { break; }
                // If bytes keep arriving until the whole budget is spent, the drain fails with a
                // bad-response exception that carries the initialize-failed message and no
                // ErrorCode.
                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.InitializeFailed)); LogHelper.Create(typeof(PrinterSession), 249).Log(() => LogHelper.Error(e1)); throw e1; }
                // The 10 ms pause sets how finely the 50 ms quiet window is measured.
                await Task.Delay(10).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes one spool job and returns the job ID parsed from the device's reply. The model
        /// check runs before the stopwatch starts and before any port access.
        /// </summary>
        public override async Task<int> SpoolAsync(IEnumerable<byte> data, StarSpoolJobSettings settings, StarSpoolJobSettingsAdditionalInfo additionalInfo, int timeoutMillisecond)
        {
            EnsureModelSupported();

            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            // The same parser instance builds the outgoing CommandBytes from the data and both
            // settings objects, and later holds IsSuccess, ResultCode and JobId after parsing.
            var inputData = new SettingsResultParser(data, settings, additionalInfo);
            await Port.WriteAsync(inputData.CommandBytes, timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            List<byte> receiveBytes = new List<byte>();
            // This loop has no delay between reads, unlike SetConfiguration and ExecuteCommand. It
            // keeps calling ReadAsync until the parser finishes or the deadline passes.
            while (true)
            {
                var readData = await Port.ReadAsync(1024).ConfigureAwait(false);

                receiveBytes.AddRange(readData);

                // The whole accumulated buffer is handed to the parser again with its full count,
                // so a reply split over several reads parses once enough bytes have arrived.
                var result = inputData.ParseSettingsResult(receiveBytes, receiveBytes.Count);

                if (result.ReturnCode == ParseResult.Success)
                {
                    // A reply that parses but reports failure is mapped by ResultCode: 1 gives an
                    // argument exception with the bad-response message, 2 gives ErrorCode 3001 for
                    // a short buffer, and 3 gives ErrorCode 3000 for a disabled spooler. Any other
                    // value keeps the generic unknown-error exception built first.
                    if (inputData.IsSuccess == false)
                    {
                        var e1 = new VelvoRiaException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                        if (inputData.ResultCode == 1) { e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); }
                        if (inputData.ResultCode == 2) { e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpoolerBufferIsNotEnough)) { ErrorCode = 3001 }; }
                        if (inputData.ResultCode == 3) { e1 = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpoolerIsDisabled)) { ErrorCode = 3000 }; }
                        LogHelper.Create(this, 305).Log(() => LogHelper.Error(e1));
                        throw e1;
                    }
                    return inputData.JobId;
                }
                // Failure ends the exchange at once with a bad-response exception, without waiting
                // for more bytes.
                if (result.ReturnCode == ParseResult.Failure)
                {
                    var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); LogHelper.Create(this, 316).Log(() => LogHelper.Error(e1)); throw e1;
                }

                // Checked only after parsing, so a reply completed by the last read is accepted
                // even past the deadline. A timeout is a communication exception with no
                // ErrorCode.
                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)); LogHelper.Create(this, 324).Log(() => LogHelper.Error(e1)); throw e1; }
            }
        }

        /// <summary>
        /// Fetches the status of one spool job by ID, through the same write-then-parse exchange as
        /// SpoolAsync.
        /// </summary>
        public override async Task<StarSpoolJobStatus> GetSpoolJobStatus(int jobId, int timeoutMillisecond)
        {
            EnsureModelSupported();

            // jobId must lie in 0..65535 inclusive, the range of an unsigned 16-bit value; it is
            // checked before the stopwatch starts, so a rejected ID sends nothing.
            if (jobId < 0 || 65535 < jobId) { var exception1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpecifiedArgumentValueIsOutOfSpecification)); LogHelper.Create(this, 340).Log(() => LogHelper.Error(exception1)); throw exception1; }

            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            var inputData = new SpoolJobEventParser(jobId);
            await Port.WriteAsync(inputData.CommandBytes, timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            List<byte> receiveBytes = new List<byte>();
            // As in SpoolAsync, reads follow one another with no pause.
            while (true)
            {
                var readData = await Port.ReadAsync(1024).ConfigureAwait(false);

                receiveBytes.AddRange(readData);

                var result = inputData.ParseSpoolJobEvent(receiveBytes, receiveBytes.Count);

                if (result.ReturnCode == ParseResult.Success)
                {
                    // The checks are ordered: an invalid event reports a disabled spooler with
                    // ErrorCode 3000 before job presence is looked at, and only a valid event
                    // whose job was not added reports ErrorCode 3002.
                    if (inputData.IsEventValid == false)
                    {
                        var e1 = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpoolerIsDisabled)) { ErrorCode = 3000 }; LogHelper.Create(this, 369).Log(() => LogHelper.Error(e1)); throw e1;
                    }
                    if (inputData.IsJobAdded == false)
                    {
                        var e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.jobIdNotExist)) { ErrorCode = 3002 }; LogHelper.Create(this, 381).Log(() => LogHelper.Error(e1)); throw e1;
                    }
                    return inputData.CurrentJob;
                }
                if (result.ReturnCode == ParseResult.Failure)
                {
                    var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); LogHelper.Create(this, 391).Log(() => LogHelper.Error(e1)); throw e1;
                }

                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)); LogHelper.Create(this, 399).Log(() => LogHelper.Error(e1)); throw e1; }
            }
        }

        /// <summary>
        /// Lists spool jobs, with count limited to 0..2000 inclusive. A count of 0 is accepted, and
        /// 2001 is rejected before any write.
        /// </summary>
        public override async Task<List<StarSpoolJobStatus>> GetSpoolJobStatuses(int count, int timeoutMillisecond)
        {
            EnsureModelSupported();

            if (count < 0 || 2000 < count) { var exception1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpecifiedArgumentValueIsOutOfSpecification)); LogHelper.Create(this, 415).Log(() => LogHelper.Error(exception1)); throw exception1; }

            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            var inputData = new SpoolJobListParser(count);
            await Port.WriteAsync(inputData.CommandBytes, timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            List<byte> receiveBytes = new List<byte>();
            while (true)
            {
                var readData = await Port.ReadAsync(1024).ConfigureAwait(false);

                receiveBytes.AddRange(readData);

                var result = inputData.ParseSpoolJobList(receiveBytes, receiveBytes.Count);

                if (result.ReturnCode == ParseResult.Success)
                {
                    // A parsed reply from an inactive queue becomes ErrorCode 3000, the same code
                    // the other spool calls use for a disabled spooler.
                    if (inputData.IsQueueActive == false)
                    {
                        var e1 = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpoolerIsDisabled)) { ErrorCode = 3000 }; LogHelper.Create(this, 444).Log(() => LogHelper.Error(e1)); throw e1;
                    }
                    // Returns the parser's Jobs list directly, with no further checks.
                    return inputData.Jobs;
                }
                if (result.ReturnCode == ParseResult.Failure)
                {
                    var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); LogHelper.Create(this, 454).Log(() => LogHelper.Error(e1)); throw e1;
                }

                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)); LogHelper.Create(this, 462).Log(() => LogHelper.Error(e1)); throw e1; }
            }
        }

        /// <summary>
        /// Sends a configuration string and maps the device's reply code to a result. It is gated
        /// by EnsureFeatureSupported, not by the model check used by the spool calls.
        /// </summary>
        public override async Task<StarConfigurationSetResult> SetConfiguration(string configuration, int timeoutMillisecond)
        {
            EnsureFeatureSupported();

            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            var inputData = new ModeSettingParser(configuration);
            await Port.WriteAsync(inputData.CommandBytes, timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            List<byte> receiveBytes = new List<byte>();
            while (true)
            {
                var readData = await Port.ReadAsync(1024).ConfigureAwait(false);

                receiveBytes.AddRange(readData);

                var result = inputData.ParseModeSetting(receiveBytes, receiveBytes.Count);

                if (result.ReturnCode == ParseResult.Success)
                {
                    // IsEnabled splits the reply. When it is true, SettingValue 0 means Applied, 1
                    // means Accepted, and any other value is an unknown error.
                    if (inputData.IsEnabled == true)
                    {
                        switch (inputData.SettingValue)
                        {
                            case 0:
                                {
                                    return StarConfigurationSetResult.Applied;
                                }
                            case 1:
                                {
                                    return StarConfigurationSetResult.Accepted;
                                }
                            default:
                                {
                                    var e1 = new VelvoRiaUnknownException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError)); LogHelper.Create(this, 500).Log(() => LogHelper.Error(e1)); throw e1;
                                }
                        }
                    }
                    else
                    {
                        // When IsEnabled is false, SettingValue names the rejection: 5, 7 and 8
                        // are configuration format, parameter and file errors (6000, 6001, 6002),
                        // 6 is a JSON format error (5000), and 10 and 11 are authentication errors
                        // (4000, 4001). Other values, 9 included, fall to the unknown-error
                        // default.
                        switch (inputData.SettingValue)
                        {
                            case 5:
                                {
                                    var e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.StarConfigFormatError))
                                    {
                                        ErrorCode = 6000
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                };
                            case 6:
                                {
                                    var e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.JsonFormatError))
                                    {
                                        ErrorCode = 5000
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                }
                            case 7:
                                {
                                    var e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.StarConfigParameterError))
                                    {
                                        ErrorCode = 6001
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                }
                            case 8:
                                {
                                    var e1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.StarConfigSpecifiedFileError))
                                    {
                                        ErrorCode = 6002
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                }
                            case 10:
                                {
                                    var e1 = new VelvoRiaAuthenticationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.InvalidPassword))
                                    {
                                        ErrorCode = 4000
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                }
                            case 11:
                                {
                                    var e1 = new VelvoRiaAuthenticationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NeedToChangePassword))
                                    {
                                        ErrorCode = 4001
                                    };
                                    LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1));
                                    throw e1;
                                }
                            default:
                                {
                                    var e1 = new VelvoRiaUnknownException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError)); LogHelper.Create(this, 552).Log(() => LogHelper.Error(e1)); throw e1;
                                }
                        }
                    }
                }
                if (result.ReturnCode == ParseResult.Failure)
                {
                    var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); LogHelper.Create(this, 561).Log(() => LogHelper.Error(e1)); throw e1;
                }

                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)); LogHelper.Create(this, 569).Log(() => LogHelper.Error(e1)); throw e1; }
                // Unlike the spool calls, this loop pauses 10 ms between reads.
                await Task.Delay(10).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends a query command and returns the text the parser extracts from the reply. A null
        /// query is allowed; a non-null one longer than 31 characters is rejected before any write,
        /// so 31 characters pass and 32 throw.
        /// </summary>
        public override async Task<string> ExecuteCommand(QueryCommand commandType, string query, int timeoutMillisecond)
        {
            EnsureFeatureSupported();

            if (query != null && 31 < query.Length) { var exception1 = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.SpecifiedArgumentValueIsOutOfSpecification)); LogHelper.Create(this, 587).Log(() => LogHelper.Error(exception1)); throw exception1; }

            var stopwatch = new Stopwatch(); // 計測用
            stopwatch.Start();   // 計測開始

            // This parser exposes its request as Payload rather than CommandBytes.
            var inputData = new TextResponseParser(commandType, query);
            await Port.WriteAsync(inputData.Payload, timeoutMillisecond - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);

            List<byte> receiveBytes = new List<byte>();
            while (true)
            {
                var readData = await Port.ReadAsync(1024).ConfigureAwait(false);

                receiveBytes.AddRange(readData);

                var result = inputData.ParseResponse(receiveBytes, receiveBytes.Count);

                if (result.ReturnCode == ParseResult.Success)
                {
                    // There are no further checks on success: any fully parsed reply returns its
                    // Text.
                    return inputData.Text;
                }
                if (result.ReturnCode == ParseResult.Failure)
                {
                    var e1 = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice)); LogHelper.Create(this, 615).Log(() => LogHelper.Error(e1)); throw e1;
                }

                if (timeoutMillisecond < stopwatch.ElapsedMilliseconds) { var e1 = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut)); LogHelper.Create(this, 623).Log(() => LogHelper.Error(e1)); throw e1; }
                // As in SetConfiguration, a 10 ms pause separates reads.
                await Task.Delay(10).ConfigureAwait(false);
            }
        }
    }
}
