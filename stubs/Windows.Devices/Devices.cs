// Stand-in for WinRT Windows.Devices.Bluetooth, .GenericAttributeProfile, .Enumeration and
// .SerialCommunication as far as 008 calls them. This machine has no Bluetooth adapter: no
// device is found, enumerations are empty and GATT calls report the device unreachable.
using System;
using System.Collections;
using System.Collections.Generic;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothCacheMode
    {
        Uncached,
    }

    public sealed class BluetoothDeviceId
    {
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        private BluetoothLEDevice()
        {
        }

        public DeviceInformation DeviceInformation { get; private set; }

        public BluetoothDeviceId BluetoothDeviceId { get; private set; }

        /// <summary>No adapter: no device has the address.</summary>
        public static IAsyncOperation<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            return TaskOperation<BluetoothLEDevice>.FromResult(null);
        }

        public static string GetDeviceSelector()
        {
            // This stub gives an empty string, while the real method returns an AQS selector for
            // Bluetooth LE devices.
            return "";
        }

        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesAsync(BluetoothCacheMode cacheMode)
        {
            // Reports Unreachable with no services without trying to connect, where the real call
            // connects to the device.
            return TaskOperation<GattDeviceServicesResult>.FromResult(new GattDeviceServicesResult());
        }

        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid, BluetoothCacheMode cacheMode)
        {
            return TaskOperation<GattDeviceServicesResult>.FromResult(new GattDeviceServicesResult());
        }

        public void Dispose()
        {
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus
    {
        Success,
        Unreachable,
    }

    [Flags]
    public enum GattCharacteristicProperties : uint
    {
        WriteWithoutResponse = 4,
        Write = 8,
    }

    public enum GattWriteOption
    {
        WriteWithResponse,
        WriteWithoutResponse,
    }

    public enum GattClientCharacteristicConfigurationDescriptorValue
    {
        None,
        Indicate,
    }

    public enum GattSessionStatus
    {
        Closed,
        Active,
    }

    public sealed class GattDeviceServicesResult
    {
        public GattCommunicationStatus Status { get; internal set; } = GattCommunicationStatus.Unreachable;

        public IReadOnlyList<GattDeviceService> Services { get; internal set; } = new GattDeviceService[0];
    }

    public sealed class GattCharacteristicsResult
    {
        public GattCommunicationStatus Status { get; internal set; } = GattCommunicationStatus.Unreachable;

        public IReadOnlyList<GattCharacteristic> Characteristics { get; internal set; } = new GattCharacteristic[0];
    }

    public sealed class GattWriteResult
    {
        public GattCommunicationStatus Status { get; internal set; } = GattCommunicationStatus.Unreachable;
    }

    public sealed class GattDeviceService : IDisposable
    {
        public void Dispose()
        {
        }

        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsAsync()
        {
            return TaskOperation<GattCharacteristicsResult>.FromResult(new GattCharacteristicsResult());
        }
    }

    public sealed class GattCharacteristic
    {
        public Guid Uuid { get; internal set; }

        public GattCharacteristicProperties CharacteristicProperties { get; internal set; }

#pragma warning disable CS0067 // no adapter: no value ever arrives
        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;
#pragma warning restore CS0067

        public IAsyncOperation<GattWriteResult> WriteClientCharacteristicConfigurationDescriptorWithResultAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            // Writes nothing and reports Unreachable; the real call writes the descriptor on the
            // device.
            return TaskOperation<GattWriteResult>.FromResult(new GattWriteResult());
        }

        public IAsyncOperation<GattWriteResult> WriteValueWithResultAsync(IBuffer value, GattWriteOption writeOption)
        {
            // Sends nothing and reports Unreachable, unlike the real call, which writes the value
            // to the characteristic.
            return TaskOperation<GattWriteResult>.FromResult(new GattWriteResult());
        }
    }

    public sealed class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; internal set; }
    }

    public sealed class GattSession
    {
        public GattSessionStatus SessionStatus { get; internal set; } = GattSessionStatus.Closed;

        public ushort MaxPduSize { get; internal set; } = 23;

        public static IAsyncOperation<GattSession> FromDeviceIdAsync(BluetoothDeviceId deviceId)
        {
            return TaskOperation<GattSession>.FromResult(new GattSession());
        }
    }
}

namespace Windows.Devices.Enumeration
{
    [Flags]
    public enum DevicePairingKinds : uint
    {
        None = 0,
        ConfirmOnly = 1,
        DisplayPin = 2,
        ProvidePin = 4,
        ConfirmPinMatch = 8,
    }

    public enum DevicePairingResultStatus
    {
        Paired,
        Failed = 19,
    }

    public sealed class DeviceInformation
    {
        public string Id { get; internal set; }

        public string Name { get; internal set; }

        public DeviceInformationPairing Pairing { get; internal set; } = new DeviceInformationPairing();

        /// <summary>No adapter: nothing matches the selector.</summary>
        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(string aqsFilter)
        {
            return TaskOperation<DeviceInformationCollection>.FromResult(new DeviceInformationCollection());
        }
    }

    public sealed class DeviceInformationCollection : IReadOnlyList<DeviceInformation>
    {
        private readonly List<DeviceInformation> items = new List<DeviceInformation>();

        public int Count => items.Count;

        public DeviceInformation this[int index] => items[index];

        public IEnumerator<DeviceInformation> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public sealed class DeviceInformationPairing
    {
        public bool IsPaired { get; internal set; }

        public bool CanPair { get; internal set; }

        public DeviceInformationCustomPairing CustomPairing { get; internal set; } = new DeviceInformationCustomPairing();
    }

    public sealed class DeviceInformationCustomPairing
    {
#pragma warning disable CS0067 // no adapter: pairing is never requested
        public event TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;
#pragma warning restore CS0067

        public IAsyncOperation<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported)
        {
            // Always reports Failed and never raises PairingRequested, where the real call starts
            // pairing and may raise that event.
            return TaskOperation<DevicePairingResult>.FromResult(new DevicePairingResult());
        }
    }

    public sealed class DevicePairingResult
    {
        public DevicePairingResultStatus Status { get; internal set; } = DevicePairingResultStatus.Failed;
    }

    public sealed class DevicePairingRequestedEventArgs
    {
        public DevicePairingKinds PairingKind { get; internal set; }

        public void Accept()
        {
        }

        public void Accept(string pin)
        {
        }

        public Deferral GetDeferral()
        {
            return new Deferral();
        }
    }
}

namespace Windows.Devices.SerialCommunication
{
    /// <summary>A serial device (imported by 008, none of its members is called).</summary>
    public sealed class SerialDevice
    {
        private SerialDevice()
        {
        }
    }
}
