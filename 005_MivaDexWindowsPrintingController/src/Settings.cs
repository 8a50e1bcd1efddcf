/*
 * Holds the controller settings for one named printer in memory and keeps them in step with stored
 * values. The constructor opens a printer handle through PrinterDataHelper. Initialize then reads
 * each setting under the "\" key of that handle, accepts it only inside a fixed range, and
 * otherwise substitutes a default. Several defaults depend on the printer's driver name, matched
 * against a table of exact strings. Property setters update the cached field and write the value
 * back; the paper-near-end value is the exception and goes to a key under HKEY_LOCAL_MACHINE.
 * Dispose closes the handle, after which the properties and the two Get…Value readers throw
 * ObjectDisposedException.
 */
using System;

using Microsoft.Win32;

namespace MivaDex.WindowsPrintingController.Configuration3
{
    /// <summary>
    /// Created per printer name, and that name is also the object name in every
    /// ObjectDisposedException this class throws.
    /// </summary>
    public class Settings : IDisposable
    {
        #region Member Variables

        /// <summary>
        /// Set once by Dispose and never reset, so a disposed instance cannot be reopened. It is
        /// checked at the top of every property accessor and of GetIntValue and GetBoolValue.
        /// </summary>
        private bool                                    disposed;
        private string                                  printerName;
        /// <summary>
        /// Handle returned by PrinterDataHelper.OpenPrinter in the constructor. Every printer-data
        /// read and write and every driver-name lookup passes it. Dispose closes it and sets it
        /// back to IntPtr.Zero.
        /// </summary>
        private IntPtr                                  printer;

        /// <summary>
        /// The cached settings below stay at zero or false until Initialize fills them. After that,
        /// each one changes only through its property setter.
        /// </summary>
        private int                                     openPortTimeout;
        private int                                     ioTimeout;
        private int                                     ioTimeout2;
        private int                                     jobProgressTimeout;
        private bool                                    backGroundStatusIsEnabled;
        private int                                     backGroundStatusInterval;
        private Boolean                                 relinkPort;
        private Boolean                                 clearCommandParserBeforeJob;
        private Boolean                                 clearPrintBufferBeforeJob;
        private Boolean                                 doCheckedBlockPrinting;
        private Boolean                                 autoRestartFailedJobs;
        private Boolean                                 resetDeviceOnJobFailure;
        /// <summary>
        /// Unlike the other settings, this value is kept in the registry, not in printer data. It
        /// ends up 0 whenever the registry read fails.
        /// </summary>
        private int                                     paperNearEndStatusName;

        #endregion

        #region Constants

        /// <summary>
        /// Fallback values used when a stored setting cannot be read or lies outside its accepted
        /// range. The job progress timeout has three variants, which GetJobProgressTimeout chooses
        /// by driver name.
        /// </summary>
        public const int                                OPEN_PORT_TIMEOUT_DEFAULT = 15;
        public const int                                IO_TIMEOUT_DEFAULT = 5;
        public const int                                IO_TIMEOUT2_DEFAULT = 3;
        public const int                                JOB_PROGRESS_TIMEOUT_DEFAULT = 15;
        public const int                                JOB_PROGRESS_TIMEOUT_DEFAULT_DOT = 30;
        public const int                                JOB_PROGRESS_TIMEOUT_DEFAULT_PRESENTER = 180;
        /// <summary>
        /// Background status has two defaults: GetBackGroundStatusIsEnabled picks FALSE for the
        /// driver names it lists and TRUE for all others.
        /// </summary>
        public const bool                               BACKGROUND_STATUS_ISENABLED_DEFAULT_TRUE = true;
        public const bool                               BACKGROUND_STATUS_ISENABLED_DEFAULT_FALSE = false;
        public const int                                BACKGROUND_STATUS_INTERVAL_DEFAULT = 3;
        public const bool                               RELINK_PORT_DEFAULT = true;
        public const bool                               CLEAR_CMD_PARSER_BEFORE_JOB_DEFAULT = false;
        public const bool                               CLEAR_PRINT_BUFFER_BEFORE_JOB_DEFAULT = false;
        public const bool                               DO_CHECKED_BLOCK_PRINTING_DEFAULT = true;
        public const bool                               AUTO_RESTART_FAILED_JOBS_DEFAULT = true;
        public const bool                               RESET_DEVICE_ON_JOB_FAILURE_DEFAULT = false;
        public const int                                PAPER_NEAR_END_STATUS_DEFAULT = 0;

