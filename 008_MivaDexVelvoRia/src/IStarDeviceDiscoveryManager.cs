using System;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// A printer search over one or more interfaces (StarDeviceDiscoveryManagerFactory.Create).
    /// DiscoveryTime is in milliseconds.
    /// </summary>
    public interface IStarDeviceDiscoveryManager
    {
        int DiscoveryTime { get; set; }

        StarDeviceDiscoveryManagerDelegate StarDeviceDiscoveryManagerDelegate { get; set; }

        event EventHandler<StarPrinterFoundEventArgs> PrinterFound;

        event EventHandler<EventArgs> DiscoveryFinished;

        void StartDiscovery();

        void StopDiscovery();
    }
}
