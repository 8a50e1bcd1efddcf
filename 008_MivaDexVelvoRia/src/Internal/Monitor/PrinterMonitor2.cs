/*
 * Polls a printer port in a loop and fans the results out to the attached device links, pausing
 * 500 ms between passes and holding the port's sync object during each pass. A pass collects the
 * non-null links and reads a full status if any link is exclusive, otherwise it only checks the
 * connection. It then writes the links' combined buffered bytes and feeds replies back until every
 * link has accepted them or the 10 s budget runs out. Communication exceptions are routed to every
 * link and to the sink. Attaching a printer starts the loop and detaching calls Cancel2.
 */
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.Monitor
{
	internal class PrinterMonitor2 : PrinterMonitor
	{
		protected override void OnStart()
		{
		}

		protected override async Task RunAsync(CancellationToken cancellationToken)
		{
			// Without a port the loop never starts and the state is logged instead.
			if (base.Port != null)
			{
				// One 10 s budget per pass covers the status read, the write and the reads, and
				// each call gets what remains, e.g. 10000 - 1200 elapsed = 8800 ms.
				int timeoutMs = 10000;
				while (!cancellationToken.IsCancellationRequested)
				{
					await AsyncLockHelpers.RunLockedAsync2(base.Port.SyncObject, () => 
					{
						return this.PollAsync(this.Port, timeoutMs);
					}, -1).ConfigureAwait(false);
					await Task.Delay(500).ConfigureAwait(false);
				}
				return;
			}
			LogHelper.Create(this, 20).Log(() => 
			{
				return UnexpectedState.Describe(this, 20);
			});
		}

		private async Task PollAsync(PrinterPortConnection port, int timeoutMs)
		{
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			stopwatch.Start();
			IEnumerable<MonitorBase> enumerable = GetLinks();
			if (enumerable.Any())
			{
				bool flag = false;
				List<byte> list = new List<byte>();
				IEnumerator<MonitorBase> enumerator;
				foreach (MonitorBase item in enumerable)
				{
					// A single exclusive link is enough to request a status that is then passed to
					// all links.
					flag |= item.IsExclusive;
					list.AddRange(item.Buffer);
				}
				try
				{
					if (flag)
					{
						StarPrinterStatus v2 = await port.GetStatusAsync(timeoutMs - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
						enumerator = enumerable.GetEnumerator();
						try
						{
							while (enumerator.MoveNext())
							{
								enumerator.Current.Process(v2);
							}
						}
						finally
						{
							if (enumerator != null)
							{
								enumerator.Dispose();
							}
						}
					}
					else
					{
						await port.CheckConnectionAsync().ConfigureAwait(false);
					}
					if (0 < list.Count)
					{
						await port.WriteAsync(list.ToArray(), timeoutMs - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
						List<byte> v3 = new List<byte>();
						// Holds the links still waiting for a reply; a link leaves once its
						// Process returns true.
						List<MonitorBase> list2 = new List<MonitorBase>(enumerable);
						while (true)
						{
							// Replies accumulate, so each link sees every byte read so far in this
							// pass, not only the latest chunk.
							v3.AddRange(await port.ReadAsync(1024).ConfigureAwait(false));
							MonitorBase[] array = list2.ToArray();
							foreach (MonitorBase item2 in array)
							{
								if (item2.Process(v3.ToArray()))
								{
									list2.Remove(item2);
								}
							}
							// The budget is checked only after each read and Process round.
							if (list2.Count == 0 || timeoutMs < stopwatch.ElapsedMilliseconds)
							{
								break;
							}
						}
					}
				}
				catch (VelvoRiaException ex)
				{
					// Only this exception type is reported here; any other exception leaves
					// PollAsync.
					NotifyCommunicationError(ex);
				}
			}
		}

		internal override void OnPrinterAttached()
		{
			Start();
		}

		internal override void OnPrinterDetached()
		{
			Cancel2();
		}

		/// <summary>
		/// Reports to each link that exists, then always to the monitor sink.
		/// </summary>
		private void NotifyCommunicationError(VelvoRiaException a)
		{
			PrinterLink?.RaiseCommunicationError(a);
			DrawerLink?.RaiseError(a);
			base.InputDeviceLink?.RaiseError(a);
			DisplayLink?.RaiseError(a);
			MonitorSink.OnCommunicationError(a);
		}

		private IEnumerable<MonitorBase> GetLinks()
		{
			List<MonitorBase> list = new List<MonitorBase>();
			if (PrinterLink != null)
			{
				list.Add(PrinterLink);
			}
			if (DrawerLink != null)
			{
				list.Add(DrawerLink);
			}
			if (base.InputDeviceLink != null)
			{
				list.Add(base.InputDeviceLink);
			}
			if (DisplayLink != null)
			{
				list.Add(DisplayLink);
			}
			// The fixed order is printer, drawer, input device, display, and it sets the order of
			// the Process calls.
			return list.ToArray();
		}
	}
}
