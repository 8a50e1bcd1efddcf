/*
 * Watches the Windows print queues bound to one printer port name and reports job count changes
 * through three events. Start launches a background thread that about every 10 ms looks the queues
 * up again via PrinterPortHelper, sums their job counts and writes the total to JobCount. The
 * JobCount setter compares the old and new values and picks the event. Stop sets a shared flag
 * that the loop checks on each pass, then waits for the thread to end. Events are raised on the
 * watch thread rather than the caller's thread, always with null event args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;
using System.Threading;

namespace MivaDex.StarIOExtension
{
	public class StarPrintPortJobMonitor
	{
		private Thread watchThread;

		private string portName;

		private int jobCount;

		/// <summary>
		/// Written by Start and Stop and read by the watch loop on each pass; when it is true,
		/// WatchJobs leaves its loop.
		/// </summary>
		private bool stopRequested;

		public event EventHandler PrintQueueJobIsAdded;

		public event EventHandler PrintQueueJobIsRemoved;

		public event EventHandler PrintQueueAllJobsAreCompleted;

		public StarPrintPortJobMonitor(string portName)
		{
			PortName = portName;
		}

		protected virtual void OnPrintQueueJobIsAdded(EventArgs e)
		{
			EventHandler eventHandler = PrintQueueJobIsAdded;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		protected virtual void OnPrintQueueJobIsRemoved(EventArgs e)
		{
			EventHandler eventHandler = PrintQueueJobIsRemoved;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		protected virtual void OnPrintQueueAllJobsAreCompleted(EventArgs e)
		{
			EventHandler eventHandler = PrintQueueAllJobsAreCompleted;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		public string PortName
		{
			get
			{
				return portName;
			}
			set
			{
				portName = value;
			}
		}

		/// <summary>
		/// Each read searches anew and returns new PrintQueue objects, which the reader must
		/// dispose.
		/// </summary>
		public PrintQueue[] PrintQueues => FindPrintQueues(PortName);

		public int JobCount
		{
			get
			{
				return jobCount;
			}
			// Raises at most one event per write, however large the change: going from 2 to 5
			// raises a single JobIsAdded, 3 to 1 raises JobIsRemoved, and 3 to 0 raises only
			// AllJobsAreCompleted. Writing the same value raises nothing.
			private set
			{
				int num = jobCount;
				jobCount = value;
				if (value > num)
				{
					OnPrintQueueJobIsAdded(null);
				}
				else if (value < num)
				{
					if (value == 0)
					{
						OnPrintQueueAllJobsAreCompleted(null);
					}
					else
					{
						OnPrintQueueJobIsRemoved(null);
					}
				}
			}
		}

		private bool StopRequested
		{
			get
			{
				return stopRequested;
			}
			set
			{
				stopRequested = value;
			}
		}

		/// <summary>
		/// For a USB printer port, the address names the queue directly. For other port types, the
		/// address is matched against the port name of every queue. Any exception while listing
		/// ends the search and returns the queues gathered so far.
		/// </summary>
		private PrintQueue[] FindPrintQueues(string port)
		{
			List<PrintQueue> list = new List<PrintQueue>();
			PrinterPortHelper.PortType portType = PrinterPortHelper.GetPortType(port);
			if (portType == PrinterPortHelper.PortType.Unknown || portType == PrinterPortHelper.PortType.UsbVendor)
			{
				return Enumerable.Empty<PrintQueue>() as PrintQueue[];
			}
			string text = PrinterPortHelper.GetPortAddress(portType, port);
			if (text == null)
			{
				return Enumerable.Empty<PrintQueue>() as PrintQueue[];
			}
			try
			{
				using PrintServer printServer = new PrintServer();
				if (portType == PrinterPortHelper.PortType.UsbPrinter)
				{
					return new PrintQueue[1] { printServer.GetPrintQueue(text) };
				}
				PrintQueueCollection printQueues = printServer.GetPrintQueues();
				foreach (PrintQueue printQueue in printQueues)
				{
					// The address must stand whole in the port name: 192.168.1.1 matches
					// IP_192.168.1.1 but not 192.168.1.10, and COM1 matches COM1: but not COM10:.
					if (Regex.IsMatch(printQueue.QueuePort.Name, "(?<![0-9.])" + Regex.Escape(text) + "(?![0-9.])"))
					{
						list.Add(printQueue);
					}
					else
					{
						printQueue.Dispose();
					}
				}
			}
			catch (Exception)
			{
			}
			return list.ToArray();
		}

		public bool Start()
		{
			StopRequested = false;
			bool result = false;
			try
			{
				// A second Start while the thread is running does nothing and returns false;
				// StopRequested has already been cleared above.
				if (watchThread == null || watchThread.ThreadState == ThreadState.Stopped)
				{
					watchThread = new Thread(WatchJobs);
					watchThread.Name = "watchPrinterJobThread";
					watchThread.IsBackground = true;
					watchThread.Start();
					result = true;
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool Stop()
		{
			if (watchThread == null)
			{
				return true;
			}
			bool result = false;
			try
			{
				// The loop sees StopRequested after its current pass and sleep. If that takes over
				// 5 seconds, the thread is aborted and waited on again. A second timeout is
				// caught, leaves watchThread set and returns false.
				if ((watchThread.ThreadState & (ThreadState.Stopped | ThreadState.Aborted)) == 0)
				{
					StopRequested = true;
					if (!watchThread.Join(TimeSpan.FromSeconds(5.0)))
					{
						watchThread.Abort();
						if (!watchThread.Join(TimeSpan.FromSeconds(5.0)))
						{
							throw new Exception("Stopping waching printer thread is failed.");
						}
					}
				}
				watchThread = null;
				result = true;
			}
			catch (Exception)
			{
			}
			StopRequested = false;
			return result;
		}

		private void WatchJobs()
		{
			while (!StopRequested)
			{
				try
				{
					// An exception from any queue skips the JobCount write for this pass, so no
					// event fires until a later pass succeeds.
					int num = 0;
					PrintQueue[] printQueues = PrintQueues;
					foreach (PrintQueue printQueue in printQueues)
					{
						// Each pass finds its queues anew, so it releases them when counted.
						using (printQueue)
						{
							printQueue.Refresh();
							PrintJobInfoCollection printJobInfoCollection = printQueue.GetPrintJobInfoCollection();
							num += printJobInfoCollection.Count();
						}
					}
					JobCount = num;
				}
				catch (Exception)
				{
				}
				Thread.Sleep(10);
			}
		}
	}
}
