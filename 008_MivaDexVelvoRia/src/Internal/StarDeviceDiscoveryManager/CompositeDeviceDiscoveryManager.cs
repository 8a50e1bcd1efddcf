/*
 * Runs several discovery managers as one. Each child gets the same discovery time and the
 * composite's found and finished handlers, and is started on a background task; every printer a
 * child finds is forwarded to the composite's delegate. Children whose StartDiscovery throws are
 * retried every 10 ms until all have started or cancellation is requested. The task then waits
 * until each started child has reported finished, stopping them once if cancellation arrives.
 * Finally it detaches its handlers from every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Extensions;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    internal class CompositeDeviceDiscoveryManager : DeviceDiscoveryManagerBase
    {
        #region Members

        private readonly IEnumerable<IStarDeviceDiscoveryManager> _starDeviceDiscoveryManagerList;

        private IEnumerable<IStarDeviceDiscoveryManager> StarDeviceDiscoveryManagerList
        {
            get { return _starDeviceDiscoveryManagerList; }
        }

        #endregion

        #region Constructor

        public CompositeDeviceDiscoveryManager(IEnumerable<IStarDeviceDiscoveryManager> starDeviceDiscoveryManagerList)
        {
            _starDeviceDiscoveryManagerList = starDeviceDiscoveryManagerList;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only children that derive from DeviceDiscoveryManagerBase are stopped; other
        /// IStarDeviceDiscoveryManager implementations are skipped.
        /// </summary>
        public override void StopAll()
        {
            foreach (IStarDeviceDiscoveryManager starDeviceDiscoveryManager in StarDeviceDiscoveryManagerList)
            {
                var multiTypeStarDeviceDiscoveryManager = starDeviceDiscoveryManager as DeviceDiscoveryManagerBase;

                if (multiTypeStarDeviceDiscoveryManager != null)
                {
                    multiTypeStarDeviceDiscoveryManager.StopAll();
                }
            }
        }

        protected override Task RunDiscoveryAsync(CancellationToken cancellationToken)
        {
            // Runs the blocking start and wait loops on a thread-pool thread, so the returned task
            // completes only when all of that work is done.
            return Task.Run(() => DoDiscoveryAsync(cancellationToken));
        }

        private void DoDiscoveryAsync(CancellationToken cancellationToken)
        {
            // Incremented from child threads by the finished handler, so it is read and written
            // only through Interlocked.
            int doneCount = 0;

            // Pending children; a child leaves this list once its StartDiscovery returns without
            // throwing.
            var starDeviceDiscoveryManagerList = new List<IStarDeviceDiscoveryManager>(StarDeviceDiscoveryManagerList);
            var startedStarDeviceDiscoveryManagerList = new List<IStarDeviceDiscoveryManager>();

            // Reports with the composite as sender, not the child that actually found the printer.
            EventHandler<StarPrinterFoundEventArgs> printerFoundEventHandler = (sender, e) =>
            {
                if (StarDeviceDiscoveryManagerDelegate != null)
                {
                    StarDeviceDiscoveryManagerDelegate.PrinterFound(this, e.Printer);
                }
            };

            EventHandler<EventArgs> discoveryFinishedEventHandler = (sender, e) =>
            {
                Interlocked.Increment(ref doneCount);
            };

            foreach (IStarDeviceDiscoveryManager starDeviceDiscoveryManager in StarDeviceDiscoveryManagerList)
            {
                starDeviceDiscoveryManager.DiscoveryTime = DiscoveryTime;
                starDeviceDiscoveryManager.PrinterFound += printerFoundEventHandler;
                starDeviceDiscoveryManager.DiscoveryFinished += discoveryFinishedEventHandler;
            }

            while (cancellationToken.IsCancellationRequested == false)
            {
                // Iterates a copy because successful starts remove entries from the pending list
                // inside this loop.
                foreach (IStarDeviceDiscoveryManager starDeviceDiscoveryManager in new List<IStarDeviceDiscoveryManager>(starDeviceDiscoveryManagerList))
                {
                    try
                    {
                        // If this throws, the child stays pending and is tried again on the next
                        // pass 10 ms later.
                        starDeviceDiscoveryManager.StartDiscovery();

                        startedStarDeviceDiscoveryManagerList.Add(starDeviceDiscoveryManager);

                        starDeviceDiscoveryManagerList.Remove(starDeviceDiscoveryManager);
                    }
                    catch (Exception)
                    {

                    }
                }

                // Leaves the loop once every child has started; with no children this happens on
                // the first pass.
                if (starDeviceDiscoveryManagerList.Any() == false)
                {
                    break;
                }

                Task.Delay(10).WaitSync();
            }

            bool stopping = false;

            // CompareExchange with equal compare and new values changes nothing and acts as an
            // atomic read of doneCount. Example: with three started children, the loop runs until
            // three finished events have arrived; children that never started are not waited for.
            while (Interlocked.CompareExchange(ref doneCount, startedStarDeviceDiscoveryManagerList.Count, startedStarDeviceDiscoveryManagerList.Count) != startedStarDeviceDiscoveryManagerList.Count)
            {
                // The stopping flag makes StopDiscovery go to each started child once, however
                // long they take to finish.
                if (cancellationToken.IsCancellationRequested && stopping == false)
                {
                    foreach (IStarDeviceDiscoveryManager starDeviceDiscoveryManager in startedStarDeviceDiscoveryManagerList)
                    {
                        starDeviceDiscoveryManager.StopDiscovery();
                    }

                    stopping = true;
                }

                Task.Delay(10).WaitSync();
            }

            // Unsubscribes from every child, including ones that never started.
            foreach (IStarDeviceDiscoveryManager starDeviceDiscoveryManager in StarDeviceDiscoveryManagerList)
            {
                starDeviceDiscoveryManager.PrinterFound -= printerFoundEventHandler;
                starDeviceDiscoveryManager.DiscoveryFinished -= discoveryFinishedEventHandler;
            }
        }

        #endregion
    }
}
