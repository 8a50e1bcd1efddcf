/*
 * Provides a configuration window that loads, shows and saves per-printer settings, plus a static
 * helper that reads and writes printer data through the Windows spooler API. The form works in two
 * modes: given a printer name it shows that printer only, otherwise it fills a combo box with the
 * installed printers and re-initializes whenever the selection changes. Each initialization
 * disposes the previous Settings object, builds a new one for the chosen printer and hands it to
 * the settings display, which performs restore and save. The helper wraps OpenPrinter,
 * ClosePrinter, GetPrinterDataEx, SetPrinterDataEx and GetPrinter, turning native failures into
 * Win32Exception.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Windows.Forms;
using MivaDex.Helpers.MsgBox;

namespace MivaDex.WindowsPrintingController.Configuration3
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Created first in each constructor, since Initialize and the button handlers report every
		/// error through it.
		/// </summary>
		private IMsgBoxProvider msgBoxProvider;
		/// <summary>
		/// Set only by the constructor that takes a printer name; it is the name Initialize
		/// receives when the combo box is hidden.
		/// </summary>
		private String fixedPrinterName;
		/// <summary>
		/// Owned by the form: Initialize disposes any previous instance before creating a new one
		/// and FormClosing disposes the last, so at most one is alive at a time.
		/// </summary>
		private Settings settings = null;
		
		public MainForm()
		{
			// Setup MsgBox Provider
			msgBoxProvider = MivaDex.Helpers.MsgBox.Factory.I.New_MsgBoxProvider();

			// Must run before InitializeComponent, because ApplyResources reads texts and layout
			// in the current UI culture, which this call may change.
			SelectUILanguage();

			// Required for Windows Form Designer support
			InitializeComponent();

			// Display application icon
			this.Icon = Properties.Resources.AppIcon;
		}

		public MainForm(string printerName)
		{
			// Setup MsgBox Provider
			msgBoxProvider = MivaDex.Helpers.MsgBox.Factory.I.New_MsgBoxProvider();

			SelectUILanguage();

			// Required for Windows Form Designer support
			InitializeComponent();

			// Display application icon
			this.Icon = Properties.Resources.AppIcon;

			// Make the combobox invisible
			this.tableLayoutPanel.SetColumnSpan(this.label_Printer, this.tableLayoutPanel.GetColumnSpan(this.label_Printer) + 1);
			// The label's column span has just been widened by one so it covers the cell of the
			// hidden combo box; a span of 1 becomes 2, giving the appended printer name room.
			this.fixedPrinterName = printerName;
			// The caption from resources is followed by ": " and the name, so a caption "Printer"
			// and queue "Q1" give "Printer: Q1".
			this.label_Printer.Text = label_Printer.Text + ": " + fixedPrinterName;
			// Hiding the combo box is also the flag DidLaunchByUI reads later to choose the
			// fixed-printer path.
			this.comboBox_PrinterName.Visible = false;
		}
		
		private void SelectUILanguage()
		{
			// Determine the specific language of Star mPOP
			try
			{
				String subKey = @"SOFTWARE\MivaDex\Star mPOP\PrinterUtility\LocalHandler";
				String valueName = "PrimaryLanguageId";

				// If the key is absent OpenSubKey returns null and the next line throws; the empty
				// catch then leaves the default UI culture in place.
				Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKey);
				String language = (string)baseKey.GetValue(valueName);
				baseKey.Close();

				if (language != null)
				{
					// Setting both the thread UI culture and the resource culture keeps form
					// layouts and strings read through Properties.Resources in the same language.
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language, false);
					Properties.Resources.Culture = new System.Globalization.CultureInfo(language);
				}
			}
			catch
			{
			}
		}
		
		private bool DidLaunchByUI()
		{
			// True only when the printer-name constructor hid the combo box; by the time Shown
			// fires the form is visible, so the value reflects that choice alone.
			return !this.comboBox_PrinterName.Visible;
		}
		
		private void MainForm_Shown(object sender, EventArgs e)
		{
			if ( DidLaunchByUI() )
			{
				// Create the setting object using the printername that is stored in the combobox
				Initialize(this.fixedPrinterName);
			}
			else
			{
				// Populate the printer list
				foreach (string printerName in PrinterSettings.InstalledPrinters)
				{
					this.comboBox_PrinterName.Items.Add(printerName);
				}

				if (this.comboBox_PrinterName.Items.Count == 0)
				{
					// Thrown from the Shown handler when no printer is installed, before any
					// Settings object exists.
					throw new Exception("No printers installed");
				}

				// Selecting the first entry raises SelectedIndexChanged, which calls Initialize;
				// this is how list mode gets its first Settings object.
				this.comboBox_PrinterName.SelectedIndex = 0;
			}
		}
		
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (settings != null)
			{
				// Releases the current printer's settings however the window closes: OK, Cancel or
				// the title bar.
				settings.Dispose();
				settings = null;
			}
		}
		
		private void Initialize(string printerName)
		{
			// Release the settings object if it is already created
			if (settings != null)
			{
				// Disposing first keeps only one Settings object alive while the user switches
				// printers.
				settings.Dispose();
				settings = null;
			}
			
			// Create the setting object using the printername that is stored in the combobox
			try
			{
				// If this constructor throws, control goes to the outer catch with settings still
				// null, so FormClosing later has nothing to dispose.
				settings = new Settings(printerName);
				this.label_SettingsStoreFailure.Visible = false;
				this.groupBox_Settings.Visible = true;
				this.settingsDisplay.Visible = true;
				this.button_RestoreDefaults.Visible = true;
				this.button_OK.Visible = true;
				this.button_Cancel.Visible = true;
				// A failure inside the display is only a warning: the controls stay visible and
				// settings keeps the new object.
				try
				{
					settingsDisplay.Initialize(settings);
				}
				catch (Exception ex)
				{
					msgBoxProvider.Show(ex.Message, Properties.Resources.String_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch
			{
				// Show that settings store (registry) is currently unavailable
				this.label_SettingsStoreFailure.Visible = true;
				// With OK, Cancel and Restore Defaults hidden, the title bar is the way left to
				// close the form in this state.
				this.settingsDisplay.Visible = false;
				this.button_RestoreDefaults.Visible = false;
				this.button_OK.Visible = false;
				this.button_Cancel.Visible = false;
				msgBoxProvider.Show(Properties.Resources.String_SettingsStoreUnavailable, Properties.Resources.String_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void comboBox_PrinterName_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedItem holds a string added in MainForm_Shown, so the cast yields the printer
			// name.
			Initialize((string)this.comboBox_PrinterName.SelectedItem);
		}

		private void button_RestoreDefaults_Click(object sender, EventArgs e)
		{
			try
			{
				// A restore failure is reported but does not close the form.
				settingsDisplay.RestoreDefaults();
			}
			catch 
			{
                msgBoxProvider.Show(Properties.Resources.String_DefaultSettingsSaveFailure, Properties.Resources.String_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void button_OK_Click(object sender, EventArgs e)
		{
			try
			{
				// Close runs only if SaveSettings returns normally, so a failed save leaves the
				// window open with the user's edits.
				settingsDisplay.SaveSettings();
				Close();
			}
			catch 
			{
                msgBoxProvider.Show(Properties.Resources.String_SettingsSaveFailure, Properties.Resources.String_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void button_Cancel_Click(object sender, EventArgs e)
		{
			// Closes without saving; FormClosing still disposes settings.
			Close();
		}
	}

	//https://docs.microsoft.com/en-us/windows/win32/printdocs/access-rights-for-printer-objects
	//https://docs.microsoft.com/en-us/windows/win32/printdocs/printer-info-2
	//https://docs.microsoft.com/en-us/windows/win32/printdocs/openprinter
	//https://docs.microsoft.com/en-us/windows/win32/printdocs/setprinterdataex
	//https://docs.microsoft.com/en-us/windows/win32/printdocs/getprinterdataex
	internal sealed class PrinterDataHelper
	{
		/// <summary>
		/// Result codes compared with the uint returns of GetPrinterDataEx and SetPrinterDataEx;
		/// ERROR_MORE_DATA is the expected answer when probing a string's size.
		/// </summary>
		const uint ERROR_SUCCESS = 0;
		const uint ERROR_MORE_DATA = 234;
		const uint MAX_PATH = 260;

		/// <summary>
		/// Registry value types passed to SetPrinterDataEx and checked against the type
		/// GetPrinterDataEx reports.
		/// </summary>
		const uint REG_SZ = 1;
		const uint REG_DWORD = 4;

		const int PRINTER_ACCESS_ADMINISTER = 0x00000004;
		const int PRINTER_ACCESS_USE = 0x00000008;
		const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
		/// <summary>
		/// Combines to 0x000F0000 | 0x4 | 0x8 = 0x000F000C.
		/// </summary>
		const int PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);

		/// <summary>
		/// Field order and Unicode marshaling follow the native PRINTER_DEFAULTS layout, which
		/// OpenPrinterW receives by reference.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct PRINTER_DEFAULTS
		{
			public String datatype;
			public IntPtr devMode;
			public Int32 desiredAccess;
		}
		
		[DllImport("winspool.drv", EntryPoint = "OpenPrinterW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		static extern bool Native_OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] String printerName, out IntPtr printer, ref PRINTER_DEFAULTS printerDefaults);
		
		public static IntPtr OpenPrinter(String printerName)
		{
			PRINTER_DEFAULTS printerDefaults;
			printerDefaults.datatype = "Raw";
			printerDefaults.devMode = IntPtr.Zero;
			// Full access includes PRINTER_ACCESS_ADMINISTER, which SetPrinterDataEx needs to
			// write printer data.
			printerDefaults.desiredAccess = PRINTER_ALL_ACCESS;

			IntPtr printer;
			if ( Native_OpenPrinter(printerName, out printer, ref printerDefaults) == false )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
			
			// The caller owns this handle and must pass it to ClosePrinter.
			return printer;
		}
		
		[DllImport("winspool.drv", EntryPoint = "ClosePrinter", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern bool Native_ClosePrinter(IntPtr printer);
		
		public static void ClosePrinter(IntPtr printer)
		{
			if ( Native_ClosePrinter(printer) == false )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
		}

		/// <summary>
		/// The DWORD and SZ declarations bind the same two entry points with different data
		/// marshaling: a uint by reference for numbers, a Unicode string or StringBuilder for text.
		/// </summary>
		[DllImport("winspool.drv", EntryPoint = "SetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint SetPrinterDataEx_DWORD([In] IntPtr printer, [MarshalAs(UnmanagedType.LPWStr)] String keyName, [MarshalAs(UnmanagedType.LPWStr)] String valueName, uint type, ref uint data, uint size);

		[DllImport("winspool.drv", EntryPoint = "GetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetPrinterDataEx_DWORD([In] IntPtr printer, [MarshalAs(UnmanagedType.LPWStr)] String keyName, [MarshalAs(UnmanagedType.LPWStr)] String valueName, out uint type, out uint data, uint size, out uint sizeNeeded);

		[DllImport("winspool.drv", EntryPoint = "SetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint SetPrinterDataEx_SZ([In] IntPtr printer, [MarshalAs(UnmanagedType.LPWStr)] String keyName, [MarshalAs(UnmanagedType.LPWStr)] String valueName, uint type, [MarshalAs(UnmanagedType.LPWStr)] String data, uint size);

		[DllImport("winspool.drv", EntryPoint = "GetPrinterDataExW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern uint GetPrinterDataEx_SZ([In] IntPtr printer, [MarshalAs(UnmanagedType.LPWStr)] String keyName, [MarshalAs(UnmanagedType.LPWStr)] String valueName, out uint type, StringBuilder data, uint size, out uint sizeNeeded);
		
		public static uint GetUInt32(IntPtr printer, String keyName, String valueName)
		{
			uint number = 0;
			uint type;
			uint sizeNeeded;
			// The buffer size is Marshal.SizeOf(uint), 4 bytes; any result other than
			// ERROR_SUCCESS throws.
			if ( GetPrinterDataEx_DWORD(printer, keyName, valueName, out type, out number, (uint)Marshal.SizeOf(number), out sizeNeeded) != ERROR_SUCCESS )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
			// A successful read of another type, such as REG_SZ, is rejected so raw bytes are
			// never returned as a number.
			if ( type != REG_DWORD )
			{
				throw new ArgumentException("The value at the specified location is not a uint value");
			}
			return number;
		}
			
		public static void SetUInt32(IntPtr printer, String keyName, String valueName, uint value)
		{
			if ( SetPrinterDataEx_DWORD(printer, keyName, valueName, REG_DWORD, ref value, (uint)Marshal.SizeOf(value)) != ERROR_SUCCESS )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
		}

		public static String GetString(IntPtr printer, String keyName, String valueName)
		{
			uint type;
			uint sizeNeeded = 0;
			// The first call passes no buffer and size 0; an existing value answers
			// ERROR_MORE_DATA with its byte size in sizeNeeded, and any other result, even
			// success, throws.
			if (GetPrinterDataEx_SZ(printer, keyName, valueName, out type, null, 0, out sizeNeeded) != ERROR_MORE_DATA)
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
			if ( type != REG_SZ )
			{
				throw new ArgumentException("The value at the specified location is not a string value");
			}
			// Bytes become character capacity: 12 bytes / 2 per character gives 6 characters,
			// which includes the terminating null.
			StringBuilder theString = new StringBuilder((int)sizeNeeded / Marshal.SystemDefaultCharSize);
			// The second call fills the buffer of sizeNeeded bytes, and its reported type is
			// checked again.
			if ( GetPrinterDataEx_SZ(printer, keyName, valueName, out type, theString, sizeNeeded, out sizeNeeded) != ERROR_SUCCESS )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
			if ( type != REG_SZ )
			{
				throw new ArgumentException("The value at the specified location is not a string value");
			}
			return theString.ToString();
		}

		public static void SetString(IntPtr printer, String keyName, String valueName, String value)
		{
			// The byte size counts the terminating null: "abc" gives (3 + 1) * 2 = 8 bytes.
			if ( SetPrinterDataEx_SZ(printer, keyName, valueName, REG_SZ, value, (uint)((value.Length + 1) * Marshal.SystemDefaultCharSize)) != ERROR_SUCCESS )
			{
				throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
			}
		}

		/// <summary>
		/// PtrToStructure reads fields by position, so their order must match the native
		/// PRINTER_INFO_2; CharSet.Auto marshals the strings as Unicode on Windows, matching
		/// GetPrinterW.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct PRINTER_INFO_2
		{
			public String pServerName;
			public String pPrinterName;
			public String pShareName;
			public String pPortName;
			public String pDriverName;
			public String pComment;
			public String pLocation;
			public IntPtr pDevMode;
			public String pSepFile;
			public String pPrintProcessor;
			public String pDatatype;
			public String pParameters;
			public IntPtr pSecurityDescriptor;
			/// <summary>
			/// Bit field of printer attributes; the entry point tests one bit of it to decide
			/// whether to open the form.
			/// </summary>
			public UInt32 Attributes;
			public UInt32 Priority;
			public UInt32 DefaultPriority;
			public UInt32 StartTime;
			public UInt32 UntilTime;
			public UInt32 Status;
			public UInt32 cJobs;
			public UInt32 AveragePPM;
		};

		[DllImport("winspool.drv", EntryPoint = "GetPrinterW", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
		private static extern bool Native_GetPrinter(IntPtr printer, Int32 dwLevel, IntPtr pPrinter, Int32 cbBuf, out Int32 pcbNeeded);
		
		public static PRINTER_INFO_2 GetPrinter_Info2(IntPtr printer)
		{
            // Starts at zero so the finally block can run even when the size probe throws;
            // FreeHGlobal does nothing for IntPtr.Zero.
            IntPtr pPrinter = IntPtr.Zero;
            try
            {
                Int32 pcbNeeded;

                // Get required buffer size
                Native_GetPrinter(printer, 2, IntPtr.Zero, 0, out pcbNeeded);
                // The probe's return value is ignored; only a positive size is accepted, and zero
                // or less raises the last Win32 error.
                if (pcbNeeded <= 0)
                {
                    throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                }

                // Get PRINTER_INFO_2 object
                pPrinter = System.Runtime.InteropServices.Marshal.AllocHGlobal(pcbNeeded);
                // The second call fills the pcbNeeded-byte buffer with the structure and the
                // strings it points to.
                if (Native_GetPrinter(printer, 2, pPrinter, pcbNeeded, out pcbNeeded) == false)
                {
                    throw new Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error());
                }
                // Marshaling turns the string pointers into managed strings, so the returned
                // strings stay usable after the finally block frees the buffer.
                PRINTER_INFO_2 printerInfo = (PRINTER_INFO_2)System.Runtime.InteropServices.Marshal.PtrToStructure(pPrinter, typeof(PRINTER_INFO_2));

                return printerInfo;
            }
            finally
            {
                // Release memory allocated for native structures
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pPrinter);
            }
        }

		/// <summary>
		/// ucchMax is the capacity of lpTargetPath in characters.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "QueryDosDevice")]
		public static extern uint QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);
	}
}
