/*
 * Turns successive printer status snapshots into change callbacks on one delegate, each callback
 * passing the printer given at construction. HandleStatus compares the new status with the
 * previous one, raises error/ready, paper empty/ready, near-empty and cover opened/closed events
 * only when a flag changes, and then stores the new status. Because it is exclusive, the monitor
 * fetches a status on each pass. Its buffer is empty, so it sends no bytes to the port.
 */
using System;

namespace MivaDex.VelvoRia.Internal.Monitor
{
	internal class StatusNotifier : MonitorBase
	{
		private readonly Delegate.PrinterDelegate callback;

		/// <summary>
		/// Stays empty, so this link adds nothing to the bytes written to the port.
		/// </summary>
		private byte[] pendingBytes = new byte[0];

		private StarPrinter printer;

		/// <summary>
		/// Null until the first status arrives, so the first call reports the current state of
		/// every flag, and near-empty only if it is set.
		/// </summary>
		private StarPrinterStatus lastStatus;

		bool MonitorBase.IsExclusive
		{
			get
			{
				return true;
			}
		}

		byte[] MonitorBase.Buffer
		{
			get
			{
				return this.pendingBytes;
			}
		}

		StarPrinter MonitorBase.Printer2
		{
			get
			{
				return printer;
			}
			set
			{
				printer = value;
			}
		}

		public StatusNotifier(Delegate.PrinterDelegate a, StarPrinter b)
		{
			callback = a;
			printer = b;
		}

		bool MonitorBase.Process(StarPrinterStatus a)
		{
			return this.HandleStatus(a);
		}

		internal bool HandleStatus(StarPrinterStatus a)
		{
			StarPrinterStatus starPrinterStatus = lastStatus;
			CheckError(starPrinterStatus, a);
			CheckPaperEmpty(starPrinterStatus, a);
			CheckPaperNearEmpty(starPrinterStatus, a);
			CheckCover(starPrinterStatus, a);
			lastStatus = a;
			return true;
		}

		private void CheckError(StarPrinterStatus a, StarPrinterStatus b)
		{
			// E.g. previous HasError false and new true raises RaiseError; both true raises
			// nothing.
			if (a == null || a.HasError != b.HasError)
			{
				if (b.HasError)
				{
					RaiseError();
				}
				else
				{
					RaiseReady();
				}
			}
		}

		private void CheckPaperEmpty(StarPrinterStatus a, StarPrinterStatus b)
		{
			if (a != null && a.PaperEmpty == b.PaperEmpty)
			{
				return;
			}
			if (b.PaperEmpty)
			{
				RaisePaperEmpty();
			}
			else
			{
				RaisePaperReady();
			}
		}

		private void CheckPaperNearEmpty(StarPrinterStatus a, StarPrinterStatus b)
		{
			if (a != null && a.PaperNearEmpty == b.PaperNearEmpty)
			{
				return;
			}
			// Clearing near-empty raises no event.
			if (b.PaperNearEmpty)
			{
				RaisePaperNearEmpty();
			}
		}

		private void CheckCover(StarPrinterStatus a, StarPrinterStatus b)
		{
			if (a == null || a.CoverOpen != b.CoverOpen)
			{
				if (b.CoverOpen)
				{
					RaiseCoverOpened();
				}
				else
				{
					RaiseCoverClosed();
				}
			}
		}

		internal void RaiseReady()
		{
			callback.OnReady(printer);
		}

		internal void RaiseError()
		{
			callback.OnError(printer);
		}

		internal void RaisePaperReady()
		{
			callback.OnPaperReady(printer);
		}

		internal void RaisePaperNearEmpty()
		{
			callback.OnPaperNearEmpty(printer);
		}

		internal void RaisePaperEmpty()
		{
			callback.OnPaperEmpty(printer);
		}

		internal void RaiseCoverOpened()
		{
			callback.OnCoverOpened(printer);
		}

		internal void RaiseCoverClosed()
		{
			callback.OnCoverClosed(printer);
		}

		bool MonitorBase.Process(byte[] a)
		{
			return AcceptData(a);
		}

		internal bool AcceptData(byte[] a)
		{
			// Always true, so after the first read the monitor stops feeding replies to it, and
			// the bytes are ignored.
			return true;
		}

		void MonitorBase.ReportError(VelvoRiaException a)
		{
			RaiseCommunicationError(a);
		}

		internal void RaiseCommunicationError(VelvoRiaException a)
		{
			callback.OnCommunicationError(printer, a);
		}
	}
}
