using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    /// <summary>
    /// Base for discovery managers: removes duplicate printers by identifier and raises lock-free
    /// PrinterFound and DiscoveryFinished events.
    /// </summary>
    internal abstract class DeviceDiscoveryManagerBase : CancellableOperation, IStarDeviceDiscoveryManager
    {
        #region Flags

        /// <summary>
        /// Printers already reported in the current run; cleared on each start.
        /// </summary>
        private readonly BoundedCollection<StarPrinter> _foundPrinterList = new BoundedCollection<StarPrinter>(8 * (1024 * 1024));

        #endregion

        #region Events

        private EventHandler<PrinterFoundEventArgs> _printerFoundEventHandler;
        private EventHandler<EventArgs> _discoveryFinishedEventHandler;

        internal event EventHandler<PrinterFoundEventArgs> PrinterFound2
        {
            add
            {
                EventHandler<PrinterFoundEventArgs> eventHandler = _printerFoundEventHandler;
                EventHandler<PrinterFoundEventArgs> localEventHandler;

                // Lock-free add: retries until no other thread replaced the delegate between read
                // and swap.
                do
                {
                    localEventHandler = eventHandler;
                    EventHandler<PrinterFoundEventArgs> value2 = (EventHandler<PrinterFoundEventArgs>)Delegate.Combine(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _printerFoundEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
            remove
            {
                EventHandler<PrinterFoundEventArgs> eventHandler = _printerFoundEventHandler;
                EventHandler<PrinterFoundEventArgs> localEventHandler;

                do
                {
                    localEventHandler = eventHandler;
                    EventHandler<PrinterFoundEventArgs> value2 = (EventHandler<PrinterFoundEventArgs>)Delegate.Remove(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _printerFoundEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
        }

        /// <summary>
        /// Despite its name this event stores the DiscoveryFinished handlers and fires after
        /// discovery completes.
        /// </summary>
        internal event EventHandler<EventArgs> Started
        {
            add
            {
                var eventHandler = _discoveryFinishedEventHandler;
                EventHandler<EventArgs> localEventHandler;

                do
                {
                    localEventHandler = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Combine(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _discoveryFinishedEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
            remove
            {
                var eventHandler = _discoveryFinishedEventHandler;
                EventHandler<EventArgs> localEventHandler;

                do
                {
                    localEventHandler = eventHandler;
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)Delegate.Remove(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _discoveryFinishedEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
        }

        /// <summary>
        /// Interface events map onto the internal lock-free events.
        /// </summary>
        event EventHandler<PrinterFoundEventArgs> IStarDeviceDiscoveryManager.PrinterFound
        {
            add
            {
                PrinterFound2 += value;
            }
            remove
            {
                PrinterFound2 -= value;
            }

        }

        event EventHandler<EventArgs> IStarDeviceDiscoveryManager.DiscoveryFinished
        {
            add
            {
                Started += value;
            }
            remove
            {
                Started -= value;
            }
        }

        #endregion

        #region Properties

        internal IEnumerable<StarPrinter> Printers
        {
            // Returns a copy so the duplicate check can iterate while other threads push.
            get { return _foundPrinterList.ToArray(); }
        }

        public int DiscoveryTime
        {
            get { return Timeout; }
            set { Timeout = value; }
        }

        public StarDeviceDiscoveryManagerDelegate StarDeviceDiscoveryManagerDelegate { get; set; }

        #endregion

        #region Methods

        public abstract void StopAll();

        protected abstract Task RunDiscoveryAsync(CancellationToken cancellationToken);

        protected void OnPrinterDiscovered(StarPrinter printer, CancellationToken cancellationToken)
        {
            // Don't found same printer

            if (foundPrinter(printer) || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // Check and push are not done under one lock, so two threads finding the same printer
            // together can both report it.
            _foundPrinterList.Push(printer);

            RaisePrinterFound(new PrinterFoundEventArgs(printer));
        }

        private bool foundPrinter(StarPrinter printer)
        {
            bool result = false;

            foreach (StarPrinter foundPrinter in Printers)
            {
                // Duplicates are matched only on the connection identifier.
                if (foundPrinter.ConnectionSettings.Identifier.Equals(printer.ConnectionSettings.Identifier))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        protected override void OnStart()
        {
            // Stops child searches and forgets earlier results before a new run.
            StopAll();

            _foundPrinterList.Clear();
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            await RunDiscoveryAsync(cancellationToken).ConfigureAwait(false);

            // Raised after RunDiscoveryAsync completes, whether it ran to its timeout or was
            // cancelled.
            RaiseStarted(EventArgs.Empty);
        }

        public void StartDiscovery()
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 103).Write(() => LogHelper.Parameters());

            Start();
        }

        public void StopDiscovery()
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 110).Write(() => LogHelper.Parameters());

            // Requests cancellation; the finished event still follows once the run ends.
            Cancel2();
        }

        internal void RaisePrinterFound(PrinterFoundEventArgs printerFoundArgs)
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 117).Write(() => LogHelper.Parameters(printerFoundArgs));

            _printerFoundEventHandler?.Invoke(this, printerFoundArgs);
        }

        internal void RaiseStarted(EventArgs eventArgs)
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 124).Write(() => LogHelper.Parameters(eventArgs));

            _discoveryFinishedEventHandler?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
