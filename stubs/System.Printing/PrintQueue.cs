// Stand-in for .NET Framework's System.Printing (Mono has none): print server, queues, their port,
// driver and the number of waiting jobs, read from the spooler (winspool.drv, mapped to stubs/winspool).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Printing
{
    /// <summary>
    /// Answers System.Printing calls from the local spooler's printer list. Each call to
    /// GetPrintQueues, GetPrintQueue or Refresh enumerates the local printers afresh through
    /// EnumPrinters at level 2. Each PrintQueue keeps its PRINTER_INFO_2 snapshot, and its name,
    /// driver, port and job count come from that snapshot until Refresh replaces it.
    /// </summary>
    public class PrintServer : IDisposable
    {
        public void Dispose()
        {
        }

        public PrintQueueCollection GetPrintQueues()
        {
            return new PrintQueueCollection(Spooler.Enumerate().Select(info => new PrintQueue(info)));
        }

        public PrintQueue GetPrintQueue(string printQueueName)
        {
            Spooler.PRINTER_INFO_2 info = Spooler.Enumerate().FirstOrDefault(p => string.Equals(p.pPrinterName, printQueueName, StringComparison.OrdinalIgnoreCase));
            if (info.pPrinterName == null)
                throw new PrintQueueException("The print queue " + printQueueName + " does not exist.");
            return new PrintQueue(info);
        }
    }

    public class PrintQueue : IDisposable
    {
        private Spooler.PRINTER_INFO_2 info;

        internal PrintQueue(Spooler.PRINTER_INFO_2 info)
        {
            this.info = info;
        }

        public string FullName => info.pPrinterName;
        public PrintDriver QueueDriver => new PrintDriver(info.pDriverName);
        public PrintPort QueuePort => new PrintPort(info.pPortName);

        public void Refresh()
        {
            string name = info.pPrinterName;
            info = Spooler.Enumerate().FirstOrDefault(p => p.pPrinterName == name);
            if (info.pPrinterName == null)
                throw new PrintQueueException("The print queue " + name + " no longer exists.");
        }

        public PrintJobInfoCollection GetPrintJobInfoCollection()
        {
            // Only the count is real here: each item is an empty PrintSystemJobInfo made from the
            // snapshot's cJobs. In System.Printing, each item describes its job, with details such
            // as its name and identifier.
            return new PrintJobInfoCollection(Enumerable.Range(0, (int)info.cJobs).Select(i => new PrintSystemJobInfo()));
        }

        public void Dispose()
        {
        }
    }

    public class PrintQueueCollection : IEnumerable<PrintQueue>
    {
        private readonly List<PrintQueue> queues;

        internal PrintQueueCollection(IEnumerable<PrintQueue> queues)
        {
            this.queues = queues.ToList();
        }

        public IEnumerator<PrintQueue> GetEnumerator() => queues.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PrintSystemJobInfo
    {
        internal PrintSystemJobInfo()
        {
        }
    }

    public class PrintJobInfoCollection : IEnumerable<PrintSystemJobInfo>
    {
        private readonly List<PrintSystemJobInfo> jobs;

        internal PrintJobInfoCollection(IEnumerable<PrintSystemJobInfo> jobs)
        {
            this.jobs = jobs.ToList();
        }

        public IEnumerator<PrintSystemJobInfo> GetEnumerator() => jobs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class PrintDriver
    {
        internal PrintDriver(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PrintPort
    {
        internal PrintPort(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PrintQueueException : Exception
    {
        public PrintQueueException(string message) : base(message)
        {
        }
    }

    internal static class Spooler
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct PRINTER_INFO_2
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pServerName;
            [MarshalAs(UnmanagedType.LPStr)] public string pPrinterName;
            [MarshalAs(UnmanagedType.LPStr)] public string pShareName;
            [MarshalAs(UnmanagedType.LPStr)] public string pPortName;
            [MarshalAs(UnmanagedType.LPStr)] public string pDriverName;
            [MarshalAs(UnmanagedType.LPStr)] public string pComment;
            [MarshalAs(UnmanagedType.LPStr)] public string pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPStr)] public string pSepFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPStr)] public string pDatatype;
            [MarshalAs(UnmanagedType.LPStr)] public string pParameters;
            public IntPtr pSecurityDescriptor;
            public uint Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
        }

        private const int PRINTER_ENUM_LOCAL = 2;

        [DllImport("winspool.drv", EntryPoint = "EnumPrintersA", SetLastError = true)]
        private static extern bool EnumPrinters(int flags, string name, int level, IntPtr buffer, int size, out int needed, out int returned);

        internal static List<PRINTER_INFO_2> Enumerate()
        {
            EnumPrinters(PRINTER_ENUM_LOCAL, null, 2, IntPtr.Zero, 0, out int needed, out int returned);
            IntPtr buffer = Marshal.AllocHGlobal(Math.Max(needed, 1));
            try
            {
                if (!EnumPrinters(PRINTER_ENUM_LOCAL, null, 2, buffer, needed, out needed, out returned))
                    throw new PrintQueueException(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                int size = Marshal.SizeOf(typeof(PRINTER_INFO_2));
                return Enumerable.Range(0, returned)
                    .Select(i => (PRINTER_INFO_2)Marshal.PtrToStructure(IntPtr.Add(buffer, i * size), typeof(PRINTER_INFO_2)))
                    .ToList();
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
