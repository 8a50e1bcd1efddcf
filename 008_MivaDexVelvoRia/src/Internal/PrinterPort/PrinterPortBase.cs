/*
 * Wraps a raw port as a printer connection: reads, writes and open checks go straight to the
 * RawPort2, while flushing and status queries are left to subclasses. GetStatusAsync and
 * RequestStatusAsync call those subclass hooks and log each status they return. WaitForReadyAsync
 * opens the port and then flushes it within one shared timeout budget. The raw port also serves as
 * the lock object, and the emulation starts as Unknown until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.RawPort;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.PrinterPort
{
	internal abstract class PrinterPortBase : PrinterPortConnection
	{
		/// <summary>
		/// Fixed at construction; every read, write and open check goes through it, and it is also
		/// the object SyncObject returns.
		/// </summary>
		private readonly RawPort2 rawPort;

		private StarPrinterEmulation emulation;

		public StarPrinterEmulation Emulation
		{
			get
			{
				return this.emulation;
			}
			set
			{
				this.emulation = value;
			}
		}

		public RawPort2 RawPort
		{
			get
			{
				return this.rawPort;
			}
		}

		/// <summary>
		/// Lock object that serialises the users of this port: the raw port, which StarPrinter's
		/// calls lock as well, so the monitor's poll and those calls never interleave.
		/// </summary>
		public object SyncObject
		{
			get
			{
				return this.rawPort;
			}
		}

		public bool IsOpen
		{
			get
			{
				return this.RawPort.IsOpen;
			}
		}

		/// <summary>
		/// Emulation starts as Unknown; PrinterPortFactory overwrites it right after building the
		/// port.
		/// </summary>
		public PrinterPortBase(RawPort2 rawPort) : base()
		{
			this.emulation = StarPrinterEmulation.Unknown;
			this.rawPort = rawPort;
		}

		public abstract Task FlushAsync(int timeout);

		protected abstract Task<StarPrinterStatus> SendStatusRequestAsync(int timeout);

		protected abstract Task<StarPrinterStatus> QueryStatusAsync(int timeout);

		public virtual async Task WaitForReadyAsync(int timeout)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// Each step gets only what is left of timeout: with 5000 ms and an open taking 1200
			// ms, FlushAsync receives about 3800 ms. If opening overruns, the value passed on is
			// zero or negative.
			await this.RawPort.OpenTimedAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
			await this.FlushAsync(timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
		}

		public virtual void Purge()
		{
			this.RawPort.Close2();
		}

		public async Task<StarPrinterStatus> GetStatusAsync(int timeout)
		{
			StarPrinterStatus status = await this.QueryStatusAsync(timeout).ConfigureAwait(false);
			LogHelper.Create(typeof(PrinterPortBase), 55).Log(new Func<string>(() => LogHelper.Status(status)));
			return status;
		}

		public async Task<StarPrinterStatus> RequestStatusAsync(int timeout)
		{
			StarPrinterStatus status = await this.SendStatusRequestAsync(timeout).ConfigureAwait(false);
			LogHelper.Create(typeof(PrinterPortBase), 64).Log(new Func<string>(() => LogHelper.Status(status)));
			return status;
		}

		public virtual Task<byte[]> ReadAsync(int length)
		{
			return this.RawPort.ReadAsync(length);
		}

		public virtual Task<byte[]> ReadAsync(int length, int timeout)
		{
			return this.RawPort.ReadAsync(length, timeout);
		}

		public virtual Task<byte[]> ReadAvailableAsync(int timeout)
		{
			return this.RawPort.ReadResponseAsync(timeout);
		}

		public async Task<byte[]> ReadExactAsync(int length, int timeout)
		{
			// Fails with an invalid-operation error before any read is attempted.
			if (!this.RawPort.IsOpen)
			{
				VelvoRiaException notOpened = new VelvoRiaInvalidOperationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotOpened));
				LogHelper.Create(typeof(PrinterPortBase), 89).Log(new Func<string>(() => LogHelper.Error(notOpened)));
				throw notOpened;
			}

			List<byte> received = new List<byte>();
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			while (true)
			{
				// Asks only for the bytes still missing: for length 8, a first read of 5 bytes
				// makes the next call request 3. ReadAsync is virtual, so a subclass override
				// changes what each pass does.
				byte[] data = await this.ReadAsync(length - received.Count).ConfigureAwait(false);
				received.AddRange(data);

				// Returns once at least length bytes are gathered; a length of zero or less
				// returns the first read's bytes.
				if (length <= received.Count)
				{
					return received.ToArray();
				}

				// Time is checked only after a read, so even a timeout of 0 gets one attempt, and
				// the strict comparison allows another pass when elapsed equals timeout.
				if (timeout < stopwatch.ElapsedMilliseconds)
				{
					VelvoRiaException timedOut = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));
					LogHelper.Create(typeof(PrinterPortBase), 113).Log(new Func<string>(() => LogHelper.Error(timedOut)));
					throw timedOut;
				}

				await Task.Delay(10).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Sends nothing: an empty write fails when the port is closed.
		/// </summary>
		public Task CheckConnectionAsync()
		{
			// Uses a fixed 1000 ms write timeout whatever the caller's own timeout.
			return this.RawPort.WriteAsync(Array.Empty<byte>(), 1000);
		}

		public virtual Task InitializeAsync()
		{
			// The bytes ReadAllAsync returns are not passed back; StreamPrinterPort calls this
			// before each status query.
			return this.RawPort.ReadAllAsync();
		}

		public virtual Task WriteAsync(IEnumerable<byte> data, int timeout)
		{
			return this.RawPort.WriteAsync(data, timeout);
		}
	}
}
