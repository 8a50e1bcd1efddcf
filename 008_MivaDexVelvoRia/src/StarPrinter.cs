/*
 * Wraps one printer connection behind async operations that each take a lock on the instance.
 * Opening connects a raw port, optionally trying the other interfaces the printer is known by, and
 * detects model and emulation. It then wraps the raw port in a printer port and a control channel
 * and starts a status monitor. Later calls check the open flag, then take a second lock on the
 * port's raw port before they read, write, print, spool, query status or spool jobs, or get or set
 * configuration. Raw reads and writes go straight to the port; printing, spooling and
 * configuration go through the control channel. The four monitoring delegates live in fields and
 * are copied into the monitor when it starts, and a communication error reported by the monitor
 * closes the port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.Information;
using MivaDex.VelvoRia.Internal.AutoSwitchInterface;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Monitor;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;
using MivaDex.VelvoRia.Internal.SystemManager;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Setting;
using MivaDex.VelvoRia.Spooler;
using MivaDex.VelvoRia.Internal.Spooler;
using MivaDex.VelvoRia.StarXpandCommand;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// StarPrinter class provides APIs to provide printer commands,
    /// obtain data from printers, etc.
    /// </summary>
    public class StarPrinter : IMonitorDelegate
    {
        /// <summary>
        /// Model and emulation held here decide how the port, the control channel and command
        /// encoding are built. When a caller supplies them through the internal constructor and
        /// neither is Unknown nor estimated, opening skips probing the printer.
        /// DetectInformationAsync fills them in otherwise, so they stay set after a close and are
        /// reused by the next open.
        /// </summary>
        public StarPrinterInformation Information { get; internal set; } = null;

        /// <summary>
        /// Fixed at construction; opening and the auto-switch search both read the interface type
        /// and identifier from it on every open.
        /// </summary>
        public StarConnectionSettings ConnectionSettings { get; }

        /// <summary>
        /// Obtain/Set timeout for open
        /// </summary>
        public int OpenTimeout { get; set; } = 10000;

        /// <summary>
        /// Obtain/Set timeout for print
        /// </summary>
        public int PrintTimeout { get; set; } = 30000;

        /// <summary>
        /// Obtain/Set timeout for GetStatus
        /// </summary>
        public int GetStatusTimeout { get; set; } = 5000;

        /// <summary>
        /// Obtain/Set timeout for SetStarConfiguration/GetStarConfiguration
        /// </summary>
        public int StarConfigurationTimeout { get; set; } = 90000;

        /// <summary>
        /// Obtain/Set PrinterDelegate
        /// You can start/stop monitoring printer status using this delegate managed.
        /// </summary>
        public PrinterDelegate PrinterDelegate
        {
            // Returns the stored field, not whatever the monitor currently holds.
            get
            {
                return this.printerDelegate;
            }
            set
            {
                // The field is the lasting copy: StartMonitor copies it into the monitor again on
                // every open.
                this.printerDelegate = value;
                // Before the first open there is no control channel, so GetMonitor returns a fresh
                // monitor that is not kept and this assignment is lost; the field assignment above
                // is what takes effect at open. Once opened, the live monitor picks up the new
                // callback at once.
                this.GetMonitor().PrinterCallback = this.printerDelegate;
            }
        }

        /// <summary>
        /// Obtain/Set DrawerDelegate
        /// You can start/stop monitoring drawer status using this delegate managed.
        /// Please refer to the explanation of the delegate for the details of each method type.
        /// </summary>
        public DrawerDelegate DrawerDelegate
        {
            get
            {
                return this.drawerDelegate;
            }
            set
            {
                // Kept so StartMonitor can hand it to the monitor on the next open.
                this.drawerDelegate = value;
                // Same pattern as PrinterDelegate: it reaches a live monitor only after an open
                // has created one.
                this.GetMonitor().DrawerCallback = this.drawerDelegate;
            }
        }

        /// <summary>
        /// Obtain/Set InputDeviceDelegate
        /// You can start/stop monitoring input device status using this delegate managed.
        /// Please refer to the explanation of the delegate for the details of each method type.
        /// </summary>
        public InputDeviceDelegate InputDeviceDelegate
        {
            get
            {
                return this.inputDeviceDelegate;
            }
            set
            {
                // Stored for StartMonitor, which copies all four delegates into the monitor at
                // open.
                this.inputDeviceDelegate = value;
                this.GetMonitor().InputDeviceCallback = this.inputDeviceDelegate;
            }
        }

        /// <summary>
        /// Obtain/Set DisplayDelegate
        /// You can start/stop monitoring display status using this delegate managed.
        /// Please refer to the explanation of the delegate for the details of each method type.
        /// </summary>
        public DisplayDelegate DisplayDelegate
        {
            get
            {
                return this.displayDelegate;
            }
            set
            {
                // Setting any of the four delegates to a non-null value also blocks ReadAsync,
                // which refuses to run while monitoring.
                this.displayDelegate = value;
                this.GetMonitor().DisplayCallback = this.displayDelegate;
            }
        }

        /// <summary>
        /// Backing fields for the four monitoring delegates; they survive close and reopen because
        /// ClosePort never clears them.
        /// </summary>
        private PrinterDelegate printerDelegate;

        private DrawerDelegate drawerDelegate;

        private InputDeviceDelegate inputDeviceDelegate;

        private DisplayDelegate displayDelegate;

        /// <summary>
        /// Called by the monitor through IMonitorDelegate. It runs ClosePort directly, without
        /// taking the instance lock or the raw port lock that CloseAsync takes, and leaves the
        /// instance not open so later calls throw NotOpened until OpenAsync runs again.
        /// </summary>
        public void OnCommunicationError(VelvoRiaException exception)
        {
            this.ClosePort();
        }

        /// <summary>
        /// Passed to NativeCommandParser.EncodeCommand by both string PrintAsync overloads together
        /// with the detected emulation and model; it is read at print time, so a change takes
        /// effect on the next print.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Replaced with a fresh object at the start of most public calls, so it only describes the
        /// latest call. A failed auto-switch open puts the per-interface errors in it.
        /// </summary>
        public VelvoRiaErrorDetail ErrorDetail { get; internal set; } = new VelvoRiaErrorDetail();

        /// <summary>
        /// Exposes the setting object built at open, but only while a port exists and the setting
        /// reports firmware; otherwise callers get null rather than an object they cannot use.
        /// </summary>
        public StarPrinterSetting Setting {
            get
            {
                // CurrentPort is null before the first open and after a failed open, so Setting is
                // null then.
                if (this.CurrentPort == null)
                {
                    return null;
                }

                // Null setting and a setting without firmware are treated alike: HasFirmware must
                // return true for the object to be returned.
                if (!(this.setting?.HasFirmware() ?? false))
                {
                    return null;
                }

                return this.setting;
            }
            internal set
            {
                this.setting = value;
            }
        }

        /// <summary>
        /// Set by OpenProcedureAsync through the internal setter; it is built from the port,
        /// information and control channel of that open.
        /// </summary>
        private StarPrinterSetting setting = null;

        /// <summary>
        /// Wraps the raw port opened at open time. Its RawPort is the second lock object taken by
        /// operations; ClosePort purges it but does not set it to null.
        /// </summary>
        private PrinterPortConnection CurrentPort { get; set; } = null;

        /// <summary>
        /// Created at open from the port and model; printing, spooling, spool job status and
        /// configuration all go through it, and its presence decides whether GetMonitor creates a
        /// real monitor.
        /// </summary>
        private PrinterControlChannel CurrentControl { get; set; } = null;

        /// <summary>
        /// Created lazily by GetMonitor once a control channel exists, then reused across later
        /// opens of this instance.
        /// </summary>
        private PrinterMonitor CurrentMonitor { get; set; } = null;

        /// <summary>
        /// Set to true only as the last step of a successful open before the monitor starts, and
        /// back to false by ClosePort; operations check it first and throw NotOpened when false.
        /// </summary>
        private bool IsOpened { get; set; } = false;

        /// <summary>
        /// Lets a caller pass known printer information so that opening can skip model detection
        /// when model and emulation are already known.
        /// </summary>
        internal StarPrinter(StarPrinterInformation _information, StarConnectionSettings _connectionSettings)
        {
            this.Information = _information;
            this.ConnectionSettings = _connectionSettings;
        }

        /// <summary>
        /// Constructor of StarPrinter
        /// </summary>
        /// <param name="connectionSettings">Connection settings compiled using the StarConnectionSettings class.</param>
        public StarPrinter(StarConnectionSettings connectionSettings) : this(null, connectionSettings)
        {
            
        }

        /// <summary>
        /// Opening printer.
        /// </summary>
        public Task OpenAsync()
        {
            LogHelper.Create(this, 158).Log(() => LogHelper.Parameters(this.ConnectionSettings));

            // Every public operation first takes a lock on this instance and then a second lock on
            // CurrentPort.RawPort, always in that order. Keeping that order in new methods avoids two
            // calls each holding one lock and waiting for the other.
            return AsyncLockHelpers.RunLockedAsync2(this, async () => {
                // Clears the error detail from any earlier call; if the auto-switch search fails,
                // it fills a new one with per-interface errors.
                this.ErrorDetail = new VelvoRiaErrorDetail();

                // A second open on an already open instance is rejected rather than replacing the
                // live port.
                if (this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.AlreadyOpened));
                    LogHelper.Create(this, 167).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // OpenTimeout is one budget in milliseconds shared by every step of the open, from
                // connecting through detection, flush and identifier lookup.
                await this.OpenProcedureAsync(this.OpenTimeout).ConfigureAwait(false);
            }, -1);
        }

        /// <summary>
        /// Closing printer.
        /// </summary>
        public Task CloseAsync()
        {
            LogHelper.Create(this, 177).Log(() => LogHelper.Parameters());

            // Closing runs under the instance lock and, inside CloseProcedureAsync, under the raw
            // port lock, so it waits for any running operation to finish.
            return AsyncLockHelpers.RunLockedAsync2(this, this.CloseProcedureAsync, -1);
        }

        /// <summary>
        /// Used to receive printer responses.
        /// </summary>
        /// <param name="size"> Maximum number of receive bytes </param>
        /// <returns>Bytes received from printer.</returns>
        public Task<byte[]> ReadAsync(int size)
        {
            // The size is passed through unchanged to the port's ReadAsync, which decides how many
            // bytes actually come back.
            LogHelper.Create(this, 203).Log(() => LogHelper.Parameters(size));

            return AsyncLockHelpers.RunLockedAsync<byte[]>(this, async () => {
                // Reset before the checks, so a NotOpened failure leaves an empty error detail.
                this.ErrorDetail = new VelvoRiaErrorDetail();

                // CurrentPort can still be set after a close, so the open flag, not the port,
                // decides whether operations may run.
                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 212).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Reaching here with the open flag set and no port means the two got out of step;
                // that is reported as an unknown error.
                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 218));
                    LogHelper.Create(this, 219).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Raw reads are refused while any monitoring delegate is set; all four are
                // checked, so clearing only some of them is not enough.
                if (this.PrinterDelegate != null || this.DrawerDelegate != null || this.InputDeviceDelegate != null || this.DisplayDelegate != null)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.MethodNotAvailableDuringMonitoringPrinter));
                    LogHelper.Create(this, 227).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }
                // The outer lock on this instance is still held while the inner lock on
                // CurrentPort.RawPort is taken, so a close cannot swap CurrentPort out partway through a
                // read.
                return await AsyncLockHelpers.RunLockedAsync<byte[]>(this.CurrentPort.RawPort, async () => await this.ReadFromPortAsync(size).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1);
        }

        /// <summary>
        /// Used to transmit commands to printer.
        /// </summary>
        /// <param name="data">
        /// Command byte string you want to send.
        /// </param>
        /// <param name="timeout">
        /// Timeout of sending in milliseconds.
        /// </param>
        public Task WriteAsync(IEnumerable<byte> data, int timeout = 10000)
        {
            // The timeout parameter, not PrintTimeout, limits this write; it defaults to 10000 ms.
            LogHelper.Create(this, 240).Log(() => LogHelper.Parameters(data, timeout));

            // Unlike ReadAsync, writing is allowed while monitoring delegates are set.
            return AsyncLockHelpers.RunLockedAsync2(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 249).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 255));
                    LogHelper.Create(this, 256).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Bytes go to the port as given, without passing through the control channel or
                // any command encoding.
                await AsyncLockHelpers.RunLockedAsync2(this.CurrentPort.RawPort, async () => await this.WriteToPortAsync(data, timeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1);
        }

        /// <summary>
        /// Prints the specified commands on the printer.
        /// The method is for official XpandCommand developers support.
        /// </summary>
        /// <param name="data">
        /// Printer commands
        /// </param>
        public async Task PrintAsync(IEnumerable<byte> data)
        {
            // The bytes are sent as given, but through the control channel rather than straight to
            // the port, and limited by PrintTimeout.
            LogHelper.Create(this, 269).Log(() => LogHelper.Parameters(data));

            await AsyncLockHelpers.RunLockedAsync2(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 278).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 284));
                    LogHelper.Create(this, 285).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // SendToPrinterAsync hands the bytes to CurrentControl.WriteDataAsync with
                // PrintTimeout.
                await AsyncLockHelpers.RunLockedAsync2(this.CurrentPort.RawPort, async () => await this.SendToPrinterAsync(data, this.PrintTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Prints the specified text on the printer.
        /// You can estimate the result of the StarXpandCommand class.
        /// </summary>
        /// <param name="commands">
        /// StarXpandCommand string.
        /// </param>
        public async Task PrintAsync(string commands)
        {
            // The command text is encoded for the detected emulation and model before sending, so
            // it needs Information as well as an open port.
            LogHelper.Create(this, 298).Log(() => LogHelper.Parameters(commands));

            await AsyncLockHelpers.RunLockedAsync2(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 307).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Information is checked here too because the encoder below reads its Emulation
                // and Model.
                if (this.Information == null || this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 313));
                    LogHelper.Create(this, 314).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Encoding happens inside the raw port lock, so an encoder exception is raised
                // while both locks are held and nothing is sent.
                await AsyncLockHelpers.RunLockedAsync2(this.CurrentPort.RawPort, async () => {
                    // Template and the detected emulation and model steer the encoding; a
                    // different Template for the same text may give different bytes.
                    byte[] xposCommand = new NativeCommandParser().EncodeCommand(commands, this.Template, this.Information.Emulation, this.Information.Model);
                    await this.SendToPrinterAsync(xposCommand, this.PrintTimeout).ConfigureAwait(false);
                }, -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Prints the specified text on the printer.
        /// You can estimate the result of the StarXpandCommand class.
        /// </summary>
        /// <param name="commands">
        /// StarXpandCommand string.
        /// </param>
        /// <param name="starSpoolJobSettings">
        /// Setting of spool job.
        /// </param>
        public async Task<int> PrintAsync(string commands, StarSpoolJobSettings starSpoolJobSettings)
        {
            // Same encoding as the plain string overload, but the bytes are queued as a spool job
            // and the int from the control channel's SpoolAsync is returned as is.
            LogHelper.Create(this, 331).Log(() => LogHelper.Parameters(commands));

            return await AsyncLockHelpers.RunLockedAsync<int>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 340).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Information must be present for the encoder, as in the non-spooled overload.
                if (this.Information == null || this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 346));
                    LogHelper.Create(this, 347).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // The int returned by PrintSpooledToPrinterAsync passes out through both locks
                // unchanged.
                return await AsyncLockHelpers.RunLockedAsync<int>(this.CurrentPort.RawPort, async () => {
                    // Encoded exactly as in the non-spooled overload; only the sending step
                    // differs.
                    byte[] xposCommand = new NativeCommandParser().EncodeCommand(commands, this.Template, this.Information.Emulation, this.Information.Model);
                    return await this.PrintSpooledToPrinterAsync(xposCommand, starSpoolJobSettings, this.PrintTimeout).ConfigureAwait(false);
                }, -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtains the printer status.
        /// </summary>
        public Task<StarPrinterStatus> GetStatusAsync()
        {
            LogHelper.Create(this, 363).Log(() => LogHelper.Parameters());

            // The checks and the inner lock live in GetStatusProcedureAsync; this wrapper only
            // adds the instance lock.
            return AsyncLockHelpers.RunLockedAsync<StarPrinterStatus>(this, this.GetStatusProcedureAsync, -1);
        }

        /// <summary>
        /// this api is for retrieving the status of spool job
        /// </summary>
        /// <param name="jobId">target spool job id</param>
        /// <returns>spool job status</returns>
        public Task<StarSpoolJobStatus> GetSpoolJobStatusAsync(int jobId)
        {
            // The job id is not logged; only an empty parameter entry is written.
            LogHelper.Create(this, 392).Log(() => LogHelper.Parameters());

            // Spool job queries are limited by GetStatusTimeout, the same budget as printer
            // status.
            return AsyncLockHelpers.RunLockedAsync<StarSpoolJobStatus>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 401).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 407));
                    LogHelper.Create(this, 408).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // The job id is passed unchanged to the control channel's GetSpoolJobStatus.
                return await AsyncLockHelpers.RunLockedAsync<StarSpoolJobStatus>(this.CurrentPort.RawPort, async () => await this.GetSpoolJobStatusFromPrinterAsync(jobId, this.GetStatusTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1);
        }

        /// <summary>
        /// this api is for retrieving the status of spool jobs
        /// </summary>
        /// <param name="size">size of spool job status you want</param>
        /// <returns>list of the spool job status</returns>
        public Task<List<StarSpoolJobStatus>> GetSpoolJobStatusListAsync(int size)
        {
            // The size is passed to the control channel's GetSpoolJobStatuses and is not checked
            // here, so zero or negative values reach it as given.
            LogHelper.Create(this, 421).Log(() => LogHelper.Parameters());

            return AsyncLockHelpers.RunLockedAsync<List<StarSpoolJobStatus>>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 430).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 436));
                    LogHelper.Create(this, 437).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Same checks and locking as GetSpoolJobStatusAsync, with GetStatusTimeout as the
                // limit.
                return await AsyncLockHelpers.RunLockedAsync<List<StarSpoolJobStatus>>(this.CurrentPort.RawPort, async () => await this.GetSpoolJobStatusListFromPrinterAsync(size, this.GetStatusTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1);
        }

        /// <summary>
        /// Set StarConfiguration to printer
        /// </summary>
        /// <param name="starConfiguration">StarConfiguration command text</param>
        public async Task<StarConfigurationSetResult> SetStarConfigurationAsync(string starConfiguration)
        {
            // The configuration text is not logged, only an empty parameter entry.
            LogHelper.Create(this, 450).Log(() => LogHelper.Parameters());

            return await AsyncLockHelpers.RunLockedAsync<StarConfigurationSetResult>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 459).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 465));
                    LogHelper.Create(this, 466).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // StarConfigurationTimeout, 90000 ms by default, limits the set; the text goes to
                // the control channel's SetConfiguration as given.
                return await AsyncLockHelpers.RunLockedAsync<StarConfigurationSetResult>(this.CurrentPort.RawPort, async () => await this.SetStarConfigurationToPrinterAsync(starConfiguration, this.StarConfigurationTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Get StarConfiguration from printer
        /// </summary>
        /// <param name="password">If you want to get StarConfiguration with creating password</param>
        /// <returns>StarConfiguration command text</returns>
        public async Task<string> GetStarConfigurationAsync(string password = null)
        {
            // A null password is passed through to the control channel as is;
            // GetDefaultStarConfigurationAsync always passes null.
            LogHelper.Create(this, 479).Log(() => LogHelper.Parameters());

            return await AsyncLockHelpers.RunLockedAsync<string>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 488).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 494));
                    LogHelper.Create(this, 495).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Uses the generic query path with the GetStarConfiguration command and
                // StarConfigurationTimeout.
                return await AsyncLockHelpers.RunLockedAsync<string>(this.CurrentPort.RawPort, async () => await this.ExecuteCommandAsync(QueryCommand.GetStarConfiguration, password, this.StarConfigurationTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Get default StarConfiguration from printer
        /// </summary>
        public async Task<string> GetDefaultStarConfigurationAsync()
        {
            // Same checks and locking as GetStarConfigurationAsync; only the query command differs
            // and no password is sent.
            LogHelper.Create(this, 508).Log(() => LogHelper.Parameters());

            return await AsyncLockHelpers.RunLockedAsync<string>(this, async () => {
                this.ErrorDetail = new VelvoRiaErrorDetail();

                if (!this.IsOpened)
                {
                    VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                    LogHelper.Create(this, 517).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                if (this.CurrentPort == null)
                {
                    VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 523));
                    LogHelper.Create(this, 524).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // The GetDefaultStarConfiguration query goes through ExecuteCommandAsync with a
                // null password.
                return await AsyncLockHelpers.RunLockedAsync<string>(this.CurrentPort.RawPort, async () => await this.ExecuteCommandAsync(QueryCommand.GetDefaultStarConfiguration, null, this.StarConfigurationTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
            }, -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the open under the instance lock only: connect a raw port, detect information,
        /// check the model, apply BLE tweaks, wrap the port and flush it, maybe store the
        /// connection identifier, build control and setting, set the open flag, start the monitor.
        /// Every step gets what is left of _timeout. For example, with 10000 ms and a 3000 ms
        /// connect, detection gets about 7000 ms. A failure after connecting closes and unregisters
        /// the raw port and clears CurrentPort; a failure while connecting propagates with nothing
        /// to undo.
        /// </summary>
        private async Task OpenProcedureAsync(int _timeout)
        {
            // Measures time spent so each later step gets only what remains of the budget.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            RawPort2 rawPort = null;

            // For BLE, a device the locator cannot find charges the elapsed time to the budget and
            // stops the stopwatch, which is restarted below before detection.
            if (this.ConnectionSettings.InterfaceType == InterfaceType.BluetoothLE && BluetoothDeviceLocator.GetDevice(this.ConnectionSettings.Identifier, InterfaceType.BluetoothLE) == null)
            {
                sw.Stop();
                _timeout -= (int)sw.ElapsedMilliseconds;
            }

            // With auto switch enabled, a port on any known interface may be returned; a null
            // result means no connection identifier was found and the plain connect below is used.
            if (this.ConnectionSettings.AutoSwitchInterface)
            {
                rawPort = await this.OpenAutoSwitchRawPortAsync(_timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
            }

            // Plain connect on the configured interface, also the fallback when auto switch found
            // no identifier.
            if (rawPort == null)
            {
                rawPort = await PortRegistry.ConnectAsync(this.ConnectionSettings, _timeout - (int)sw.ElapsedMilliseconds, null).ConfigureAwait(false);
            }

            // Restarts the stopwatch from zero only when the BLE branch above stopped it;
            // otherwise it keeps running from the start of the open.
            if (!sw.IsRunning)
            {
                sw.Restart();
            }

            // From here on a raw port exists, so any failure must close and unregister it in the
            // catch block.
            try
            {
                // Reuses known information where possible; otherwise this probes the printer over
                // the raw port and throws for an unknown model or emulation.
                this.Information = await this.DetectInformationAsync(rawPort, _timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
                LogHelper.Create(this, 583).Log(() => this.InformationLogText());

                // The model is checked with HasBlackMarkSensor; a model for which it returns false
                // ends the open with an unsupported model error and the raw port is released by
                // the catch block.
                if (!PrinterSpecExtensions.HasBlackMarkSensor(this.Information.Model))
                {
                    VelvoRiaUnsupportedModelException velvoRiaException = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                    LogHelper.Create(this, 589).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Only BLE raw ports get the write option and the wait below; other interfaces go
                // straight to building the port.
                if (rawPort is BleRawPort)
                {
                    // BLE specific.
                    if (PrinterSpecExtensions.SupportsCodePage(this.Information.Model))
                    {
                        ((BleRawPort)rawPort).WriteOption = GattWriteOption.WriteWithoutResponse;
                    }

                    // A positive value from GetCharacterWidth for the model is used as a delay in
                    // milliseconds before the port is built; zero or negative skips the delay.
                    int waitTime = PrinterSpecExtensions.GetCharacterWidth(this.Information.Model);
                    if (waitTime > 0)
                    {
                        await Task.Delay(waitTime).ConfigureAwait(false);
                    }
                }

                // The port type is chosen from the detected emulation and model, so detection must
                // finish before this line.
                this.CurrentPort = PrinterPortFactory.CreatePort(rawPort, this.Information.Emulation, this.Information.Model);
                // Flushing uses what is left of the open budget.
                await this.CurrentPort.FlushAsync(_timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);

                // Save Connection Identifier for AutoSwitchInterface
                if (PrinterSpecExtensions.HasPaperCutter(this.Information.Model) && this.ConnectionSettings.AutoSwitchInterface)
                {
                    // Only runs for models where HasPaperCutter is true and auto switch is on; it
                    // reads the printer's identifiers over the new port, records which identifier
                    // the user gave, saves them for later auto-switch opens and keeps them on
                    // Information.
                    StarConnectionIdentifier connectionIdentifier = await ConnectionIdentifierStore.GetAsync(this.CurrentPort, _timeout - (int)sw.ElapsedMilliseconds).ConfigureAwait(false);
                    connectionIdentifier.SpecifiedIdentifier = this.ConnectionSettings.Identifier;
                    ConnectionIdentifierStore.Save(connectionIdentifier);
                    this.Information.ConnectionIdentifier = connectionIdentifier;
                }

                // The control channel needs the built port and the model; later printing and
                // configuration calls fail with an unknown error if it is missing.
                this.CurrentControl = PrinterEmulationFactory.CreateEmulation(this.CurrentPort, this.Information.Model);
                // Built last among the objects because it takes the port, information and control
                // channel.
                this.Setting = new StarPrinterSetting(this.CurrentPort, this.Information, this.CurrentControl, this);
                // Set before the monitor starts, so the monitor sees an opened printer.
                this.IsOpened = true;

                // StartMonitor runs after CurrentControl is set, which is what lets GetMonitor
                // create and keep a real monitor.
                this.StartMonitor();
            }
            catch (Exception)
            {
                // Releases the raw port on failure so it is not left registered while the instance
                // is not open.
                if (rawPort != null)
                {
                    rawPort?.Close2();
                    PortRegistry.RemovePort(rawPort);
                }

                // Clears the port so Setting returns null and operations cannot use a half-built
                // port.
                this.CurrentPort = null;
                throw;
            }
        }

        /// <summary>
        /// Called under the instance lock. Closing a not-open instance is a silent no-op, and an
        /// open flag with no port is only logged, not thrown.
        /// </summary>
        private Task CloseProcedureAsync()
        {
            // Reset even when there is nothing to close.
            this.ErrorDetail = new VelvoRiaErrorDetail();

            if (!this.IsOpened)
            {
                return Task.CompletedTask;
            }

            if (this.CurrentPort == null)
            {
                LogHelper.Create(this, 190).Log(() => UnexpectedState.Describe(this, 190));
                return Task.CompletedTask;
            }

            // ClosePort runs under the raw port lock, so it cannot interleave with a read, write
            // or print that holds that lock.
            return AsyncLockHelpers.RunLockedAsync(this.CurrentPort.RawPort, () => this.ClosePort(), -1);
        }

        /// <summary>
        /// Detaches the monitor first so it stops before the port is purged, then removes the
        /// printer from the registry and clears the open flag. CurrentPort, CurrentControl and
        /// Information are left in place; a later open replaces the port and control channel.
        /// </summary>
        private void ClosePort()
        {
            this.CurrentMonitor.OnPrinterDetached();
            // Purge is skipped when no port exists; the registry removal below is guarded the same
            // way.
            this.CurrentPort?.Purge();
            if (this.CurrentPort != null)
            {
                PortRegistry.RemoveDiscoveredPrinter(this.CurrentPort);
            }
            // After this, every operation except OpenAsync and CloseAsync throws NotOpened.
            this.IsOpened = false;
        }

        /// <summary>
        /// Body of GetStatusAsync, run under the instance lock: checks the open flag and port, then
        /// takes the raw port lock and reads status with GetStatusTimeout.
        /// </summary>
        private async Task<StarPrinterStatus> GetStatusProcedureAsync()
        {
            this.ErrorDetail = new VelvoRiaErrorDetail();

            if (!this.IsOpened)
            {
                VelvoRiaInvalidOperationException velvoRiaException = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
                LogHelper.Create(this, 372).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            if (this.CurrentPort == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 378));
                LogHelper.Create(this, 379).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            // Status comes from the port, not the control channel, so it works without a control
            // channel.
            return await AsyncLockHelpers.RunLockedAsync<StarPrinterStatus>(this.CurrentPort.RawPort, async () => await this.GetStatusFromPortAsync(this.GetStatusTimeout).ConfigureAwait(false), -1).ConfigureAwait(false);
        }

        /// <summary>
        /// Works only on the port; callers already hold both locks.
        /// </summary>
        private Task<byte[]> ReadFromPortAsync(int _size)
        {
            if (this.CurrentPort == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 666));
                LogHelper.Create(this, 667).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            // Returns the port's task directly without awaiting, so exceptions surface when the
            // caller awaits it.
            return this.CurrentPort.ReadAsync(_size);
        }

        /// <summary>
        /// Writes through the port, bypassing the control channel that PrintAsync uses.
        /// </summary>
        private async Task WriteToPortAsync(IEnumerable<byte> _data, int _timeout)
        {
            if (this.CurrentPort == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 678));
                LogHelper.Create(this, 679).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            await this.CurrentPort.WriteAsync(_data, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Shared by the byte and string PrintAsync overloads; the control channel decides how the
        /// data is written.
        /// </summary>
        private async Task SendToPrinterAsync(IEnumerable<byte> _data, int _timeout)
        {
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 690));
                LogHelper.Create(this, 691).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            await this.CurrentControl.WriteDataAsync(_data, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds host details for the spool job and then queues the data through the control
        /// channel. The application name is empty if reading it throws; the local address is filled
        /// only for LAN connections with a non-empty port identifier, using the local address that
        /// Ipv4NetworkHelper finds in that identifier's subnet.
        /// </summary>
        private async Task<int> PrintSpooledToPrinterAsync(IEnumerable<byte> _data, StarSpoolJobSettings _spoolJobSettings, int _timeout)
        {
            // Starts empty so a failed lookup below still gives a usable value.
            var applicationName = "";
            try
            {
                // Any exception here is swallowed, leaving the empty name.
                applicationName = AppDomain.CurrentDomain.FriendlyName;
            }
            catch { }
            var deviceName = Environment.MachineName;
            var osVersion = Environment.OSVersion.VersionString;
            var localAddress = "";
            // Only LAN connections report a local address; other interfaces send an empty one.
            if(ConnectionSettings.InterfaceType == InterfaceType.Lan)
            {
                // A missing port gives an empty identifier, which skips the subnet lookup.
                var identifier = CurrentPort?.RawPort.Identifier ?? "";
                if(identifier.Length != 0)
                {
                    localAddress = Ipv4NetworkHelper.FindLocalAddressInSubnet(identifier);
                }
            }

            // The note field is fixed to "C#"; the other fields come from the lookups above.
            var starSpoolJobSettingsAdditionalInfo = new StarSpoolJobSettingsAdditionalInfo(
                note: "C#",
                appInfo: applicationName,
                hostModel: deviceName,
                hostOS: osVersion,
                hostIP: localAddress);

            // The control channel is checked only after the host details are gathered, so a
            // missing channel still costs those lookups.
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 728));
                LogHelper.Create(this, 729).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            // Returns the control channel's SpoolAsync result unchanged.
            return await this.CurrentControl.SpoolAsync(_data, _spoolJobSettings, starSpoolJobSettingsAdditionalInfo, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Status reads go through the port; the returned task is passed back without awaiting.
        /// </summary>
        private Task<StarPrinterStatus> GetStatusFromPortAsync(int _timeout)
        {
            if (this.CurrentPort == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 740));
                LogHelper.Create(this, 741).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return this.CurrentPort.GetStatusAsync(_timeout);
        }

        /// <summary>
        /// The job id and timeout are passed to the control channel unchanged.
        /// </summary>
        private async Task<StarSpoolJobStatus> GetSpoolJobStatusFromPrinterAsync(int _jobId, int _timeout)
        {
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 752));
                LogHelper.Create(this, 753).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return await this.CurrentControl.GetSpoolJobStatus(_jobId, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// The size and timeout are passed to the control channel unchanged.
        /// </summary>
        private async Task<List<StarSpoolJobStatus>> GetSpoolJobStatusListFromPrinterAsync(int _size, int _timeout)
        {
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 764));
                LogHelper.Create(this, 765).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return await this.CurrentControl.GetSpoolJobStatuses(_size, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Generic query path used by both configuration getters; the command picks what is read
        /// and the password may be null.
        /// </summary>
        private async Task<string> ExecuteCommandAsync(QueryCommand command, string password, int _timeout)
        {
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 788));
                LogHelper.Create(this, 789).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return await this.CurrentControl.ExecuteCommand(command, password, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the configuration text to the control channel and returns its result unchanged.
        /// </summary>
        private async Task<StarConfigurationSetResult> SetStarConfigurationToPrinterAsync(string _starConfiguration, int _timeout)
        {
            if (this.CurrentControl == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 776));
                LogHelper.Create(this, 777).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return await this.CurrentControl.SetConfiguration(_starConfiguration, _timeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Picks a connection identifier and runs the auto-switch search with it. It returns null
        /// without trying any port when no identifier is found, so the caller falls back to a plain
        /// connect.
        /// </summary>
        private async Task<RawPort2> OpenAutoSwitchRawPortAsync(int _timeout)
        {
            RawPort2 rawPort = null;
            StarConnectionIdentifier conIdentifier;

            // Identifiers already on Information are used only when all of them are set; otherwise
            // the stored copy is looked up.
            if (this.Information != null && this.Information.ConnectionIdentifier.AllIdentifierSet())
            {
                conIdentifier = this.Information.ConnectionIdentifier;
            }
            else
            {
                // May return null when nothing was saved for this printer.
                conIdentifier = this.GetStoredConnectionIdentifier();
            }

            // A found identifier starts the search, which either returns a port or throws with
            // per-interface errors.
            if (conIdentifier != null)
            {
                rawPort = await this.OpenRawPortWithAutoSwitchInterfaceAsync(this.ConnectionSettings, conIdentifier, _timeout).ConfigureAwait(false);
            }

            return rawPort;
        }

        /// <summary>
        /// Open raw port by auto switch interface function
        /// </summary>
        /// <param name="_connectionSettings">selected connection settings by user</param>
        /// <param name="connectionIdentifier">connection identifier</param>
        /// <param name="_timeout">wait time for open</param>
        /// <returns>Opened raw port</returns>
        private async Task<RawPort2> OpenRawPortWithAutoSwitchInterfaceAsync(StarConnectionSettings _connectionSettings, StarConnectionIdentifier connectionIdentifier, int _timeout)
        {
            // Tries the configured interface and then the other interfaces in the identifier, pass
            // after pass, until a port opens or the stopwatch passes _timeout. Each pass gives
            // every attempt a longer wait, capped to the time left. BLE is tried only when it is
            // the configured interface. If nothing opens, ErrorDetail gets the last error per
            // interface and a communication exception is thrown.
            RawPort2 toReturn = null;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            InterfaceType interfaceType = _connectionSettings.InterfaceType;
            string identifier = _connectionSettings.Identifier;
            string macAddress = connectionIdentifier.MacAddress;
            string wmacAddress = connectionIdentifier.WlanMacAddress;
            string BTAddress = connectionIdentifier.BluetoothAddress;
            string BTLeAddress = connectionIdentifier.BluetoothLeAddress;
            string USBSerialNumber = connectionIdentifier.UsbSerialNumber;
            // Unknown addresses must use UnavailableFormat, not null; any null address aborts
            // before anything is tried.
            if (macAddress == null || wmacAddress == null || BTAddress == null || BTLeAddress == null || USBSerialNumber == null)
            {
                VelvoRiaUnknownException velvoRiaException = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 845));
                LogHelper.Create(this, 846).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            // Decides whether classic Bluetooth is tried as a fallback; it stays false if
            // Bluetooth is unsupported, the device is not found, or the lookup throws.
            bool isSearchedNonBLE = false;

            try
            {
                // The lookup runs once before the loop, so a classic Bluetooth device that appears
                // later is not tried as a fallback.
                if (BluetoothDeviceLocator.IsSupported)
                {
                    BluetoothDeviceInformation btInfo = BluetoothDeviceLocator.GetDevice(BTAddress, InterfaceType.Bluetooth);
                    BluetoothDeviceInformation bleInfo = BluetoothDeviceLocator.GetDevice(BTLeAddress, InterfaceType.BluetoothLE);

                    isSearchedNonBLE = btInfo != null;
                }
            }
            catch (Exception)
            {}

            // Pre-filled with null for all four interfaces, so ErrorDetail lists each one even if
            // it was never tried. A later pass overwrites an earlier pass's error for the same
            // interface, and exceptions that are not VelvoRiaException are swallowed without being
            // recorded.
            Dictionary<InterfaceType, VelvoRiaException> errInfo = new Dictionary<InterfaceType, VelvoRiaException>();
            errInfo.Add(InterfaceType.Lan, null);
            errInfo.Add(InterfaceType.Bluetooth, null);
            errInfo.Add(InterfaceType.Usb, null);
            errInfo.Add(InterfaceType.BluetoothLE, null);

            // Counts completed passes; each pass adds 1000 ms to the USB, LAN and BLE waits.
            int loopCount = 0;

            while (true)
            {
                // USB and classic Bluetooth attempts wait 2000 ms on the first pass, 3000 ms on
                // the second, and so on.
                int usbLinkWaitTime = 2000 + 1000 * loopCount;

                int btiWaitTime = 1000 + 1000 * loopCount;

                // The BLE wait starts from the whole budget, less the USB and LAN waits when those
                // addresses are known, then is clamped. For example, with 10000 ms and both known
                // on pass 0: 10000 - 2000 - 1000 = 7000, raised to 15000. Below 5000 it becomes
                // 5000; 15000 or more stays as is.
                int btleOpenTimeout = _timeout;

                // Time is set aside for the USB attempt only if a USB serial number is known.
                if (USBSerialNumber != StarConnectionIdentifier.UnavailableFormat)
                {
                    btleOpenTimeout -= usbLinkWaitTime;
                }
                if (macAddress != StarConnectionIdentifier.UnavailableFormat || wmacAddress != StarConnectionIdentifier.UnavailableFormat)
                {
                    btleOpenTimeout -= btiWaitTime;
                }
                // Clamping gives either 5000 or at least 15000; values from 5000 up to 15000 are
                // raised to 15000.
                if(btleOpenTimeout < 5000)
                {
                    btleOpenTimeout = 5000;
                }
                else if (btleOpenTimeout < 15000)
                {
                    btleOpenTimeout = 15000;
                }
                // Later passes wait longer: on pass 1 with the same numbers, 10000 - 3000 - 2000 =
                // 5000, raised to 15000, plus 1000 gives 16000.
                btleOpenTimeout += 1000 * loopCount;

                try
                {
                    int nextWaitTime;
                    // The configured interface is tried first on every pass.
                    if (interfaceType == InterfaceType.Lan)
                    {
                        // Each wait is capped to the time left: with a 10000 ms budget, 9500 ms
                        // elapsed and a 1000 ms wait, the attempt gets 500 ms.
                        nextWaitTime = stopWatch.ElapsedMilliseconds + btiWaitTime < _timeout ? btiWaitTime : _timeout - (int)stopWatch.ElapsedMilliseconds;

                        List<string> wsdMacList = new List<string>();
                        // Addresses equal to the normalized configured identifier are left out of
                        // the list, since the configured identifier is already used for this
                        // connect.
                        string dummyMacAddress = StringHelpers.NormalizeAddress(identifier);
                        if (macAddress != StarConnectionIdentifier.UnavailableFormat && macAddress != dummyMacAddress)
                        {
                            wsdMacList.Add(macAddress);
                        }

                        if (wmacAddress != StarConnectionIdentifier.UnavailableFormat && wmacAddress != dummyMacAddress)
                        {
                            wsdMacList.Add(wmacAddress);
                        }

                        // Connects with the user's settings plus the extra MAC addresses to look
                        // for.
                        toReturn = await PortRegistry.ConnectAsync(_connectionSettings, nextWaitTime, wsdMacList).ConfigureAwait(false);
                    }
                    else
                    {
                        // A BLE configured interface uses the clamped BLE wait; USB and classic
                        // Bluetooth use the USB wait.
                        if (interfaceType == InterfaceType.BluetoothLE)
                        {
                            nextWaitTime = stopWatch.ElapsedMilliseconds + btleOpenTimeout < _timeout ? btleOpenTimeout : _timeout - (int)stopWatch.ElapsedMilliseconds;
                        }
                        else
                        {
                            nextWaitTime = stopWatch.ElapsedMilliseconds + usbLinkWaitTime < _timeout ? usbLinkWaitTime : _timeout - (int)stopWatch.ElapsedMilliseconds;
                        }

                        toReturn = await PortRegistry.ConnectAsync(_connectionSettings, nextWaitTime, null).ConfigureAwait(false);
                    }
                }
                catch (VelvoRiaException starException)
                {
                    // Only library exceptions are recorded; the pass continues to the fallback
                    // interfaces either way.
                    errInfo[interfaceType] = starException;
                }
                catch (Exception)
                { }

                // Will search in the other interface
                if (toReturn == null && _timeout >= stopWatch.ElapsedMilliseconds)
                {
                    // Fallbacks run only while no port is open and the budget is not used up, and
                    // each is skipped for the interface already tried above.
                    try
                    {
                        // USB is tried only when a serial number is known and USB was not the
                        // configured interface.
                        if (interfaceType != InterfaceType.Usb && USBSerialNumber != StarConnectionIdentifier.UnavailableFormat)
                        {
                            int nextWaitTime = stopWatch.ElapsedMilliseconds + usbLinkWaitTime < _timeout ? usbLinkWaitTime : _timeout - (int)stopWatch.ElapsedMilliseconds;
                            // A new settings object for USB is used with auto switch turned off.
                            toReturn = await PortRegistry.ConnectAsync(new StarConnectionSettings(InterfaceType.Usb, USBSerialNumber, false), nextWaitTime, null).ConfigureAwait(false);
                        }
                    }
                    catch (VelvoRiaException starException)
                    {
                        errInfo[InterfaceType.Usb] = starException;
                    }
                    catch (Exception)
                    { }
                    // Classic Bluetooth is tried only when the earlier lookup found the device and
                    // no port is open yet.
                    if (toReturn == null && _timeout >= stopWatch.ElapsedMilliseconds)
                    {
                        if (isSearchedNonBLE)
                        {
                            try
                            {
                                // Skipped when Bluetooth was the configured interface or its
                                // address is unknown; it gets the USB-sized wait.
                                if (interfaceType != InterfaceType.Bluetooth && BTAddress != StarConnectionIdentifier.UnavailableFormat)
                                {
                                    int nextWaitTime = stopWatch.ElapsedMilliseconds + usbLinkWaitTime < _timeout ? usbLinkWaitTime : _timeout - (int)stopWatch.ElapsedMilliseconds;
                                    toReturn = await PortRegistry.ConnectAsync(new StarConnectionSettings(InterfaceType.Bluetooth, BTAddress, false), nextWaitTime, null).ConfigureAwait(false);
                                }
                            }
                            catch (VelvoRiaException starException)
                            {
                                errInfo[InterfaceType.Bluetooth] = starException;
                            }
                            catch (Exception)
                            { }
                        }
                        // LAN is the last fallback in a pass.
                        if (toReturn == null && _timeout >= stopWatch.ElapsedMilliseconds)
                        {
                            try
                            {
                                // Skipped when LAN was the configured interface. Unlike the first
                                // attempt, the MAC list here keeps every known address.
                                if (interfaceType != InterfaceType.Lan)
                                {
                                    int nextWaitTime = stopWatch.ElapsedMilliseconds + btiWaitTime < _timeout ? btiWaitTime : _timeout - (int)stopWatch.ElapsedMilliseconds;
                                    List<string> wsdMacList = new List<string>();
                                    if (macAddress != StarConnectionIdentifier.UnavailableFormat)
                                    {
                                        wsdMacList.Add(macAddress);
                                    }
                                    if (wmacAddress != StarConnectionIdentifier.UnavailableFormat)
                                    {
                                        wsdMacList.Add(wmacAddress);
                                    }
                                    // Uses a fixed identifier string together with the known MAC
                                    // addresses.
                                    toReturn = await PortRegistry.ConnectAsync(new StarConnectionSettings(InterfaceType.Lan, "001162000000", false), nextWaitTime, wsdMacList).ConfigureAwait(false);
                                }
                            }
                            catch (VelvoRiaException starException)
                            {
                                errInfo[InterfaceType.Lan] = starException;
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
                // Another pass runs while no port is open and elapsed time has not passed the
                // budget; the waits grow by 1000 ms each pass.
                if (toReturn == null && _timeout >= stopWatch.ElapsedMilliseconds)
                {
                    ++loopCount;
                    continue;
                }
                // Leaves the loop with a port, or with none once the budget is spent.
                break;
            }

            // Errors collected across all passes go into a fresh ErrorDetail before the throw, so
            // callers can see why each interface failed.
            if (toReturn == null)
            {
                this.ErrorDetail = new VelvoRiaErrorDetail();
                this.ErrorDetail.AutoSwitchInterfaceOpenErrors = errInfo;
                VelvoRiaCommunicationException velvoRiaException = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed));
                LogHelper.Create(this, 1057).Log(() => LogHelper.Error(velvoRiaException));

                throw velvoRiaException;
            }

            return toReturn;
        }

        /// <summary>
        /// Looks up a saved connection identifier, first from Information and then from one built
        /// from the connection settings. Returns null when neither lookup finds one; throws for an
        /// interface type outside LAN, Bluetooth, BLE and USB.
        /// </summary>
        private StarConnectionIdentifier GetStoredConnectionIdentifier()
        {
            // Null unless a saved entry is found.
            StarConnectionIdentifier connIdentifier = null;

            // Search Saved Connection Information interface name with Serial Number.
            if (this.Information != null)
            {
                // Information is null on a first open without supplied details, so this lookup
                // runs only when it exists.
                connIdentifier = ConnectionIdentifierStore.Load(this.Information.ConnectionIdentifier);
            }

            // A hit from Information wins over the settings-based lookup.
            if (connIdentifier != null)
            {
                return connIdentifier;
            }

            // The configured identifier is put in the address field that matches the interface
            // type, as the key for the saved lookup.
            StarConnectionIdentifier storedConnectionIdentifier;
            // Only the four interface types listed below can be mapped; any other value throws an
            // argument exception.
            switch (this.ConnectionSettings.InterfaceType)
            {
                case InterfaceType.Lan:
                    storedConnectionIdentifier = new StarConnectionIdentifier()
                    {
                        MacAddress = this.ConnectionSettings.Identifier
                    };
                    break;
                case InterfaceType.Bluetooth:
                    storedConnectionIdentifier = new StarConnectionIdentifier()
                    {
                        BluetoothAddress = this.ConnectionSettings.Identifier
                    };
                    break;
                case InterfaceType.BluetoothLE:
                    storedConnectionIdentifier = new StarConnectionIdentifier()
                    {
                        BluetoothLeAddress = this.ConnectionSettings.Identifier
                    };
                    break;
                case InterfaceType.Usb:
                    storedConnectionIdentifier = new StarConnectionIdentifier()
                    {
                        UsbSerialNumber = this.ConnectionSettings.Identifier
                    };
                    break;
                default:
                    VelvoRiaArgumentException velvoRiaException = new VelvoRiaArgumentException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedInterface));
                    LogHelper.Create(this, 1141).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
            }

            // Records the identifier as the user gave it before the format is unified.
            storedConnectionIdentifier.SpecifiedIdentifier = this.ConnectionSettings.Identifier;
            // UnifyFormat is called before Load, so the built key is compared in the same format
            // used for saved entries.
            storedConnectionIdentifier.UnifyFormat();
            // Null here means no saved entry, and the caller then skips the auto-switch search.
            connIdentifier = ConnectionIdentifierStore.Load(storedConnectionIdentifier);
            return connIdentifier;
        }

        /// <summary>
        /// string conversion method
        /// </summary>
        public override string ToString()
        {
            // Text comes from ObjectFormatter rather than a hand-written format.
            return ObjectFormatter.ObjectToString(this);
        }

        /// <summary>
        /// Returns the current Information, filled in by probing the port when the model or
        /// emulation is Unknown or the model was only estimated. With existing Information the same
        /// object is changed in place. Throws unsupported model if the probe still yields Unknown
        /// for either value.
        /// </summary>
        private async Task<StarPrinterInformation> DetectInformationAsync(RawPort2 _port, int _timeout)
        {
            Stopwatch _sw = new Stopwatch();
            _sw.Start();

            StarPrinterInformation information;
            // Reusing the existing object keeps fields such as the connection identifier from an
            // earlier open.
            if (this.Information != null)
            {
                information = this.Information;
            }
            else
            {
                information = new StarPrinterInformation();
            }

            // Probing is skipped only when both values are known and the model was not estimated.
            if (information.Model == StarPrinterModel.Unknown ||
              information.Emulation == StarPrinterEmulation.Unknown ||
              information.ModelDetectionInformation?.IsModelEstimated == true)
            {
                // The specification object is created on the raw port, before the printer port
                // exists.
                PrinterSpecification modelAdapter = PrinterSpecProvider.CreateConnection(_port);

                // Detection time is taken from the open budget passed in.
                await modelAdapter.EnsureDetectedAsync(_timeout - (int)_sw.ElapsedMilliseconds).ConfigureAwait(false);

                // Either value still Unknown after probing ends the open.
                if (modelAdapter.ModelDetectionInformation.Model == StarPrinterModel.Unknown ||
                    modelAdapter.Emulation == StarPrinterEmulation.Unknown)
                {
                    VelvoRiaUnsupportedModelException velvoRiaException = new VelvoRiaUnsupportedModelException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedModel));
                    LogHelper.Create(this, 1098).Log(() => LogHelper.Error(velvoRiaException));

                    throw velvoRiaException;
                }

                // Detection details are copied over together with model and emulation, so a later
                // open can see whether the model was estimated.
                information.ModelDetectionInformation = modelAdapter.ModelDetectionInformation;
                information.Model = modelAdapter.ModelDetectionInformation.Model;
                information.Emulation = modelAdapter.Emulation;
                // The specification object is not needed after this point.
                modelAdapter = null;
            }

            return information;
        }

        /// <summary>
        /// Connects the monitor to this printer and its port: copies in the four stored delegates,
        /// sets this instance as the monitor's sink for events such as OnCommunicationError, then
        /// signals attach. Must run after CurrentControl is set so GetMonitor keeps the monitor it
        /// creates.
        /// </summary>
        private void StartMonitor()
        {
            // The same monitor is reused across reopens once it has been created.
            PrinterMonitor monitor = this.GetMonitor();
            monitor.Printer = this;
            monitor.PrinterCallback = this.PrinterDelegate;
            monitor.DrawerCallback = this.DrawerDelegate;
            monitor.InputDeviceCallback = this.InputDeviceDelegate;
            monitor.DisplayCallback = this.DisplayDelegate;

            // This instance receives the monitor's events, including communication errors that
            // close the port.
            monitor.MonitorSink = this;
            monitor.Port = this.CurrentPort;
            monitor.MonitorSink = this;
            // Called last, after the port and every callback are in place.
            monitor.OnPrinterAttached();
        }

        /// <summary>
        /// Creates and keeps a monitor only once a control channel exists. Before that, each call
        /// returns a new monitor that is not stored, so settings made on it are dropped.
        /// </summary>
        private PrinterMonitor GetMonitor()
        {
            PrinterMonitor monitor = this.CurrentMonitor;
            // Lazy creation happens at most once per instance, since the stored monitor is never
            // cleared.
            if (monitor == null && this.CurrentControl != null)
            {
                monitor = new PrinterMonitor2();
                this.CurrentMonitor = monitor;
            }
            // Falls back to a throwaway monitor so callers never get null.
            return this.CurrentMonitor ?? new PrinterMonitor2();
        }

        /// <summary>
        /// Text used for the Information log line written after detection in OpenProcedureAsync.
        /// </summary>
        private string InformationLogText()
        {
            return string.Format("Information - {0}", this.Information);
        }
    }
}