        /// <summary>
        /// Inclusive bounds passed to GetIntValue: a stored value equal to a bound is accepted, and
        /// one past it is replaced by the default. For example, OpenPortTimeout stored as 120 is
        /// used, while 121 yields 15. Both IO timeouts share MIN_IO_TIMEOUT and MAX_IO_TIMEOUT.
        /// </summary>
        private const int                               MIN_OPEN_PORT_TIMEOUT = 2;
        private const int                               MAX_OPEN_PORT_TIMEOUT = 120;
        private const int                               MIN_IO_TIMEOUT = 2;
        private const int                               MAX_IO_TIMEOUT = 100;
        private const int                               MIN_JOB_PROGRESS_TIMEOUT = 2;
        private const int                               MAX_JOB_PROGRESS_TIMEOUT = 600;
        private const int                               MIN_BACKGROUND_STATUS_INTERVAL = 1;
        private const int                               MAX_BACKGROUND_STATUS_INTERVAL = 600;
        private const int                               MAX_PATH = 260;
        private const int                               MIN_PAPER_NEAR_END_STATUS = 0;
        private const int                               MAX_PAPER_NEAR_END_STATUS = 1;

        /// <summary>
        /// Driver names compared with == against PRINTER_INFO_2.pDriverName. C# string equality is
        /// ordinal and case-sensitive, so a name differing in case or spacing falls into the
        /// generic branch of each classification.
        /// </summary>
        private const string                            TUP500_WITH_PRESENTER = "Star TUP500 Presenter (TUP592)";
        private const string                            TUP900_WITH_PRESENTER = "Star TUP900 Presenter (TUP992)";
        private const string                            SK1_200_WITH_PRESENTER = "Sanei SK1-211/221 Presenter";
        private const string                            SK1_300_WITH_PRESENTER = "Sanei SK1-311 Presenter";
        private const string                            SK1_41_WITH_PRESENTER = "Sanei SK1-41 Presenter";
        private const string                            SK5_31_WITH_PRESENTER = "Sanei SK5-31 Presenter";
        private const string                            SK1_200 = "Sanei SK1-211/221";
        private const string                            SK1_300 = "Sanei SK1-311/321";
        private const string                            SK1_41 = "Sanei SK1-41";
        private const string                            SP742_DOT_PRINTER = "Star SP700 Cutter (SP742)";
        private const string                            SP747_DOT_PRINTER = "Star SP700 Cutter (SP747)";
        private const string                            SP712_DOT_PRINTER = "Star SP700 TearBar (SP712)";
        private const string                            SP717_DOT_PRINTER = "Star SP700 TearBar (SP717)";
        private const string                            MCP20 = "Star MCP21/20";
        private const string                            MCP30 = "Star MCP30";
        private const string                            MCP31 = "Star MCP31";
        private const string                            MCL32 = "Star MCL32";
        private const string                            MCL21 = "Star MCL21";
        private const string                            TSP100IV = "Star TSP100";
        private const string                            BSC10II = "Star BSC10II";
        private const string                            BLUETOOTH_DEVICE_ID = @"\Device\BthModem";

        /// <summary>
        /// Names under which each setting is stored. The readers, the setters and the registry
        /// accessors all use these strings, so renaming one leaves any value stored under the old
        /// name unread.
        /// </summary>
        public const string                             OPEN_PORT_TIMEOUT = "OpenPortTimeout";
        public const string                             IO_TIMEOUT = "IOTimeout";
        public const string                             IO_TIMEOUT2 = "IOTimeout2";
        public const string                             JOB_PROGRESS_TIMEOUT = "JobProgressTimeout";
        public const string                             BACKGROUND_STATUS_ISENABLED = "BackgroundStatusIsEnabled";
        public const string                             BACKGROUND_STATUS_INTERVAL = "BackgroundStatusInterval";
        /// <summary>
        /// Written only by the BackgroundStatusInterval setter, alongside
        /// BACKGROUND_STATUS_INTERVAL; nothing in this class reads it back.
        /// </summary>
        public const string                             BACKGROUND_STATUS_INTERVAL2 = "BackgroundStatusInterval2";
        public const string                             RELINK_PORT = "RelinkPort";
        public const string                             CLEAR_COMMAND_PARSER_BEFORE_JOB = "ClearCommandParserBeforeJob";
        public const string                             CLEAR_PRINT_BUFFER_BEFORE_JOB = "ClearPrintBufferBeforeJob";
        public const string                             DO_CHECKED_BLOCK_PRINTING = "DoCheckedBlockPrinting";
        public const string                             AUTO_RESTART_FAILED_JOBS = "AutoRestartFailedJobs";
        public const string                             RESET_DEVICE_ON_JOB_FAILURE = "ResetDeviceOnJobFailure";
        public const string                             PAPER_NEAR_END_STATUS = "PaperNearEndStatus";
        #endregion

