using System;
using System.IO;
using System.Threading;
using MivaDex.StarIOExtension;
using Xunit;

namespace Tests.Part002
{
	// J5: the job monitor against the spooler stand-in (WINSPOOL_DIR), a queue bound to a TCP port.
	[Collection("Spooler")]
	public class JobMonitorTests : IDisposable
	{
		/// <summary>
		/// Each test gets a fresh directory, which Dispose removes with its contents.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), "spool002-" + Guid.NewGuid().ToString("N"));

		public void Dispose() => Directory.Delete(dir, true);

		[Fact]
		public void Monitor_RaisesAddedThenCompleted_ForJobsOnTheQueueOfItsPort()
		{
			string jobs = Path.Combine(dir, "TSP100", "jobs");
			Directory.CreateDirectory(jobs);
			File.WriteAllText(Path.Combine(dir, "TSP100", "printer"), "driver=Star TSP100 Cutter (TSP143)\nport=TCP_127.0.0.1\nattributes=0x800\n");
			// A queue on another address that starts with the monitored one is not watched.
			Directory.CreateDirectory(Path.Combine(dir, "TSP100B"));
			File.WriteAllText(Path.Combine(dir, "TSP100B", "printer"), "driver=Star TSP100 Cutter (TSP143)\nport=TCP_127.0.0.10\nattributes=0x800\n");
			Environment.SetEnvironmentVariable("WINSPOOL_DIR", dir);
			var added = new ManualResetEventSlim();
			var completed = new ManualResetEventSlim();
			var monitor = new StarPrintPortJobMonitor("TCP:127.0.0.1");
			monitor.PrintQueueJobIsAdded += (s, e) => added.Set();
			monitor.PrintQueueAllJobsAreCompleted += (s, e) => completed.Set();

			Assert.Single(monitor.PrintQueues);
			Assert.True(monitor.Start());
			File.WriteAllText(Path.Combine(jobs, "1"), "job");
			Assert.True(added.Wait(5000));
			File.Delete(Path.Combine(jobs, "1"));
			Assert.True(completed.Wait(5000));
			Assert.True(monitor.Stop());
			// A port with no matching queue: PrintQueues may come back null, so null is counted as
			// empty.
			Assert.Empty(new StarPrintPortJobMonitor("USBVEN:x").PrintQueues ?? new System.Printing.PrintQueue[0]);
		}
	}
}
