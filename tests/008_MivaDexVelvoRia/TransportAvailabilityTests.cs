using System;
using System.Threading.Tasks;
using MivaDex.VelvoRia;
using Xunit;

namespace Tests.Part008
{
    /// <summary>
    /// USB, Bluetooth and Bluetooth LE need Windows APIs: here their open ends in 008's "not available" error, and so does the
    /// start of a Bluetooth discovery; a USB discovery sees no printer and finishes.
    /// </summary>
    [Collection("StandInPrinter")]
    public class TransportAvailabilityTests
    {
        public TransportAvailabilityTests()
        {
            Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
        }

        [Theory]
        [InlineData(InterfaceType.Usb, "USB001")]
        [InlineData(InterfaceType.Bluetooth, "00:11:62:00:00:01")]
        [InlineData(InterfaceType.BluetoothLE, "00:11:62:00:00:01")]
        public async Task DiscoveryAndOpenAreNotAvailable(InterfaceType type, string identifier)
        {
            // A USB discovery sees no printer here and finishes: LanJobTests' discovery over LAN and USB.
            if (type != InterfaceType.Usb)
            {
                Assert.Throws<VelvoRiaIllegalDeviceStateException>(() => StarDeviceDiscoveryManagerFactory.Create(new[] { type }).StartDiscovery());
            }
            await Assert.ThrowsAsync<VelvoRiaIllegalDeviceStateException>(() => new StarPrinter(new StarConnectionSettings(type, identifier, false)).OpenAsync());
        }
    }
}
