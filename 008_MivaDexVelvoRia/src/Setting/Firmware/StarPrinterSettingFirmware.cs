/*
 * Reads a printer's firmware version, looks up the newest firmware for its exact hardware variant,
 * and sends that firmware to the printer. Each public method logs the call and runs its private
 * counterpart through a lock helper keyed on the weakly held context. Before touching the device,
 * the private counterparts check the state they need. A version check stores CurrentVersion, the
 * resolved firmware model and LatestVersion, then sets a flag. An update reuses that stored state,
 * or runs the check itself first. It then may upload a diagnostic report, downloads the firmware
 * bytes and hands them to a model-specific updater. Progress, completion and failures are reported
 * through UpdateDelegate.
 */
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.Setting.Firmware;
using MivaDex.VelvoRia.Internal.Setting.Firmware.FirmwareUpdater;
using MivaDex.VelvoRia.Internal.SystemManager;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Enum;
using System;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Setting.Firmware
{
    /// <summary>
    /// Instances can only be built inside the library, and the constructor rejects TSP100LAN and
    /// CD5 printers before any field is assigned.
    /// </summary>
    public class StarPrinterSettingFirmware
    {

        // MARK: Public property

        public string CurrentVersion { get; private set; } = "";
        /// <summary>
        /// Stays null until a version check succeeds; createLogReportAsync substitutes an empty
        /// string while it is null.
        /// </summary>
        public string LatestVersion { get; private set; } = null;
        /// <summary>
        /// Fixed at construction from the model spec's SupportsEncryption flag; a model with no
        /// spec gets false, and both CheckVersionsAsync and UpdateAsync then throw an
        /// unsupported-model error.
        /// </summary>
        public bool IsUpdatable
        {
            get
            {
                return mIsSupportedLatestVersion;
            }
        }
        public FirmwareUpdateDelegate UpdateDelegate
        {
            get
            {
                return mUpdateDelegate;
            }
            set
            {
                // A null assignment is ignored, so once a delegate has been set this property
                // cannot clear it.
                if (value != null)
                {
                    mUpdateDelegate = value;
                }
            }
        }

        // MARK: Private readonly property

        private readonly bool mIsSupportedLatestVersion = false;

        // MARK: Private property

        private PrinterPortConnection mPort = null;
        private StarPrinterInformation mPrinter = null;
        private PrinterControlChannel mPrinterControl = null;

        private WeakReference<object> mContext;
        /// <summary>
        /// Timeout in milliseconds for every port command and status request made here, so 5000
        /// means five seconds per exchange.
        /// </summary>
        private int mCommunicationCheckTimeout = 5000;

        /// <summary>
        /// Filled in by checkLatestVersionAsync; it chooses which firmware the server is asked for
        /// and which model name goes into the log report.
        /// </summary>
        private PrinterModelId mFirmwareModel;
        /// <summary>
        /// Lets doFirmwareUpdate skip a second server lookup when a check has already succeeded on
        /// this instance.
        /// </summary>
        private bool isCheckedVersion = false;
        private IFirmwareUpdater mFirmwareUpdater = null;
        private FirmwareUpdateDelegate mUpdateDelegate = null;

        // MARK: Constructor

        internal StarPrinterSettingFirmware(
            PrinterPortConnection port,
            StarPrinterInformation printer,
            PrinterControlChannel printerControl,
            object context)
        {
            if (printer.Model == StarPrinterModel.TSP100LAN || printer.Model == StarPrinterModel.CD5)
            {
                throw new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
            }

            mPort = port;
            mPrinter = printer;
            mPrinterControl = printerControl;
            // Held weakly so this object does not keep the caller's context alive; the same
            // reference is what the public methods lock on.
            mContext = new WeakReference<object>(context);
            mIsSupportedLatestVersion = PrinterSpecExtensions.GetSpec(mPrinter.Model)?.SupportsEncryption ?? false;
            // The updater is chosen once, from the printer model given here, and is the component
            // that actually transmits firmware in doFirmwareUpdate.
            mFirmwareUpdater = UpdaterFactory.Create(port, printer.Model, printerControl);
        }

        // MARK: Public method

        public Task<string> GetCurrentVersionAsync()
        {
            LogHelper.Create(this).Log(() => LogHelper.Parameters());
            return AsyncLockHelpers.RunLockedAsync<string>(mContext, () => GetCurrentVersionAsyncPrivate(), -1);
        }

        public Task CheckVersionsAsync()
        {
            LogHelper.Create(this).Log(() => LogHelper.Parameters());
            return AsyncLockHelpers.RunLockedAsync2(mContext, () => CheckVersionsAsyncPrivate(), -1);
        }

        /// <summary>
        /// Reports Downloading, then Transmitting, then completion through UpdateDelegate. Any
        /// VelvoRiaException during the update is also passed to OnFirmwareUpdateError before it is
        /// rethrown.
        /// </summary>
        public Task UpdateAsync()
        {
            LogHelper.Create(this).Log(() => LogHelper.Parameters());
            return AsyncLockHelpers.RunLockedAsync2(mContext, () => UpdateAsyncPrivate(), -1);
        }

        // MARK: Private method

        async private Task<string> GetCurrentVersionAsyncPrivate()
        {
            // Only an open port is required here, unlike checking or updating, which also need
            // updatability and an IPv4 address.
            if (!mPort.IsOpen)
            {
                var error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            // Stored even when the printer returns an empty name; only checkLatestVersionAsync
            // treats an empty value as an error.
            this.CurrentVersion = await getCurrentVersionAsync().ConfigureAwait(false);
            return this.CurrentVersion;
        }

        async private Task CheckVersionsAsyncPrivate()
        {
            // The guards run in this order and the first failure throws, so an unsupported model
            // is reported even when the network or port is also unavailable.
            if (!IsUpdatable)
            {
                var error = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            if (!Ipv4NetworkHelper.HasIPv4Address)
            {
                var error = new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NetworkUnavailable)) { ErrorCode = 2001 };
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            if (!mPort.IsOpen)
            {
                var error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            await checkLatestVersionAsync().ConfigureAwait(false);
        }

        async private Task UpdateAsyncPrivate()
        {
            // Same guard order as CheckVersionsAsyncPrivate, with error code 2001 when no IPv4
            // address is present.
            if (!IsUpdatable)
            {
                var error = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            if (!Ipv4NetworkHelper.HasIPv4Address)
            {
                var error = new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NetworkUnavailable)) { ErrorCode = 2001 };
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            if (!mPort.IsOpen)
            {
                var error = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            await doFirmwareUpdate().ConfigureAwait(false);
        }

        /// <summary>
        /// The version string is the ModelName that the firmware-name parser extracts from the
        /// printer's reply.
        /// </summary>
        async private Task<string> getCurrentVersionAsync()
        {
            var commandParser = new FirmwareNameParser();
            await CommandDispatcher.SendPrinterPortCommandAsync(mPort, commandParser, mCommunicationCheckTimeout, true).ConfigureAwait(false);
            return commandParser.ModelName;
        }

        async private Task<PrinterModelId> getFirmwareModelAsync()
        {
            var commandParser = new CapabilityResponseParser();

            // Only models whose spec supports discovery are queried; other models reach
            // FindVariant with a parser that never received a reply.
            if (PrinterSpecExtensions.GetSpec(mPrinter.Model)?.SupportsDiscovery ?? false)
            {
                // An mPOP reporting "3.9" compares below "4.0" and returns mPOPLegacy without
                // sending the capability query, while "4.1" goes on to query the printer. This
                // depends on CurrentVersion having been read first.
                if (mPrinter.Model == StarPrinterModel.mPOP && new FirmwareVersion(CurrentVersion) < new FirmwareVersion("4.0"))
                {
                    return PrinterModelId.mPOPLegacy;
                }

                await CommandDispatcher.SendPrinterPortCommandAsync(mPort, commandParser, mCommunicationCheckTimeout, true).ConfigureAwait(false);
            }

            return PrinterModelMap.FindVariant(mPrinter.Model, commandParser.Capabilities);
        }

        async private Task checkLatestVersionAsync()
        {
            // Cleared first, so any exception below leaves the flag false and a later update
            // repeats the whole check.
            isCheckedVersion = false;

            this.CurrentVersion = await getCurrentVersionAsync().ConfigureAwait(false);
            // A null or empty firmware name is treated as a bad device response, before any model
            // lookup.
            if (String.IsNullOrEmpty(this.CurrentVersion))
            {
                var error = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            mFirmwareModel = await getFirmwareModelAsync().ConfigureAwait(false);

            // An unknown variant has no firmware to look up, so the check stops before contacting
            // the server.
            if (mFirmwareModel == PrinterModelId.Unknown)
            {
                var error = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                LogHelper.Create(this).Log(() => LogHelper.Error(error));
                throw error;
            }

            // The flag is set only after the server returns a version, because
            // getFirmwareDataVersionText throws on every other path.
            this.LatestVersion = getFirmwareDataVersionText();
            isCheckedVersion = true;
        }

        private String getFirmwareDataVersionText()
        {
            // The default error covers a normal result with no entries and any result code that
            // the switch does not list.
            VelvoRiaException exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this));

            var (errorCode, firmwareInfo) = FirmwareService.GetFirmwareInfos(mFirmwareModel);
            switch (errorCode)
            {
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL:
                    if (firmwareInfo != null && firmwareInfo.Count > 0)
                    {
                        // Only the first entry's mainVersion is used; any further entries are
                        // ignored.
                        return firmwareInfo[0].mainVersion;
                    }
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_CONNECT_ERROR:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.CouldNotConnectToServer)) { ErrorCode = 8000 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_URL:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerUrlError)) { ErrorCode = 8001 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_ARGUMENT:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerRequestParameterError)) { ErrorCode = 8002 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_BAD_REQUEST:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerAuthenticationError)) { ErrorCode = 8003 };
                    break;
            }
            // Every path that does not return ends here. Server failures are mapped to codes 8000
            // to 8003: connect, URL, argument and request errors.
            LogHelper.Create(this).Log(() => LogHelper.Error(exception));
            throw exception;
        }

        async private Task<FirmwareLogReport> createLogReportAsync()
        {
            var status = await mPort.GetStatusAsync(mCommunicationCheckTimeout).ConfigureAwait(false);
            // Nullable, because the status detail may not report which interface is connected.
            Int32? connectedInterface = status.DetailInternal.ConnectedInterface;

            var commandParser = new DeviceInfoParser();
            await CommandDispatcher.SendPrinterPortCommandAsync(mPort, commandParser, mCommunicationCheckTimeout, true).ConfigureAwait(false);

            var serialNumber = commandParser.GetField(DeviceInfoField.PrinterSerialNumber) ?? "";
            // NUL padding is stripped from the serial, so "AB12\0\0" becomes "AB12"; a missing
            // field has already become "".
            serialNumber = serialNumber.Replace("\0", "");

            return new FirmwareLogReport(new PrinterInfo(
                ModelNameExtensions.ToModelName(mFirmwareModel),
                connectedInterface,
                CurrentVersion,
                LatestVersion ?? "",
                serialNumber
            ));
        }

        private void sendLogReport(FirmwareLogReport report)
        {
            FirmwareService.SendLog(report);
        }

        async private Task doFirmwareUpdate()
        {
            try
            {
                // When CheckVersionsAsync has already succeeded, its stored model and
                // LatestVersion are reused instead of querying again.
                if (!isCheckedVersion)
                {
                    await checkLatestVersionAsync().ConfigureAwait(false);
                }

                // The report is built and sent before the download starts, so a failure while
                // building it aborts the update before Downloading is reported.
                if (VelvoRiaDiagInfoUpload.Enabled)
                {
                    var report = await createLogReportAsync().ConfigureAwait(false);
                    sendLogReport(report);
                }

                // Downloading
                UpdateAsyncProgress(FirmwareUpdateStep.Downloading);
                // Runs synchronously on the current thread, after the Downloading step has been
                // reported.
                var downLoaded = getLatestFirmwareData();

                // Transfer
                UpdateAsyncProgress(FirmwareUpdateStep.Transmitting);
                // Transmitting is reported before the send begins; completion is reported only if
                // Send finishes without throwing.
                await mFirmwareUpdater.Send(downLoaded).ConfigureAwait(false);

                // Completion
                UpdateAsyncTransmitCompleted();
            }
            catch (VelvoRiaException error)
            {
                // Only VelvoRiaException reaches the delegate; other exception types propagate
                // without an error callback. The bare throw keeps the original stack trace.
                UpdateAsyncError(error);
                throw;
            }
        }

        private byte[] getLatestFirmwareData()
        {
            // Same result-code mapping as getFirmwareDataVersionText. A normal result with null
            // data falls through to the unknown-state error.
            VelvoRiaException exception = new VelvoRiaUnknownException(UnexpectedState.Describe(this));

            FirstUpdateCheckErrorCode firstUpdateCheckErrorCode;
            byte[] firmwareData;
            (firstUpdateCheckErrorCode, firmwareData) = FirmwareService.GetFirmwareData(mFirmwareModel);
            switch (firstUpdateCheckErrorCode)
            {
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_NORMAL:
                    if (firmwareData != null)
                    {
                        return firmwareData;
                    }
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_CONNECT_ERROR:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.CouldNotConnectToServer)) { ErrorCode = 8000 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_URL:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerUrlError)) { ErrorCode = 8001 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_INVALID_ARGUMENT:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerRequestParameterError)) { ErrorCode = 8002 };
                    break;
                case FirstUpdateCheckErrorCode.FIRST_UPDATE_CHECK_ERROR_CODE_BAD_REQUEST:
                    exception = new VelvoRiaServerCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ServerAuthenticationError)) { ErrorCode = 8003 };
                    break;
            }
            LogHelper.Create(this).Log(() => LogHelper.Error(exception));
            throw exception;
        }
        private void UpdateAsyncProgress(FirmwareUpdateStep step)
        {
            // Delegate callbacks run synchronously on the calling thread and do nothing when no
            // delegate is set.
            UpdateDelegate?.OnFirmwareUpdateProgress(this, step);
        }

        private void UpdateAsyncTransmitCompleted()
        {
            UpdateDelegate?.OnFirmwareUpdateTransmitCompleted(this);
        }

        private void UpdateAsyncError(VelvoRiaException exception)
        {
            UpdateDelegate?.OnFirmwareUpdateError(this, exception);
        }
    }
}
