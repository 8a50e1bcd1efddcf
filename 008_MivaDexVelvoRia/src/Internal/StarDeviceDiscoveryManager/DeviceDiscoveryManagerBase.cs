/*
 * Shared base for printer discovery built on CancellableOperation. StartDiscovery starts the
 * operation, StopDiscovery cancels it, and DiscoveryTime is the operation's Timeout. Subclasses
 * supply RunDiscoveryAsync and report each hit through OnPrinterDiscovered. That method drops
 * printers whose connection identifier was already seen in this run, or that arrive after
 * cancellation, and records and raises the rest. DiscoveryFinished fires after RunDiscoveryAsync
 * completes. The interface events are adapters over internal delegate fields that are updated with
 * lock-free compare-and-swap.
 */
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    internal abstract class DeviceDiscoveryManagerBase : CancellableOperation, IStarDeviceDiscoveryManager
    {
        #region Flags

        /// <summary>
        /// Printers recorded during the current run; OnPrinterDiscovered checks new arrivals
        /// against it before pushing.
        /// </summary>
        private readonly BoundedCollection<StarPrinter> _foundPrinterList = new BoundedCollection<StarPrinter>(8 * (1024 * 1024));

        #endregion

        #region Events

        private EventHandler<PrinterFoundEventArgs> _printerFoundEventHandler;
        private EventHandler<EventArgs> _discoveryFinishedEventHandler;

        /// <summary>
        /// The public PrinterFound handlers and the internal handlers that hand them the public
        /// event arguments.
        /// </summary>
        private readonly Dictionary<EventHandler<StarPrinterFoundEventArgs>, EventHandler<PrinterFoundEventArgs>> _publicPrinterFoundHandlers = new Dictionary<EventHandler<StarPrinterFoundEventArgs>, EventHandler<PrinterFoundEventArgs>>();

        /// <summary>
        /// Lock-free subscription: combine with the current delegate and publish with
        /// CompareExchange. If another thread changed the field in between, the returned value
        /// differs and the loop retries from it.
        /// </summary>
        internal event EventHandler<PrinterFoundEventArgs> PrinterFound2
        {
            add
            {
                EventHandler<PrinterFoundEventArgs> eventHandler = _printerFoundEventHandler;
                EventHandler<PrinterFoundEventArgs> localEventHandler;

                do
                {
                    localEventHandler = eventHandler;
                    EventHandler<PrinterFoundEventArgs> value2 = (EventHandler<PrinterFoundEventArgs>)System.Delegate.Combine(localEventHandler, value);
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
                    // Removing a handler that is not subscribed leaves the delegate unchanged, so
                    // the loop still ends after one successful exchange.
                    EventHandler<PrinterFoundEventArgs> value2 = (EventHandler<PrinterFoundEventArgs>)System.Delegate.Remove(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _printerFoundEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
        }

        /// <summary>
        /// Stores into _discoveryFinishedEventHandler, the field RaiseStarted invokes after
        /// RunDiscoveryAsync completes; the interface's DiscoveryFinished forwards here.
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
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)System.Delegate.Combine(localEventHandler, value);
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
                    EventHandler<EventArgs> value2 = (EventHandler<EventArgs>)System.Delegate.Remove(localEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _discoveryFinishedEventHandler, value2, localEventHandler);
                }
                while (eventHandler != localEventHandler);
            }
        }

        event EventHandler<StarPrinterFoundEventArgs> IStarDeviceDiscoveryManager.PrinterFound
        {
            add
            {
                // Wraps the public handler so subscribers receive StarPrinterFoundEventArgs built
                // from the internal arguments' printer.
                EventHandler<PrinterFoundEventArgs> handler = (sender, e) => value(sender, new StarPrinterFoundEventArgs(e.Printer));
                lock (_publicPrinterFoundHandlers)
                {
                    // The wrapper is kept under the original handler because remove receives only
                    // the original and needs the wrapper to unsubscribe it.
                    _publicPrinterFoundHandlers[value] = handler;
                }
                PrinterFound2 += handler;
            }
            remove
            {
                EventHandler<PrinterFoundEventArgs> handler;
                lock (_publicPrinterFoundHandlers)
                {
                    if (!_publicPrinterFoundHandlers.TryGetValue(value, out handler))
                    {
                        // Removing a handler that was never added does nothing.
                        return;
                    }
                    _publicPrinterFoundHandlers.Remove(value);
                }
                PrinterFound2 -= handler;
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
            get { return _foundPrinterList.ToArray(); }
        }

        /// <summary>
        /// Stored as the Timeout of the underlying operation.
        /// </summary>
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

        /// <summary>
        /// Example: if two transports report printers with the same identifier, only the first is
        /// pushed and raised. Printers that arrive after cancellation are dropped without being
        /// recorded.
        /// </summary>
        protected void OnPrinterDiscovered(StarPrinter printer, CancellationToken cancellationToken)
        {
            // Don't found same printer

            if (foundPrinter(printer) || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _foundPrinterList.Push(printer);

            RaisePrinterFound(new PrinterFoundEventArgs(printer));
        }

        private bool foundPrinter(StarPrinter printer)
        {
            bool result = false;

            foreach (StarPrinter foundPrinter in Printers)
            {
                // Duplicates are decided by ConnectionSettings.Identifier equality alone.
                if (foundPrinter.ConnectionSettings.Identifier.Equals(printer.ConnectionSettings.Identifier))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Stops any child discoveries and forgets the previous run's printers, so a printer seen
        /// before is reported again in the new run.
        /// </summary>
        protected override void OnStart()
        {
            StopAll();

            _foundPrinterList.Clear();
        }

        /// <summary>
        /// DiscoveryFinished is raised only after RunDiscoveryAsync completes; if that task throws,
        /// the await propagates the exception and the event is not raised.
        /// </summary>
        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            await RunDiscoveryAsync(cancellationToken).ConfigureAwait(false);

            RaiseStarted(EventArgs.Empty);
        }

        public void StartDiscovery()
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 103).Log(() => LogHelper.Parameters());

            Start();
        }

        /// <summary>
        /// Stopping does not raise DiscoveryFinished itself; that happens only in RunAsync once
        /// discovery returns.
        /// </summary>
        public void StopDiscovery()
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 110).Log(() => LogHelper.Parameters());

            Cancel2();
        }

        internal void RaisePrinterFound(PrinterFoundEventArgs printerFoundArgs)
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 117).Log(() => LogHelper.Parameters(printerFoundArgs));

            // The null-conditional invoke reads the field once, so a concurrent unsubscribe cannot
            // clear it between the check and the call.
            _printerFoundEventHandler?.Invoke(this, printerFoundArgs);
        }

        internal void RaiseStarted(EventArgs eventArgs)
        {
            LogHelper.Create(typeof(DeviceDiscoveryManagerBase), 124).Log(() => LogHelper.Parameters(eventArgs));

            _discoveryFinishedEventHandler?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
