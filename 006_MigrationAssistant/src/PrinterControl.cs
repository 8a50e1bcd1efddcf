using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace MigrationAssistant
{
    /// <summary>
    /// Print queues: the exported ones (the &lt;queue&gt;.json files of the migration folder) and the
    /// installed TSP100 queues of the spooler, their port, renaming one, and restarting the spooler.
    /// </summary>
    class PrinterControl
    {
        private const string TSP100DriverName = "Star TSP100";
        private const int PRINTER_ALL_ACCESS = 0x000F000C;
        private const int ERROR_PRINTER_ALREADY_EXISTS = 1802;

        /// <summary>Queue names of the exported files in the folder (none when it does not exist).</summary>
        public string[] GetPrinterNameArray(string folder)
        {
            if (!Directory.Exists(folder))
                return new string[0];
            return Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();
        }

        /// <summary>Names of the installed queues that use the TSP100 driver.</summary>
        public string[] GetPrinterNameArray()
        {
            return new PrintServer().GetPrintQueues()
                .Where(q => q.QueueDriver.Name.StartsWith(TSP100DriverName, StringComparison.OrdinalIgnoreCase))
                .Select(q => q.FullName).ToArray();
        }

        /// <summary>The queue's port, e.g. "USB001", "COM5:" or "192.168.1.10".</summary>
        public string GetPortName(string printerQueueName)
        {
            return new PrintServer().GetPrintQueue(printerQueueName).QueuePort.Name;
        }

        /// <summary>
        /// Renames the queue. When a queue of the new name exists, the exception message is
        /// "ERROR_PRINTER_ALREADY_EXISTS".
        /// </summary>
        public void RenamePrinter(string currentName, string newName)
        {
            var defaults = new PRINTER_DEFAULTS { DesiredAccess = PRINTER_ALL_ACCESS };
            if (!OpenPrinter(currentName, out IntPtr handle, ref defaults))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                GetPrinter(handle, 2, IntPtr.Zero, 0, out int needed);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (!GetPrinter(handle, 2, buffer, needed, out needed))
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    var info = (PRINTER_INFO_2)Marshal.PtrToStructure(buffer, typeof(PRINTER_INFO_2));
                    info.pPrinterName = newName;
                    if (!SetPrinter(handle, 2, ref info, 0))
                    {
                        int error = Marshal.GetLastWin32Error();
                        throw error == ERROR_PRINTER_ALREADY_EXISTS ? new Exception("ERROR_PRINTER_ALREADY_EXISTS") : new Win32Exception(error);
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            finally
            {
                ClosePrinter(handle);
            }
        }

        /// <summary>
        /// Stops and starts the Windows spooler service so it reloads the queues' settings. Elsewhere
        /// the spooler (stubs/winspool) reads its files at every call, so there is nothing to restart.
        /// </summary>
        public void RestartPrintSpooler()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            using (var spooler = new ServiceController("Spooler"))
            {
                if (spooler.Status != ServiceControllerStatus.Stopped)
                {
                    spooler.Stop();
                    spooler.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
                spooler.Start();
                spooler.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PRINTER_DEFAULTS
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        // Auto: UTF-16 on Windows, UTF-8 under Mono (as the spooler stand-in hands it out).
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct PRINTER_INFO_2
        {
            public string pServerName, pPrinterName, pShareName, pPortName, pDriverName, pComment, pLocation;
            public IntPtr pDevMode;
            public string pSepFile, pPrintProcessor, pDatatype, pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr handle, ref PRINTER_DEFAULTS defaults);

        [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr handle, int level, IntPtr buffer, int size, out int needed);

        [DllImport("winspool.drv", EntryPoint = "SetPrinterW", SetLastError = true)]
        private static extern bool SetPrinter(IntPtr handle, int level, ref PRINTER_INFO_2 info, int command);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr handle);
    }
}
