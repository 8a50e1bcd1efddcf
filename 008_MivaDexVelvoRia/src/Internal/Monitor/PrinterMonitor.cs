/*
 * Abstract base for a cancellable operation that holds one printer, its port connection, one
 * callback per event kind and the monitor built for each callback. Setting Printer rebuilds all
 * four monitors from the callbacks already held. Setting one callback rebuilds only its own
 * monitor, and only once a printer is present, so callbacks may be set before or after the
 * printer. MonitorFactory decides whether a monitor exists, so any link may be null. Failures
 * while building are logged and rethrown as VelvoRiaUnknownException, and subclasses hook in
 * through the empty OnStart, OnPrinterAttached and OnPrinterDetached.
 */
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal abstract class PrinterMonitor : CancellableOperation
    {
        private StarPrinter printer;

        /// <summary>
        /// A plain stored value; this class neither opens nor closes it.
        /// </summary>
        private MivaDex.VelvoRia.Internal.PrinterPort.PrinterPortConnection port;
        public MivaDex.VelvoRia.Internal.PrinterPort.PrinterPortConnection Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        internal StarPrinter Printer
        {
            get
            {
                return printer;
            }
            set
            {
                // Stored before the links are rebuilt. If building throws, the new printer stays
                // set, links assigned before the failure keep their new values and later ones keep
                // their old values.
                printer = value;

                try
                {
                    // Setting Printer to null skips the rebuild and leaves the existing links as
                    // they were.
                    if (Printer is not null)
                    {
                        // These read the callback properties, so each link uses whatever callback
                        // was set earlier, or gets null from the factory if none was.
                        PrinterLink = MonitorFactory.CreatePrinterLink(PrinterCallback, Printer);
                        DrawerLink = MonitorFactory.CreateDrawerLink(DrawerCallback, Printer);
                        InputDeviceLink = MonitorFactory.CreateInputDeviceLink(InputDeviceCallback, Printer);
                        DisplayLink = MonitorFactory.CreateDisplayLink(DisplayCallback, Printer);
                    }
                }
                catch (System.Exception)
                {
                    // Whatever exception was caught is replaced by a VelvoRiaUnknownException;
                    // only the new exception is logged and thrown, and the original is not kept.
                    VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                    LogHelper.Create(typeof(PrinterPortBase), 36).Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
        }

        MivaDex.VelvoRia.Delegate.PrinterDelegate printerCallback;
        public MivaDex.VelvoRia.Delegate.PrinterDelegate PrinterCallback
        {
            get
            {
                return printerCallback;
            }
            set
            {
                // Stored even when no printer is set yet; the Printer setter picks it up later.
                printerCallback = value;

                try
                {
                    if (Printer is not null)
                    {
                        // Passing null here makes the factory return null, so the printer link is
                        // cleared.
                        PrinterLink = MonitorFactory.CreatePrinterLink(value, Printer);
                    }
                }
                catch (System.Exception)
                {
                    VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                    LogHelper.Create(typeof(PrinterPortBase), 57).Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
        }

        MivaDex.VelvoRia.Delegate.DrawerDelegate drawerCallback;
        public MivaDex.VelvoRia.Delegate.DrawerDelegate DrawerCallback
        {
            get
            {
                return drawerCallback;
            }
            set
            {
                drawerCallback = value;

                try
                {
                    if (Printer is not null)
                    {
                        // As with the printer link, a null callback clears the drawer link.
                        DrawerLink = MonitorFactory.CreateDrawerLink(value, Printer);
                    }
                }
                catch (System.Exception)
                {
                    VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                    LogHelper.Create(typeof(PrinterPortBase), 78).Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
        }

        MivaDex.VelvoRia.Delegate.InputDeviceDelegate inputDeviceCallback;
        public MivaDex.VelvoRia.Delegate.InputDeviceDelegate InputDeviceCallback
        {
            get
            {
                return inputDeviceCallback;
            }
            set
            {
                inputDeviceCallback = value;

                try
                {
                    if (Printer is not null)
                    {
                        // This link is also null when the printer's model fails the factory's
                        // cash-drawer check, even with a callback set.
                        InputDeviceLink = MonitorFactory.CreateInputDeviceLink(value, Printer);
                    }
                }
                catch (System.Exception)
                {
                    VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                    LogHelper.Create(typeof(PrinterPortBase), 99).Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
        }

        MivaDex.VelvoRia.Delegate.DisplayDelegate displayCallback;
        public MivaDex.VelvoRia.Delegate.DisplayDelegate DisplayCallback
        {
            get
            {
                return displayCallback;
            }
            set
            {
                displayCallback = value;

                try
                {
                    if (Printer is not null)
                    {
                        // Subject to the same model check as the input-device link.
                        DisplayLink = MonitorFactory.CreateDisplayLink(value, Printer);
                    }
                }
                catch (System.Exception)
                {
                    VelvoRiaUnknownException exception = new VelvoRiaUnknownException(MivaDex.VelvoRia.ErrorMessages.GetMessage(VelvoRiaErrorMessage.UnknownError));
                    LogHelper.Create(typeof(PrinterPortBase), 120).Log(() => LogHelper.Error(exception));
                    throw exception;
                }
            }
        }

        StatusNotifier printerLink;
        internal StatusNotifier PrinterLink
        {
            get
            {
                return printerLink;
            }
            set
            {
                printerLink = value;
            }
        }

        DrawerMonitor drawerLink;
        internal DrawerMonitor DrawerLink
        {
            get
            {
                return drawerLink;
            }
            set
            {
                drawerLink = value;
            }
        }
        
        InputDeviceMonitor inputDeviceLink;
        internal InputDeviceMonitor InputDeviceLink
        {
            get
            {
                return inputDeviceLink;
            }
            set
            {
                inputDeviceLink = value;
            }
        }
        
        DisplayMonitor displayLink;
        internal DisplayMonitor DisplayLink
        {
            get
            {
                return displayLink;
            }
            set
            {
                displayLink = value;
            }
        }
        
        IMonitorDelegate monitorSink;
        internal IMonitorDelegate MonitorSink
        {
            get
            {
                return monitorSink;
            }
            set
            {
                monitorSink = value;
            }
        }

        bool isActive;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            private set
            {
                isActive = value;
            }
        }

        /// <summary>
        /// No start work at this level.
        /// </summary>
        protected override void OnStart() { }
        
        /// <summary>
        /// No-op hooks for subclasses to override.
        /// </summary>
        internal virtual void OnPrinterAttached() { }

        internal virtual void OnPrinterDetached() { }
    }
}
