/*
 * Turns successive StarPrinterStatus objects into drawer callbacks on a DrawerDelegate. Each
 * status passed to Process(StarPrinterStatus) is compared with the one kept from the previous
 * call. A change in DrawerOpenCloseSignal raises OnOpenCloseSignalSwitched, and a change in any
 * field copied into a DrawerStatusSnapshot raises OnStatusChanged. The first status raises both,
 * since nothing is stored yet. Raw byte replies are accepted and ignored, the request buffer is
 * empty, and the monitor reports itself as exclusive.
 */
using System;
using MivaDex.VelvoRia.Delegate;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.Monitor
{
    internal partial class DrawerMonitor : MonitorBase
    {
        private readonly DrawerDelegate callback;

        private StarPrinter printer;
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

        private StarPrinterStatus lastStatus;
        private DrawerStatusSnapshot lastSnapshot;
        /// <summary>
        /// Empty rather than null, so Buffer never hands out null.
        /// </summary>
        private byte[] buffer = Array.Empty<byte>();

        internal DrawerMonitor(DrawerDelegate callback, StarPrinter printer)
        {
            this.callback = callback;
            this.printer = printer;
        }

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
                return this.buffer;
            }
        }

        bool MonitorBase.Process(StarPrinterStatus status)
        {
            return this.HandleStatus(status);
        }

        internal bool HandleStatus(StarPrinterStatus status)
        {
            StarPrinterStatus previousStatus = this.lastStatus;
            DrawerStatusSnapshot previousSnapshot = this.lastSnapshot;

            // Both checks compare against the stored values before those are replaced below.
            // Storing first would compare the status with itself and never raise anything.
            this.CheckOpenCloseSignal(previousStatus, status);
            this.CheckDetail(previousSnapshot, status);

            this.lastStatus = status;
            this.lastSnapshot = new DrawerStatusSnapshot(status.Detail);

            return true;
        }

        private void CheckOpenCloseSignal(StarPrinterStatus previous, StarPrinterStatus current)
        {
            // Example: a previous signal of true and a current one of false raises the callback
            // with false; two equal values raise nothing.
            if (previous is null || previous.DrawerOpenCloseSignal != current.DrawerOpenCloseSignal)
            {
                this.RaiseOpenCloseSignal(current.DrawerOpenCloseSignal);
            }
        }

        private void CheckDetail(DrawerStatusSnapshot previous, StarPrinterStatus current)
        {
            DrawerStatusSnapshot snapshot = new DrawerStatusSnapshot(current.Detail);

            // The new snapshot is compared with the stored one through
            // ObjectFormatter.PropertiesEqual. A false result raises OnStatusChanged with the live
            // detail, not the snapshot.
            if (previous is null || ObjectFormatter.PropertiesEqual(previous, snapshot) == false)
            {
                this.RaiseStatusChanged(current.Detail);
            }
        }

        internal void RaiseOpenCloseSignal(bool signal)
        {
            this.callback.OnOpenCloseSignalSwitched(this.printer, signal);
        }

        internal void RaiseStatusChanged(IStarPrinterStatusDetail detail)
        {
            this.callback.OnStatusChanged(this.printer, detail);
        }

        bool MonitorBase.Process(byte[] data)
        {
            return this.HandleData(data);
        }

        internal bool HandleData(byte[] data)
        {
            return true;
        }

        void MonitorBase.ReportError(VelvoRiaException exception)
        {
            this.RaiseError(exception);
        }
        internal void RaiseError(VelvoRiaException exception)
        {
            this.callback.OnCommunicationError(this.printer, exception);
        }
    }
}
