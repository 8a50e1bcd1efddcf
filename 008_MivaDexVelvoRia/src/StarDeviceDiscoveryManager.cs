/*
 * Creates device-discovery managers for one or more interface types and forwards their events to
 * an optional delegate object. The public Create rejects an empty sequence and removes duplicates.
 * It then either builds a single manager or wraps one manager per type in a composite. The private
 * overload maps each interface type to its concrete discovery class, and it logs and throws for
 * any type it does not handle. The handlers attached at the end read the manager's delegate each
 * time an event fires, so the delegate can be assigned after creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;

namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Receiver for discovery results. Both methods are empty by default, so a subclass overrides
    /// only the ones it uses.
    /// </summary>
    public abstract class StarDeviceDiscoveryManagerDelegate
    {
        public virtual void PrinterFound(object sender, StarPrinter printer)
        {
        }

        public virtual void DiscoveryFinished(object sender)
        {
        }
    }

    // ReSharper disable once InconsistentNaming
    public static class StarDeviceDiscoveryManagerFactory
    {
        private static IStarDeviceDiscoveryManager Create(InterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case InterfaceType.Lan:
                    return new SubnetDiscovery();
                case InterfaceType.Bluetooth:
                    return new BluetoothClassicDiscovery();
                case InterfaceType.BluetoothLE:
                    return new BleDiscovery();
                case InterfaceType.Usb:
                    return new PrinterDiscovery();
                // Any interface type without its own case ends up here. The exception is logged
                // first so the failure is recorded, then thrown to the caller.
                default:
                    var argumentException = new VelvoRiaArgumentException(
                        ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedInterface)
                    );
                    LogHelper.Create(typeof(StarDeviceDiscoveryManagerFactory), 26)
                        .Log(() => LogHelper.Error(argumentException));
                    throw argumentException;
            }
        }

        public static IStarDeviceDiscoveryManager Create(IEnumerable<InterfaceType> interfaceTypes)
        {
            LogHelper.Create(typeof(StarDeviceDiscoveryManagerFactory), 33)
                .Log(() => LogHelper.Parameters(new object[] {interfaceTypes}));

            if (!interfaceTypes.Any())
            {
                var argumentException = new VelvoRiaArgumentException(
                    ErrorMessages.GetMessage(VelvoRiaErrorMessage.InterfaceIsNotSpecified)
                );
                LogHelper.Create(typeof(StarDeviceDiscoveryManagerFactory), 38)
                    .Log(() => LogHelper.Error(argumentException));
                throw argumentException;
            }

            // Distinct is lazy, so target is enumerated again by Count, by First and by the loop.
            // For example, [Lan, Lan, Usb] yields two managers inside a composite, while [Lan,
            // Lan] yields a single SubnetDiscovery.
            var target = interfaceTypes.Distinct();
            IStarDeviceDiscoveryManager manager;
            if (target.Count() == 1)
            {
                manager = Create(target.First());
            }
            else
            {
                var managers = new List<IStarDeviceDiscoveryManager>();
                foreach (var interfaceType in target)
                {
                    managers.Add(Create(interfaceType));
                }

                manager = new CompositeDeviceDiscoveryManager(managers);
            }

            // Because of the null-conditional, events raised while no delegate is set are simply
            // dropped. The printer is taken out of the event args before it is passed on.
            manager.PrinterFound += (s, e) =>
                manager.StarDeviceDiscoveryManagerDelegate?.PrinterFound(s, e.Printer);
            manager.DiscoveryFinished += (s, e) => manager.StarDeviceDiscoveryManagerDelegate?.DiscoveryFinished(s);

            return manager;
        }
    }
}
