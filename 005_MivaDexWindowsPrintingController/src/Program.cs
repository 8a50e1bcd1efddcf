using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Principal;
using MivaDex.Helpers.MsgBox;
using MivaDex.UACHelper;

namespace MivaDex.WindowsPrintingController.Configuration3
{
	static class Program
	{
		public static bool IsApplicationAdministrator()
		{
			try
			{
				WindowsIdentity identity = WindowsIdentity.GetCurrent();
				WindowsPrincipal principal = new WindowsPrincipal(identity);
				bool hasAdministratorRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
				if (hasAdministratorRight == true)
					return true;
			}
			catch (Exception)
			{
				MessageBox.Show(Properties.Resources.String_AlreadyRunningUseExisting, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// A failure to query the role is treated as administrator, so no elevated relaunch
				// follows.
				return true;
			}

			return false;
		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Checks if the process has admnistrative rights.
			// It will relaunch itself with admnistrative rights if it doesn't.
			if (IsApplicationAdministrator() == false)
			{
				// Retrieve our process
				MivaDex.Helpers.Process.Factory.I.New_ProcessStarter().GetCurrentProcess();
				String theProcessLocation = Assembly.GetExecutingAssembly().Location;

				// Build the parameters
				string parameters = string.Empty;
				for (int argNum = 0; argNum < args.Length; argNum++)
				{
					// Each argument is wrapped in quotes so that queue names with spaces survive
					// the relaunch. For example, {-WindowsPrinterQueue, Office 1} becomes
					// "-WindowsPrinterQueue" "Office 1" with a trailing space.
					parameters += "\"" + args[argNum] + "\" ";
				}

				// Launch the elevated process
				try { MivaDex.UACHelper.UACHelper.I.StartProcess(Path.GetFileName(theProcessLocation), Path.GetDirectoryName(theProcessLocation), parameters); }
				catch { }
				// The non-elevated process always exits here. A failed or refused relaunch is
				// ignored.
				return;
			}

			try
			{
				// Initiate standard door of Windows Forms application
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				// Exactly two arguments select fixed-queue mode. Any other count opens the printer
				// selector.
				if (args.Length == 2)
				{
					// Run config app for each printer queue
					if ("-WindowsPrinterQueue" != args[0])
					{
						// Invalid command argument
						throw new ArgumentException();
					}

					// Assign a unique name for single-instance object
					String configAppID = "MivaDex.WindowsPrintingController.Configuration3.";
					// There is one mutex per queue name, so different queues can be edited at the
					// same time but each queue only once.
					configAppID += args[1].Replace('\\', '/'); // Insert Windows printer queue name

					// Retrieve the handle of single-instance object
					//https://docs.microsoft.com/en-us/previous-versions/dotnet/netframework-4.0/xfae29kb(v=vs.100)?redirectedfrom=MSDN
					Mutex instanceHandler = new Mutex(false, configAppID);

					// Interrupt execution if specified instance is already running
					if (instanceHandler.WaitOne(0, false) == false)
					{
						return;
					}

					// Any failure while opening or querying the queue ends the run without a
					// message.
					try
					{
						// Open the specified queue
						IntPtr printer = PrinterDataHelper.OpenPrinter(args[1]);

						// Retrieve queue information
						PrinterDataHelper.PRINTER_INFO_2 printerInfo = PrinterDataHelper.GetPrinter_Info2(printer);

						// Close the specified queue
						PrinterDataHelper.ClosePrinter(printer);

						// Invoke MainFrame only if the queue supports bidirectional communication
						uint PRINTER_ATTRIBUTE_ENABLE_BIDI = 0x000000800;
						// Only queues with the bidi attribute bit (0x800) get the settings form.
						if ((printerInfo.Attributes & PRINTER_ATTRIBUTE_ENABLE_BIDI) != 0)
						{
							Application.Run(new MainForm(args[1]));

							// The instance handler is an exception to be released manually
							instanceHandler.ReleaseMutex();
						}
						else
						{
							// Display a message box indicating that the queue does not support bidirectional communication
							IMsgBoxProvider msgBoxProvider = Helpers.MsgBox.Factory.I.New_MsgBoxProvider();
							msgBoxProvider.Show(Properties.Resources.String_BiDirectionalPrint, Properties.Resources.String_Failure, MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					catch
					{
					}
				}
				else
				{
					// Assign a unique name for single-instance object
					String configAppID = "MivaDex.WindowsPrintingController.Configuration3";

					// Retrieve the handle of single-instance object
					//https://docs.microsoft.com/en-us/previous-versions/dotnet/netframework-4.0/xfae29kb(v=vs.100)?redirectedfrom=MSDN
					Mutex instanceHandler = new Mutex(false, configAppID);

					// Interrupt execution if specified instance is already running
					if (instanceHandler.WaitOne(0, false) == false)
					{
						// WaitOne(0) returns at once, so a second selector instance exits without
						// a message.
						return;
					}

					// Run config app for user to select 1 printer queue
					Application.Run(new MainForm());
				}
			}
			catch
			{
				IMsgBoxProvider msgBoxProvider = Helpers.MsgBox.Factory.I.New_MsgBoxProvider();

				msgBoxProvider.Show(Properties.Resources.String_AppInitializationFailed, Properties.Resources.String_Failure, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
