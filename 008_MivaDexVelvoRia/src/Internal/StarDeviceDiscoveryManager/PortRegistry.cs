/*
 * Keeps a process-wide list of open raw ports and refuses a connection to a device that already
 * has a registered port. ConnectAsync opens the port, then registers it under a lock after
 * checking for a port that shares its identifier. It then completes a timed open and unregisters
 * the port if that step fails. Both open steps share one timeout budget measured by a stopwatch.
 * RemovePort and RemoveDiscoveredPrinter take a port off the list so its device can be connected
 * again.
 */
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.RawPort;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager
{
    internal class PortRegistry
    {
        #region Static

        /// <summary>
        /// Static, so the in-use check covers every caller in the process; it is only touched while
        /// holding _rawPortAccessibleListLock.
        /// </summary>
        private static readonly List<RawPort2> _rawPortAccessibleList = new List<RawPort2>();
        private static readonly object _rawPortAccessibleListLock = new object();

        private static List<RawPort2> RawPortAccessibleList
        {
            get { return _rawPortAccessibleList; }
        }

        private static object RawPortAccessibleListLock
        {
            get { return _rawPortAccessibleListLock; }
        }

        #endregion

        #region Methods

        public static async Task<RawPort2> ConnectAsync(StarConnectionSettings starConnectionSettings, int timeout, List<string> unmatchablePairList = null)
        {
            var stopWatch = new Stopwatch();

            stopWatch.Start();

            RawPort2 rawPortAccessible = RawPortFactory.CreatePort(starConnectionSettings, RawPortFactory.PortMode.Standard, unmatchablePairList);

            // Receives the timeout minus the time spent creating the port.
            await rawPortAccessible.OpenAsync(timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);

            lock (RawPortAccessibleListLock)
            {
                // The check and the Add share one lock, so two concurrent connects to the same
                // device cannot both register.
                if (RawPortAccessibleListHasOpenedRawPortAccessible(rawPortAccessible))
                {
                    var ex = new VelvoRiaInUseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.TheDeviceIsInUseByAnotherProcess));

                    LogHelper.Create(typeof(PortRegistry), 37).Log(() => LogHelper.Error(ex));
                    throw ex;
                }

                RawPortAccessibleList.Add(rawPortAccessible);
            }

            try
            {
                // Gets whatever budget is left: with timeout 5000, if creation and OpenAsync took
                // 1200 ms, this call receives 3800.
                await rawPortAccessible.OpenTimedAsync(timeout - (int)stopWatch.ElapsedMilliseconds).ConfigureAwait(false);
            }
            catch
            {
                // Unregisters the port so a failed connect does not leave the device marked as in
                // use.
                RemovePort(rawPortAccessible);

                throw;
            }

            return rawPortAccessible;
        }

        public static void RemoveDiscoveredPrinter(PrinterPort.PrinterPortConnection printerPort)
        {
            RemovePort(printerPort.RawPort);
        }

        #endregion

        #region Static methods

        public static void RemovePort(RawPort2 rawPortAccessible)
        {
            lock (RawPortAccessibleListLock)
            {
                // List.Remove uses the port's own equality, unlike the identifier match used by
                // the in-use check.
                RawPortAccessibleList.Remove(rawPortAccessible);
            }
        }

        private static bool RawPortAccessibleListHasOpenedRawPortAccessible(RawPort2 target)
        {
            // Matching is decided by SharesIdentifierWith, not by reference equality.
            return RawPortAccessibleList.Find(n => n.SharesIdentifierWith(target)) != null;
        }

        #endregion
    }
}