        #region Constructor

        /// <summary>
        /// Opens the printer handle at once, so the object holds it from construction until
        /// Dispose. The settings fields are not loaded here and stay at zero or false until
        /// Initialize runs.
        /// </summary>
        public Settings(string printerName)
        {
            this.printerName = printerName;
            this.printer = PrinterDataHelper.OpenPrinter(printerName);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads a 32-bit setting and enforces the inclusive range minAcceptable..maxAcceptable. A
        /// failed read, a failed conversion and a failed range test all land in the single catch.
        /// There, with returnDefaultIfBad, the default is returned and the caller's flag is raised;
        /// otherwise the exception propagates. Example with min 2, max 100, default 5: a stored 7
        /// returns 7, while a stored 1 or 150 returns 5 and sets defaultReturned.
        /// </summary>
        public int GetIntValue(string valueName,
                               Boolean returnDefaultIfBad,
                               int minAcceptable,
                               int maxAcceptable,
                               int defaultValue,
                               ref Boolean defaultReturned)
        {
            // Always true, so the OR on the fallback path sets the caller's flag to true. The flag
            // is only raised, never cleared, so callers start it at false and can share it across
            // several reads.
            Boolean argumentIssue = true;

            if (disposed)
            {
                throw new ObjectDisposedException(printerName);
            }

            try
            {
                // The unsigned value is cast to int. With the non-negative minimums used in this
                // class, anything above int.MaxValue ends in the catch below, whether the cast
                // wraps or throws.
                int ret = (int)PrinterDataHelper.GetUInt32(printer, @"\", valueName);

                if (ret < minAcceptable ||
                    ret > maxAcceptable)
                {
                    // Routes the out-of-range case through the same catch as a failed read, so
                    // both get identical default-or-rethrow handling.
                    throw new Exception();
                }
                else
                {
                    return (ret);
                }
            }
            catch
            {
                if (returnDefaultIfBad == true)
                {
                    defaultReturned |= argumentIssue;
                    return (defaultValue);
                }
                else
                {
                    // Rethrows the original read exception, or for an out-of-range value the plain
                    // Exception thrown above.
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads a setting stored as a number and treats 0 as false and any other value as true, so
        /// a stored 2 reads as true. Failure handling matches GetIntValue: the default plus a
        /// raised flag when returnDefaultIfBad is set, otherwise a rethrow.
        /// </summary>
        public Boolean GetBoolValue(string valueName,
                                    Boolean returnDefaultIfBad,
                                    Boolean defaultValue,
                                    ref Boolean defaultReturned)
        {
            // Always true, so the fallback path raises the caller's flag exactly as GetIntValue
            // does.
            Boolean fileIssue = true;

            if (disposed)
            {
                throw new ObjectDisposedException(printerName);
            }

            try
            {
                if (PrinterDataHelper.GetUInt32(printer, @"\", valueName) == 0)
                {
                    return(false);
                }
                else
                {
                    return(true);
                }
            }
            catch
            {
                if (returnDefaultIfBad == true)
                {
                    defaultReturned |= fileIssue;
                    return (defaultValue);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the paper-near-end value from HKEY_LOCAL_MACHINE into the cached field. Every
        /// failure, including a missing key, leaves the field at 0 and surfaces as a plain
        /// Exception, so the caller must catch it; Initialize does.
        /// </summary>
        public void GetNearEndStatusNameAsValue()
        {
            RegistryKey regKey = null;

            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MivaDex\WindowsPrintingController\mPOP", RegistryKeyPermissionCheck.ReadSubTree);
                // OpenSubKey returns null for a missing key. The ArgumentNullException thrown here
                // is caught by this method's own catch and replaced there.
                if (regKey == null)
                {
                    this.paperNearEndStatusName = 0;
                    throw new ArgumentNullException();
                }
                else
                {
                    // GetValue returns null for a missing value and a boxed object otherwise. The
                    // unboxing cast succeeds only for a 32-bit integer value such as REG_DWORD,
                    // which is what the PaperNearEndStatusName setter writes; anything else throws
                    // into the catch.
                    this.paperNearEndStatusName = (int)regKey.GetValue(PAPER_NEAR_END_STATUS);
                    regKey.Close();
                }
            }
            catch
            {
                // Reached for every failure in the try, including the ArgumentNullException above,
                // so callers see only this one exception type from this method.
                this.paperNearEndStatusName = 0;
                throw new Exception("An error occurred while reading the registry.");
            }
        }

        /// <summary>
        /// Chooses the job progress timeout by driver class: 180 for the six *_WITH_PRESENTER
        /// drivers, 30 for the four *_DOT_PRINTER drivers and 15 for any other. With
        /// returnDefaultValue, the class default is returned without reading stored data. Otherwise
        /// the stored value is read with range 2..600 and the class default as fallback. Example: a
        /// presenter driver yields 180 for a stored 700 and 45 for a stored 45.
        /// </summary>
        public int GetJobProgressTimeout(Boolean returnDefaultValue)
        {
            // Driver information is fetched on each call and not cached; both branches below
            // classify the same pDriverName.
            PrinterDataHelper.PRINTER_INFO_2 printerInfo = PrinterDataHelper.GetPrinter_Info2(printer);

            if (returnDefaultValue == true)
            {
                if ((printerInfo.pDriverName == TUP500_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == TUP900_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_200_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_300_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_41_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK5_31_WITH_PRESENTER))
                {
                    return (JOB_PROGRESS_TIMEOUT_DEFAULT_PRESENTER);
                }
                else if ((printerInfo.pDriverName == SP742_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP747_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP712_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP717_DOT_PRINTER))
                {
                    return (JOB_PROGRESS_TIMEOUT_DEFAULT_DOT);
                }
                else
                {
                    return (JOB_PROGRESS_TIMEOUT_DEFAULT);
                }
            }
            else
            {
                // A local flag only, so whether the default was used is not reported to the caller
                // of this method.
                Boolean defaultReturned = false;

                if ((printerInfo.pDriverName == TUP500_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == TUP900_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_200_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_300_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK1_41_WITH_PRESENTER) ||
                    (printerInfo.pDriverName == SK5_31_WITH_PRESENTER))
                {
                    return (GetIntValue(JOB_PROGRESS_TIMEOUT, true, MIN_JOB_PROGRESS_TIMEOUT, MAX_JOB_PROGRESS_TIMEOUT, JOB_PROGRESS_TIMEOUT_DEFAULT_PRESENTER, ref defaultReturned)); 
                }
                else if ((printerInfo.pDriverName == SP742_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP747_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP712_DOT_PRINTER) ||
                         (printerInfo.pDriverName == SP717_DOT_PRINTER))
                {
                    return (GetIntValue(JOB_PROGRESS_TIMEOUT, true, MIN_JOB_PROGRESS_TIMEOUT, MAX_JOB_PROGRESS_TIMEOUT, JOB_PROGRESS_TIMEOUT_DEFAULT_DOT, ref defaultReturned));
                }
                else
                {
                    return (GetIntValue(JOB_PROGRESS_TIMEOUT, true, MIN_JOB_PROGRESS_TIMEOUT, MAX_JOB_PROGRESS_TIMEOUT, JOB_PROGRESS_TIMEOUT_DEFAULT, ref defaultReturned));
                }
            }
        }

        /// <summary>
        /// Picks the background-status default by driver: the seven listed driver names default to
        /// disabled, and all others to enabled. With returnDefaultValue that default is returned
        /// directly. Otherwise the stored value is read, and the default is used only if the read
        /// fails.
        /// </summary>
        public Boolean GetBackGroundStatusIsEnabled(Boolean returnDefaultValue)
        {
            PrinterDataHelper.PRINTER_INFO_2 printerInfo = PrinterDataHelper.GetPrinter_Info2(printer);

            if (returnDefaultValue == true)
            {
                if ((printerInfo.pDriverName == MCP20) ||
                    (printerInfo.pDriverName == MCP30) ||
                    (printerInfo.pDriverName == MCP31) ||
                    (printerInfo.pDriverName == MCL32) ||
                    (printerInfo.pDriverName == MCL21) ||
                    (printerInfo.pDriverName == BSC10II) ||
                    (printerInfo.pDriverName == TSP100IV))
                {
                    return (BACKGROUND_STATUS_ISENABLED_DEFAULT_FALSE);
                }
                else
                {
                    return (BACKGROUND_STATUS_ISENABLED_DEFAULT_TRUE);
                }
            }
            else
            {
                Boolean defaultReturned = false;

                if ((printerInfo.pDriverName == MCP20) ||
                    (printerInfo.pDriverName == MCP30) ||
                    (printerInfo.pDriverName == MCP31) ||
                    (printerInfo.pDriverName == MCL32) ||
                    (printerInfo.pDriverName == MCL21) ||
                    (printerInfo.pDriverName == BSC10II) ||
                    (printerInfo.pDriverName == TSP100IV))
                {
                    // Any nonzero stored value enables background status even for these drivers,
                    // because GetBoolValue applies no range.
                    return (GetBoolValue(BACKGROUND_STATUS_ISENABLED, true, BACKGROUND_STATUS_ISENABLED_DEFAULT_FALSE, ref defaultReturned));
                }
                else
                {
                    return (GetBoolValue(BACKGROUND_STATUS_ISENABLED, true, BACKGROUND_STATUS_ISENABLED_DEFAULT_TRUE, ref defaultReturned));
                }
            }
        }

        /// <summary>
        /// Decides from the driver name alone, with no stored setting involved. It returns true for
        /// MCP31, SK1_200, SK1_300 and SK1_41, their _WITH_PRESENTER variants and
        /// SK5_31_WITH_PRESENTER, and false for any other driver. Each constant holds a distinct
        /// string, so a driver is matched only by its exact entry.
        /// </summary>
        public Boolean HasPaperNearEndSensor()
        {
            PrinterDataHelper.PRINTER_INFO_2 printerInfo = PrinterDataHelper.GetPrinter_Info2(printer);

            if ((printerInfo.pDriverName == MCP31) ||
                (printerInfo.pDriverName == SK1_200_WITH_PRESENTER) ||
                (printerInfo.pDriverName == SK1_300_WITH_PRESENTER) ||
                (printerInfo.pDriverName == SK1_41_WITH_PRESENTER) ||
                (printerInfo.pDriverName == SK5_31_WITH_PRESENTER) ||
                (printerInfo.pDriverName == SK1_200) ||
                (printerInfo.pDriverName == SK1_300) ||
                (printerInfo.pDriverName == SK1_41))
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Loads every cached setting once, after construction and before the properties are relied
        /// on. Each read falls back to its default instead of throwing, so one bad value does not
        /// stop the rest. The result is false only when DoCheckedBlockPrinting or
        /// AutoRestartFailedJobs fell back; fallbacks of the other settings are collected in
        /// defaultReturned and do not affect it.
        /// </summary>
        public Boolean Initialize()
        {
            Boolean settingIssue = false;
            Boolean defaultReturned;

            defaultReturned = false;
            this.openPortTimeout = GetIntValue(OPEN_PORT_TIMEOUT, true, MIN_OPEN_PORT_TIMEOUT, MAX_OPEN_PORT_TIMEOUT, OPEN_PORT_TIMEOUT_DEFAULT, ref defaultReturned);
            this.ioTimeout = GetIntValue(IO_TIMEOUT, true, MIN_IO_TIMEOUT, MAX_IO_TIMEOUT, IO_TIMEOUT_DEFAULT, ref defaultReturned);
            this.ioTimeout2 = GetIntValue(IO_TIMEOUT2, true, MIN_IO_TIMEOUT, MAX_IO_TIMEOUT, IO_TIMEOUT2_DEFAULT, ref defaultReturned);
            // Uses the driver-aware readers, so the fallback depends on the printer's driver. Each
            // tracks fallbacks in its own local flag.
            this.jobProgressTimeout = GetJobProgressTimeout(false);
            this.backGroundStatusIsEnabled = GetBackGroundStatusIsEnabled(false);
            this.backGroundStatusInterval = GetIntValue(BACKGROUND_STATUS_INTERVAL, true, MIN_BACKGROUND_STATUS_INTERVAL, MAX_BACKGROUND_STATUS_INTERVAL, BACKGROUND_STATUS_INTERVAL_DEFAULT, ref defaultReturned);
            this.relinkPort = GetBoolValue(RELINK_PORT, true, RELINK_PORT_DEFAULT, ref defaultReturned);
            this.clearCommandParserBeforeJob = GetBoolValue(CLEAR_COMMAND_PARSER_BEFORE_JOB, true, CLEAR_CMD_PARSER_BEFORE_JOB_DEFAULT, ref defaultReturned);
            this.clearPrintBufferBeforeJob = GetBoolValue(CLEAR_PRINT_BUFFER_BEFORE_JOB, true, CLEAR_PRINT_BUFFER_BEFORE_JOB_DEFAULT, ref defaultReturned);
            // These two calls pass settingIssue instead of defaultReturned, which makes them the
            // only reads that decide Initialize's result.
            this.doCheckedBlockPrinting = GetBoolValue(DO_CHECKED_BLOCK_PRINTING, true, DO_CHECKED_BLOCK_PRINTING_DEFAULT, ref settingIssue);
            this.autoRestartFailedJobs = GetBoolValue(AUTO_RESTART_FAILED_JOBS, true, AUTO_RESTART_FAILED_JOBS_DEFAULT, ref settingIssue);
            this.resetDeviceOnJobFailure = GetBoolValue(RESET_DEVICE_ON_JOB_FAILURE, true, RESET_DEVICE_ON_JOB_FAILURE_DEFAULT, ref defaultReturned);
            // This call runs last and can throw. When it does, the paper-near-end value falls back
            // to its default, and every field above has already been set.
            try
            {
                GetNearEndStatusNameAsValue();
            }
            catch
            {
                this.paperNearEndStatusName = PAPER_NEAR_END_STATUS_DEFAULT;
                defaultReturned = true;
            }

            // Example: if everything is valid except an unreadable AutoRestartFailedJobs,
            // autoRestartFailedJobs becomes true and the result is false. If only IOTimeout is out
            // of range, ioTimeout becomes 5 and the result is true.
            return (!settingIssue);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each setter in this region assigns the cached field before writing, so if the write
        /// throws, the getter already returns the new value. Setters do no range check: a value
        /// outside Initialize's bounds is stored as given and replaced by the default on the next
        /// Initialize. For example, setting OpenPortTimeout to 200 reads back as 15.
        /// </summary>
        public int OpenPortTimeout
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.openPortTimeout);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.openPortTimeout = value;
                // Written under the same "\" key and name that GetIntValue reads, so the next
                // Initialize picks up this value.
                PrinterDataHelper.SetUInt32(printer, @"\", OPEN_PORT_TIMEOUT, (UInt32)value);
            }
        }

        public int IOTimeout
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return(this.ioTimeout);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.ioTimeout = value;
                PrinterDataHelper.SetUInt32(printer, @"\", IO_TIMEOUT, (UInt32)value);
            }
        }

        public int IOTimeout2
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.ioTimeout2);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.ioTimeout2 = value;
                PrinterDataHelper.SetUInt32(printer, @"\", IO_TIMEOUT2, (UInt32)value);
            }
        }

        public int JobProgressTimeout
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.jobProgressTimeout);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.jobProgressTimeout = value;
                PrinterDataHelper.SetUInt32(printer, @"\", JOB_PROGRESS_TIMEOUT, (UInt32)value);
            }
        }

        public Boolean BackgroundStatusIsEnabled
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.backGroundStatusIsEnabled);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.backGroundStatusIsEnabled = value;
                // Booleans are stored as 1 or 0. GetBoolValue reads any nonzero value as true, so
                // values written by other means still read as true.
                PrinterDataHelper.SetUInt32(printer, @"\", BACKGROUND_STATUS_ISENABLED, (UInt32)(value == true ? 1 : 0));
            }
        }

        public int BackgroundStatusInterval
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.backGroundStatusInterval);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.backGroundStatusInterval = value;
                PrinterDataHelper.SetUInt32(printer, @"\", BACKGROUND_STATUS_INTERVAL, (UInt32)value);
                // A second copy receives the same value under BACKGROUND_STATUS_INTERVAL2.
                // Initialize reads only the first name, so the two names stay equal only while
                // both are written together here.
                PrinterDataHelper.SetUInt32(printer, @"\", BACKGROUND_STATUS_INTERVAL2, (UInt32)value);
            }
        }

        public Boolean RelinkPort
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.relinkPort);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.relinkPort = value;
                PrinterDataHelper.SetUInt32(printer, @"\", RELINK_PORT, (UInt32)(value == true ? 1 : 0));
            }
        }

