// Part of the stand-in printer (stubs/StandInPrinter): the list of its handlers.
using System.Collections.Generic;

namespace StandInPrinter
{
    public static class Handlers
    {
        /// <summary>Every handler of the printer, one line each (see HANDLERS.md).</summary>
        public static List<Handler> All()
        {
            return new List<Handler>
            {
                new FirmwareUpdateHandler(),    // first: takes a file transfer's data while it runs
                new FirmwareInformationHandler(),
                new StatusHandler(),
                new CloudPrntHandler(),
                new SmcsHandler(),
                new RemoteConfigHandler(),
                new BluetoothSettingsHandler(),
                new MemorySwitchHandler(),
                new SerialNumberHandler(),
                new VelvoRiaLookupHandler(),
                new VelvoRiaStatusHandler(),
                new VelvoRiaDeviceInfoHandler(),
                new VelvoRiaSpoolHandler(),
                new VelvoRiaConfigurationHandler(),
            };
        }
    }
}
