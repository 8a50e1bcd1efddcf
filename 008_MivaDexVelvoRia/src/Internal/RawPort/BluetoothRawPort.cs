/*
 * Adapts the serial port base to a Bluetooth device found by identifier, and caches the device
 * information in Device the first time it is looked up. PrepareOpen first checks that the system
 * locator supports Bluetooth. The device is then resolved by whichever of QueryBaudRate or
 * OpenTransportAsync runs first. ConfirmOpenAsync requires that a device was found before
 * deferring to the serial base, and reads and writes pass straight through to that base.
 */
namespace MivaDex.VelvoRia.Internal.RawPort {
    internal partial class BluetoothRawPort : SerialRawPort {
        public override InterfaceType Interface {
            get {
                return interfaceType;
            }
        }
        
        /// <summary>
        /// Before the device is resolved, this holds only Identifier; afterwards it also holds the
        /// device name, its address and the prefixed port number, so a port can be matched by any
        /// of them.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> PortNames {
            get {
                var identifier = new System.Collections.Generic.List<string> {
                    Identifier
                };

                if (Device != null) {
                    identifier.Add(Device.Name);
                    identifier.Add(Device.Address);
                    identifier.Add(PortNamePrefix + Device.PortNumber);
                }

                return identifier;
            }
        }
        
        /// <summary>
        /// The interface type is fixed here, so Interface always reports Bluetooth.
        /// </summary>
        public BluetoothRawPort(string identifier) : base(identifier) {
            interfaceType = InterfaceType.Bluetooth;
        }

        protected override int QueryBaudRate(string portName) {
            // This looks the device up on the first call and reuses it on later calls. GetDevice
            // throws instead of returning null, so reading PortNumber cannot hit a null device.
            return Device == null ? (Device = GetDevice(Identifier)).PortNumber : Device.PortNumber;
        }

        protected override void PrepareOpen() {
            EnsureBluetoothAvailable();
        }

        private void EnsureBluetoothAvailable() {
            // When Bluetooth is unsupported, the exception is logged before it is thrown, so the
            // opening process stops before any device lookup.
            if (!SystemManager.BluetoothDeviceLocator.IsSupported) {
                var x = new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BluetoothUnavailable));
                Log.LogHelper.Create(this, 103).Log(() => (Log.LogHelper.Error(x)));
                throw x;
            }
        }

        protected override System.Threading.Tasks.Task OpenTransportAsync(int TimeOut) {
            // This completes synchronously, and a lookup that fails surfaces as the
            // VelvoRiaNotFoundException thrown by GetDevice.
            if (Device == null)
                Device = GetDevice(Identifier);

            return System.Threading.Tasks.Task.CompletedTask;
        }
        
        protected override async System.Threading.Tasks.Task ConfirmOpenAsync(int TimeOut) {
            // This guard fails with an unexpected-state error if the open confirmation runs
            // without a resolved device.
            if (Device == null) {
                var x = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 68));
                Log.LogHelper.Create(this, 69).Log(() => (Log.LogHelper.Error(x)));
                throw x;
            }

            await base.ConfirmOpenAsync(TimeOut).ConfigureAwait(false);
        }

        protected override async System.Threading.Tasks.Task<byte[]> ReadBytes(int TimeOut) {
            return await base.ReadBytes(TimeOut).ConfigureAwait(false);
        }
        
        protected override async System.Threading.Tasks.Task WriteBytes(System.Collections.Generic.IEnumerable<byte> WriteData, int TimeOut) {
            await base.WriteBytes(WriteData, TimeOut).ConfigureAwait(false);
        }

        /// <summary>
        /// Never returns null: a missing device becomes VelvoRiaNotFoundException.
        /// </summary>
        private NoEncryption.BluetoothDeviceInformation GetDevice(string deviceName) {
            var device = SystemManager.BluetoothDeviceLocator.GetDevice(deviceName, InterfaceType.Bluetooth);
            if (device == null)
                throw new VelvoRiaNotFoundException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceNotFound));
            return device;
        }
    }
}