        public Boolean ClearCommandParserBeforeJob
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.clearCommandParserBeforeJob);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.clearCommandParserBeforeJob = value;
                PrinterDataHelper.SetUInt32(printer, @"\", CLEAR_COMMAND_PARSER_BEFORE_JOB, (UInt32)(value == true ? 1 : 0));
            }
        }

        public Boolean ClearPrintBufferBeforeJob
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.clearPrintBufferBeforeJob);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.clearPrintBufferBeforeJob = value;
                PrinterDataHelper.SetUInt32(printer, @"\", CLEAR_PRINT_BUFFER_BEFORE_JOB, (UInt32)(value == true ? 1 : 0));
            }
        }

        public Boolean DoCheckedBlockPrinting
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.doCheckedBlockPrinting);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.doCheckedBlockPrinting = value;
                PrinterDataHelper.SetUInt32(printer, @"\", DO_CHECKED_BLOCK_PRINTING, (UInt32)(value == true ? 1 : 0));
            }
        }

        public Boolean AutoRestartFailedJobs
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.autoRestartFailedJobs);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.autoRestartFailedJobs = value;
                PrinterDataHelper.SetUInt32(printer, @"\", AUTO_RESTART_FAILED_JOBS, (UInt32)(value == true ? 1 : 0));
            }
        }

        public Boolean ResetDeviceOnJobFailure
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.resetDeviceOnJobFailure);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.resetDeviceOnJobFailure = value;
                PrinterDataHelper.SetUInt32(printer, @"\", RESET_DEVICE_ON_JOB_FAILURE, (UInt32)(value == true ? 1 : 0));
            }
        }

        /// <summary>
        /// The only setting kept in the registry instead of printer data. The getter returns the
        /// cached value from the last read or set and does not reread the key.
        /// </summary>
        public int PaperNearEndStatusName
        {
            get
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                return (this.paperNearEndStatusName);
            }
            set
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(printerName);
                }
                this.paperNearEndStatusName = value;
                RegistryKey regKey = null;
                try
                {
                    // Opening with ReadWriteSubTree needs write access to HKEY_LOCAL_MACHINE.
                    // Without it, or when the key is absent, the catch turns the failure into a
                    // plain Exception while the field keeps the new value.
                    regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MivaDex\WindowsPrintingController\mPOP", RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (regKey == null)
                    {
                        throw new ArgumentNullException();
                    }
                    else
                    {
                        // An int passed to SetValue is stored as REG_DWORD, the form
                        // GetNearEndStatusNameAsValue can unbox back to int.
                        regKey.SetValue(PAPER_NEAR_END_STATUS, value);
                        regKey.Close();
                    }
                }
                catch
                {
                    throw new Exception("An error occurred while writing the registry.");
                }
            }
        }

        #endregion

        #region Public IDispose interface

        /// <summary>
        /// Closes the handle once; later calls find disposed set and do nothing. Afterwards every
        /// property and both Get…Value readers throw ObjectDisposedException carrying the printer
        /// name.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the assets.
            Dispose(true);
            // Dispose now done, take off the finalization queue
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Protected/Private Methods

        /// <summary>
        /// Closes the handle if one is open, then marks the object disposed even if ClosePrinter
        /// throws, so a failed close is not attempted again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Release unmanaged resources.
                if (this.printer != IntPtr.Zero)
                {
                    try
                    {
                        PrinterDataHelper.ClosePrinter(this.printer);
                        // Cleared only after a successful close. The IntPtr.Zero check above skips
                        // the close entirely when no handle is held.
                        this.printer = IntPtr.Zero;
                    }
                    catch
                    {
                        /* nothing to do */
                    }
                }

                this.disposed = true;
            }
        }

        #endregion
    }
}
