/*
 * Collects LAN printers reported by an external discovery manager. The constructor configures a 10
 * 000 ms discovery and wires the two events, and searchPrinter starts the discovery. The handlers
 * then append each found printer and raise the finished flag.
 */
using System;
using System.Collections.Generic;
using MivaDex.VelvoRia;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// Wraps the VelvoRia LAN discovery; callers start it and then poll IsDiscoveryFinished while
    /// reading foundPrinterList.
    /// </summary>
    class StarPrinterDiscoverer
    {
        public List<StarPrinter> foundPrinterList { get; private set; }
        private IStarDeviceDiscoveryManager starDeviceDiscoveryManager;
        public bool IsDiscoveryFinished { get; private set; }

        public StarPrinterDiscoverer()
        {
            this.foundPrinterList = new List<StarPrinter>();
            List<InterfaceType> interfaceTypes = new List<InterfaceType>();
            interfaceTypes.Add(InterfaceType.Lan);
            starDeviceDiscoveryManager = StarDeviceDiscoveryManagerFactory.Create(interfaceTypes);
            starDeviceDiscoveryManager.DiscoveryTime = 10 * 1000;
            //イベント削除、その後追加
            starDeviceDiscoveryManager.DiscoveryFinished -= StarDeviceDiscoveryManager_DiscoveryFinished;
            starDeviceDiscoveryManager.PrinterFound -= StarDeviceDiscoveryManager_PrinterFound;
            starDeviceDiscoveryManager.DiscoveryFinished += StarDeviceDiscoveryManager_DiscoveryFinished;
            starDeviceDiscoveryManager.PrinterFound += StarDeviceDiscoveryManager_PrinterFound;
        }

        public void searchPrinter()
        {
            starDeviceDiscoveryManager.StartDiscovery();
        }

        private void StarDeviceDiscoveryManager_PrinterFound(object sender, StarPrinterFoundEventArgs e)
        {
            // There is no check for repeats, so a printer reported twice is listed twice.
            foundPrinterList.Add(e.Printer);
        }
        private void StarDeviceDiscoveryManager_DiscoveryFinished(object sender, EventArgs e)
        {
            // Nothing here sets this back to false, so it stays true after the first discovery
            // finishes.
            IsDiscoveryFinished = true;
        }
    }
}
