/*
 * A window that shows a printer's current USB serial number and lets the user set a new one and
 * switch it on or off. The constructor finds the queue's driver and probes POP10 firmware to
 * decide whether settings can be read back. It then picks an IUSBSerialNumber implementation from
 * a driver-name table. When the window is shown, and on Reload, a worker thread reads the settings
 * behind a marquee progress window. Readable printers fill the text boxes through the
 * implementation, while others get a command written to the port opened by the probe. Apply asks
 * for confirmation and writes on another worker thread, and checkCanApplySettings keeps the Apply
 * button in step with the input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MivaDex.Helpers.Threading;
using MivaDex.Helpers.ProgressDisplay;
using MivaDex.StarIO;
using System.Printing;
using System.Runtime.InteropServices;
using USBSerialNumberSettingUtility.Properties;
using IO = MivaDex.StarIO;
using System.Drawing.Printing;

namespace USBSerialNumberSettingUtility
{
    public partial class USBSerialNumberSettingForm : Form
    {
        #region Local constants/variables

        /// <summary>
        /// The print queue name. It is the key for the driver lookup, builds the port name for the
        /// firmware probe, and is passed to every serialNumber call.
        /// </summary>
        private string PrinterName;
        /// <summary>
        /// The enabled flag from the last successful read. checkCanApplySettings compares the check
        /// box against it to detect unchanged settings.
        /// </summary>
        private bool currentSNEnable;
        /// <summary>
        /// Port opened by IsSnReadablePrinter, used by PrintCurrentSettings and released when the form
        /// closes.
        /// </summary>
        private IO.IPort sPort;
        /// <summary>
        /// Stays true unless the constructor probes a POP10 queue and the probe returns false. It
        /// decides between reading settings back and sending the port command.
        /// </summary>
        private bool isSnReadablePrinter = true;
        /// <summary>
        /// Set, upper-cased, as a side effect of GetUSBSerialNumberType, and passed to the writer
        /// so it can choose a device name.
        /// </summary>
        private string printerDriverName;
        private string PortName;
        /// <summary>
        /// Created once at the end of the constructor; every read, write and connection check goes
        /// through it.
        /// </summary>
        private IUSBSerialNumber serialNumber;

        /// <summary>
        /// EnumPrinters flag values for local and connected printers. The 6 passed as Flags is
        /// their sum, and printerEnumLocal is also passed as the Level argument, 2, which selects
        /// PRINTER_INFO_2 records.
        /// </summary>
        private const int printerEnumLocal = 0x00000002;
        private const int printerEnumConnections = 0x00000004;

        /// <summary>
        /// Called twice: first with no buffer to learn the required size in pcbNeeded, then with a
        /// buffer of that size.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "EnumPrinters")]
        public static extern int EnumPrinters(int Flags, string Name, int Level, IntPtr pPrinterEnum, int cdBuf, out int pcbNeeded, out int pcReturned);

        #endregion Local constants/variables

        #region Structures

        /// <summary>
        /// Field order and types must match the native PRINTER_INFO_2 record. GetPrinterDriverName
        /// reads records with PtrToStructure and steps through the buffer by Marshal.SizeOf of this
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string pServerName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrinterName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pShareName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDriverName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pComment;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pSepFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDatatype;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public USBSerialNumberSettingForm(string PrinterName, string PortName)
        {
            // Must run first, because the probe below changes control properties.
            InitializeComponent();

            this.PrinterName = PrinterName;
            this.PortName = PortName;

            // Confirm firmware version.
            foreach (PrintQueue pq in new PrintServer().GetPrintQueues())
            {
                // Matches the queue by FullName and stops at the first match. A name that matches
                // no queue leaves the defaults in place.
                if (this.PrinterName.Equals(pq.FullName))
                {
                    if (pq.QueueDriver.Name.Equals(PrinterDriverName.POP10))
                    {
                        this.label_16digit.Visible = false;
                        this.textBox_NewSerialNumber.MaxLength = 8;

                        // Only POP10 queues are probed, so only they can be marked as not
                        // readable. This call also opens sPort.
                        this.isSnReadablePrinter = this.IsSnReadablePrinter();
                    }
                    break;
                }
            }

            // Models before TSP143IIIU
            if (!isSnReadablePrinter)
            {
                this.label_16digit.Visible = false;
                this.textBox_CurrentSerialNumber.Enabled = false;
                this.textBox_NewSerialNumber.MaxLength = 8;
                this.label_NotTSP100IIIU.Visible = true;
            }

            // Runs last because GetUSBSerialNumberType also sets printerDriverName. A driver
            // missing from its table throws there, and the form is not created.
            serialNumber = CreateUSBSerialNumberFactory();
        }

        private IUSBSerialNumber CreateUSBSerialNumberFactory()
        {
            return USBSerialNumberFactory.CreateUSBSerialNumber(GetUSBSerialNumberType(PrinterName));
        }

        /// <summary>
        /// Returns true only when the firmware reports version 4.0 or later. Any failure, missing
        /// information or unparsable version gives false: "4.1" gives true, "3.9" gives false.
        /// </summary>
        private bool IsSnReadablePrinter()
        {
            Dictionary<string, string> functionInformation = new Dictionary<string, string>();
            string modelName = string.Empty;
            string firmwareVersion = string.Empty;
            bool isSnReadablePrinter = false;

            try
            {
                // A name containing "(COM" is opened through its COM port. For "Printer (COM3)",
                // the text after the parenthesis is "COM3)", and removing ")" gives "USBVEN:COM3".
                // Other names are opened as "usbprn:" plus the queue name.
                if (PrinterName.Contains("COM"))
                {
                    int index = PrinterName.IndexOf("(COM");
                    string com = "USBVEN:" + PrinterName.ToString().Substring(index + 1).Replace(")", "");
                    this.sPort = IO.Factory.I.GetPort(com, "", 10000);
                }
                else
                {
                    this.sPort = IO.Factory.I.GetPort("usbprn:" + PrinterName.ToString(), "", 10000);
                }

                functionInformation = this.sPort.GetFirmwareInformation();
                if (functionInformation != null)
                {
                    modelName = functionInformation["ModelName"];
                    firmwareVersion = functionInformation["FirmwareVersion"];
                }

                // Parsed with the invariant culture so the decimal point is read the same way on
                // every locale; "4.0" itself passes.
                if ((float.Parse(firmwareVersion, System.Globalization.CultureInfo.InvariantCulture) >= 4.0))
                {
                    isSnReadablePrinter = true;
                }
            }
            catch
            {
            }

            return isSnReadablePrinter;
        }

        /// <summary>
        /// Gets the driver through EnumPrinters, except that any queue name containing the
        /// mC-Connect Drawer string is forced to that driver. Both sides are upper-cased, so
        /// matching ignores case. A driver not in the table, including an empty name from a failed
        /// lookup, throws KeyNotFoundException.
        /// </summary>
        private USBSerialNumberType GetUSBSerialNumberType(string printerQueueName)
        {
            printerDriverName = GetPrinterDriverName(printerQueueName).ToUpper();
            if(printerQueueName.Contains(PrinterDriverName.mC_Connect_Drawer.ToString()))
            {
                printerDriverName = PrinterDriverName.mC_Connect_Drawer.ToUpper();
            }
            // MCL21, MCL32 and mC-Connect Drawer use the configuration JSON path; every other
            // listed driver uses the Legacy path.
            Dictionary<string, USBSerialNumberType> dic = new Dictionary<string, USBSerialNumberType>
            {
                { PrinterDriverName.MCP2.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.MCP30.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.MCP31.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.POP10.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.TSP100IV.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_211_221.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_211_221_Presenter.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_311_321.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_311_321_Presenter.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_41.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK1_41_Presenter.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.SK5_31_Presenter.ToUpper(), USBSerialNumberType.Legacy },
                { PrinterDriverName.MCL21.ToUpper(), USBSerialNumberType.StarConfiguration },
                { PrinterDriverName.MCL32.ToUpper(), USBSerialNumberType.StarConfiguration },
                { PrinterDriverName.BSC10II.ToUpper() , USBSerialNumberType.Legacy},
                { PrinterDriverName.mC_Connect_Drawer.ToUpper(), USBSerialNumberType.StarConfiguration}
            };
            return dic[printerDriverName];
        }

        /// <summary>
        /// Returns the driver of the first local or connected queue whose name matches, ignoring
        /// case, or an empty string when none matches.
        /// </summary>
        private string GetPrinterDriverName(string printerQueueName)
        {
            string printerDriverName = string.Empty;

            int dwNeeded;
            int dwReturned;
            IntPtr pAddr = IntPtr.Zero;

            EnumPrinters(6, null, printerEnumLocal, pAddr, 0, out dwNeeded, out dwReturned);
            // Allocates one byte more than the size reported by the first call. The buffer is
            // freed only after all records have been copied out.
            pAddr = Marshal.AllocHGlobal(dwNeeded + 1);
            EnumPrinters(6, null, printerEnumLocal, pAddr, dwNeeded, out dwNeeded, out dwReturned);
            IntPtr tmpPAddr = pAddr;

            for (int i = 0; i < dwReturned; i++)
            {
                PRINTER_INFO_2 prt = (PRINTER_INFO_2)Marshal.PtrToStructure(tmpPAddr, typeof(PRINTER_INFO_2));
                // Records sit back to back at the struct's marshalled size, so this moves to the
                // next one.
                tmpPAddr = IntPtr.Add(tmpPAddr, Marshal.SizeOf(typeof(PRINTER_INFO_2)));

                if (prt.pPrinterName.ToUpper() == printerQueueName.ToUpper())
                {
                    printerDriverName = prt.pDriverName;
                    break;
                }
            }

            Marshal.FreeHGlobal(pAddr);

            return printerDriverName;
        }

        /// <summary>
        /// Check connectable to printer.
        /// </summary>
        public bool CheckPrinterConnection()
        {
            return serialNumber.CheckPrinterConnection(this.PrinterName, this.PortName);
        }

        /// <summary>
        /// Runs on the worker thread started by LoadSettings. Success enables the inputs, while
        /// failure disables them and clears the fields.
        /// </summary>
        private void ReadSettings()
        {
            bool result = false;

            if (!this.isSnReadablePrinter)
            {
                result = this.PrintCurrentSettings();
            }

            else
            {
                result = this.ReadCurrentSettings();
            }

            if (!result)
            {
                this.button_Apply.Enabled = false;
                this.textBox_NewSerialNumber.Enabled = false;
                this.checkBox_UseSerialNumber.Enabled = false;
                textBox_NewSerialNumber.Text = "";
                textBox_CurrentSerialNumber.Text = "";
                checkBox_UseSerialNumber.Checked = false;
            }
            else
            {
                this.button_Apply.Enabled = true;
                this.textBox_NewSerialNumber.Enabled = true;
                this.checkBox_UseSerialNumber.Enabled = true;

                // Recomputed here because, during the read, currentSNEnable is assigned only after
                // the check box change event has already run with the previous value.
                checkCanApplySettings();
            }
        }

        private void LoadSettings()
        {
            IProgressDisplay progress = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
            progress.Title = Properties.Resources.String_ProgressBarTitle_Loading;
            progress.Size = new Size(200, 60);
            progress.Style = ProgressBarStyle.Marquee;
            progress.MarqueeAnimationSpeed = 20;
            // The thread starts before the window is shown, and the worker closes the window in
            // its finally block whether reading succeeds or fails.
            IThread thread = MivaDex.Helpers.Threading.Factory.I.New_Thread(LoadSettingsWorker);
            thread.Start(progress);
            progress.Show(this);
        }

        private void StoreSettings()
        {
            // Display an progress bar.
            IProgressDisplay progress = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
            progress.Title = Properties.Resources.String_ProgressBarTitle_Storing;
            progress.Size = new Size(200, 60);
            progress.Style = ProgressBarStyle.Marquee;
            progress.MarqueeAnimationSpeed = 20;
            IThread thread = MivaDex.Helpers.Threading.Factory.I.New_Thread(StoreSettingsWorker);
            thread.Start(progress);
            progress.Show(this);
        }

        /// <summary>
        /// Any exception from reading is swallowed here; the error messages come from
        /// ReadCurrentSettings or PrintCurrentSettings.
        /// </summary>
        private void LoadSettingsWorker(object parameter)
        {
            IProgressDisplay progress = (IProgressDisplay)parameter;

            try
            {
                this.ReadSettings();
            }
            catch
            {
            }
            finally
            {
                progress.Close();
            }
        }

        private void StoreSettingsWorker(object parameter)
        {
            IProgressDisplay progress = (IProgressDisplay)parameter;

            // Exceptions are swallowed so the progress window still closes in finally.
            try
            {
                this.WriteSerialNumberSettings();
            }
            catch
            {
            }
            finally
            {
                // Close the progress bar.
                progress.Close();
            }
        }

        #region Events

        private void USBSerialNumberSettingForm_Shown(object sender, EventArgs e)
        {
            this.LoadSettings();
        }

        #endregion Events

        /// <summary>
        /// Checks status, then writes the fixed command bytes between BeginCheckedBlock and
        /// EndCheckedBlock, treating an offline result at either end as failure. Any exception,
        /// including one from a port that was not opened, shows the communication error and returns
        /// false.
        /// </summary>
        private bool PrintCurrentSettings()
        {
            IO.IPort starIO = sPort;

            try
            {
                starIO.GetOnlineStatus();

                if (starIO.BeginCheckedBlock().Offline) { throw new Exception(); }

                byte[] escChar = new byte[] { 0x1B, 0x3F, 0x0A, 0x00 };

                WritePortHelper(starIO, escChar);

                if (starIO.EndCheckedBlock().Offline) { throw new Exception(); }
            }
            catch
            {
                MessageBox.Show(Resources.String_Communication_Error, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps writing until the whole buffer is sent or two writes in a row send nothing; a
        /// write that sends data resets the retry count. For a 4-byte buffer written as 3 bytes,
        /// then 0, then 0, it returns 3.
        /// </summary>
        private static UInt32 WritePortHelper(MivaDex.StarIO.IPort sPort, byte[] writeBuffer)
        {
            UInt32 currentRetryOperations = 0;
            UInt32 totalBytesWrote = 0;

            while (totalBytesWrote < (UInt32)writeBuffer.Length && currentRetryOperations < 2)
            {
                UInt32 bytesWrote = sPort.WritePort(writeBuffer, totalBytesWrote, (UInt32)writeBuffer.Length - totalBytesWrote);
                if (bytesWrote == 0)
                {
                    currentRetryOperations++;
                }
                else
                {
                    totalBytesWrote += bytesWrote;
                    currentRetryOperations = 0;
                }
            }

            return totalBytesWrote;
        }

        /// <summary>
        /// Get serial number data item in starconfiguration.
        /// </summary>
        /// <returns>serial number</returns>
        private string GetSerialNumber()
        {
            return serialNumber.GetSerialNumberData(this.PrinterName, this.PortName);
        }

        /// <summary>
        /// Get serial number setting item in starconfiguration.
        /// </summary>
        /// <returns>whether serial number is enabled</returns>
        private bool IsSerialNumberEnabled()
        {
            return serialNumber.IsSerialNumberEnabled(this.PrinterName, this.PortName);
        }

        /// <summary>
        /// Runs on a worker thread, so both reads run on the UI thread through Invoke. The serial
        /// number is read first, which caches the configuration that IsSerialNumberEnabled can
        /// reuse. Setting the new-number text raises TextChanged, which calls
        /// checkCanApplySettings.
        /// </summary>
        private bool ReadCurrentSettings()
        {
            try
            {
                Invoke(new MethodInvoker(delegate
                {
                    this.textBox_CurrentSerialNumber.Text = this.textBox_NewSerialNumber.Text = this.GetSerialNumber();
                    currentSNEnable = this.checkBox_UseSerialNumber.Checked = this.IsSerialNumberEnabled();
                }));
            }
            catch (Exception)
            {
                // An exception thrown inside the invoked delegate is rethrown on this worker
                // thread, so it lands in this catch.
                this.Invoke(new MethodInvoker(delegate
                {
                    MessageBox.Show(Resources.String_Communication_Error, Resources.String_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }));
                return false;
            }

            return true;
        }

        private void button_Apply_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(Resources.String_Apply_Setting_Message, Resources.String_Confirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            if (result == DialogResult.OK)
            {
                this.StoreSettings();
            }
        }

        private void WriteSerialNumberSettings()
        {
            // Runs on the worker thread, so the controls are read on the UI thread.
            string newSerialNumber = null;
            bool useSerialNumber = false;
            Invoke(new MethodInvoker(delegate
            {
                newSerialNumber = this.textBox_NewSerialNumber.Text;
                useSerialNumber = this.checkBox_UseSerialNumber.Checked;
            }));
            // The text box contents are passed as they are, so an empty box sends an empty string.
            serialNumber.WriteSerialNumberSettings(this.PrinterName, this.PortName, newSerialNumber, useSerialNumber, this.isSnReadablePrinter, this.printerDriverName);
        }

        private void button_Reload_Click(object sender, EventArgs e)
        {
            LoadSettings();
        }

        private void textBox_NewSerialNumber_TextChanged(object sender, EventArgs e)
        {
            checkCanApplySettings();
        }

        private void checkBox_UseSerialNumber_CheckedChanged(object sender, EventArgs e)
        {
            checkCanApplySettings();
        }

        /// <summary>
        /// For a readable printer, Apply is off when both the number and the enabled flag match
        /// what was last read. Otherwise Apply is on only for an empty box, exactly 8 characters,
        /// or a box filled to MaxLength. With MaxLength 8, as set for POP10, only 0 or 8 characters
        /// qualify, so a 5-character entry disables Apply.
        /// </summary>
        private void checkCanApplySettings()
        {
            if (isSnReadablePrinter == true)
            {
                if (textBox_CurrentSerialNumber.Text.ToString().Equals(this.textBox_NewSerialNumber.Text.ToString()) && currentSNEnable == checkBox_UseSerialNumber.Checked)
                {
                    this.button_Apply.Enabled = false;
                }
                else if (this.textBox_NewSerialNumber.Text.Length == this.textBox_NewSerialNumber.MaxLength || this.textBox_NewSerialNumber.Text.Length == 8 || this.textBox_NewSerialNumber.Text.Length == 0)
                {
                    this.button_Apply.Enabled = true;
                }
                else
                {
                    this.button_Apply.Enabled = false;
                }
            }
            else
            {
                if (this.textBox_NewSerialNumber.Text.Length == this.textBox_NewSerialNumber.MaxLength || this.textBox_NewSerialNumber.Text.Length == 8 || this.textBox_NewSerialNumber.Text.Length == 0)
                {
                    this.button_Apply.Enabled = true;
                }
                else
                {
                    this.button_Apply.Enabled = false;
                }
            }
        }

        private void USBSerialNumberSettingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the port that the firmware probe stored in sPort.
            IO.Factory.I.ReleasePort(this.sPort);
        }
    }
}
