/*
 * Keeps one copy of the program running by holding a global named mutex for the form's lifetime.
 * Main asks IsAppAlreadyRunning, which creates the mutex into a shared static field and tries to
 * take it. If another process owns the mutex, that process's window is restored and brought
 * forward, or a message is shown when it has no window. Otherwise the form runs and the mutex is
 * released on the same thread before closing. Exceptions from Main are swallowed.
 */
namespace RemoteConfigSetting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Diagnostics;
	using MivaDex.Helpers;

	using System.Windows.Forms;

	internal static class Program
	{
		/// <summary>
		/// Set by IsAppAlreadyRunning and released and closed by Main, so Main must call that
		/// first.
		/// </summary>
		static System.Threading.Mutex mutex;

		private const int SW_RESTORE = 9;               // once windowed and restored.
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			try
			{
				if (!IsAppAlreadyRunning())
				{
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					Application.Run(new RemoteConfigSettingForm());
					mutex.ReleaseMutex();
				}
				mutex.Close();
			}
			catch (Exception)
			{
			}
		}
		#region 	Win32API Special Process
		public static void WakeupWindow(IntPtr hWnd)
		{
			// A minimized window is restored with SW_RESTORE before being brought to the
			// foreground.
			if (IsIconic(hWnd)) ShowWindowAsync(hWnd, SW_RESTORE);
			SetForegroundWindow(hWnd);
		}
		public static Process GetPreviousProcess()
		{
			Process current = Process.GetCurrentProcess();
			Process[] processes =
					Process.GetProcessesByName(current.ProcessName);
			foreach (Process process in processes)
			{
				if (process.Id == current.Id)
					continue;
				// Matches on executable path, ignoring case, so an unrelated program with the same
				// process name is skipped.
				if (string.Compare(process.MainModule.FileName,
										current.MainModule.FileName, true) != 0)
					continue;
				return process;
			}
			return null;
		}
		#endregion
		public static bool IsAppAlreadyRunning()
		{
			MivaDex.Helpers.MsgBox.IMsgBoxProvider msgboxProvider = MivaDex.Helpers.MsgBox.Factory.I.New_MsgBoxProvider();

			// We use the brand name as the mutex name here, because in Win11, if we use the application's path, it will generate
			// a random string for the program path.
			var mutexName = @"Global\SampleVendor.RemoteConfigSetting." + Definitions.PathBrandName + ".Program.IsAppAlreadyRunning.NamedMutex";

			string Form_Title = Properties.Resources.String_Form_Title_SingleModelRelease;
			try
			{
				mutex = new System.Threading.Mutex(false, mutexName);
			}
			catch
			{
				//bad solution but simple
				MessageBox.Show(Properties.Resources.String_AlreadyRunningUseExisting, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}
			// A zero timeout tests the mutex without waiting; true means this process now owns it
			// and must release it.
			if (!mutex.WaitOne(0, false))
			{
				Process preProcess = GetPreviousProcess();
				if (preProcess != null && preProcess.MainWindowHandle != IntPtr.Zero)
				{
					WakeupWindow(preProcess.MainWindowHandle);
				}
				else
				{
					// bad solution but simple
					MessageBox.Show(Properties.Resources.String_AlreadyRunningUseExisting, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return true;
			}
			else
			{
				return false;
			}
		}


	}
}
