/*
 * Wraps a Windows Bluetooth LE device as a byte transport. ConnectAsync resolves the device from a
 * hex address and pairs it if needed, GetServicesAsync then marks the link Connected, and
 * GetCharacteristicsAsync, SetNotificationAsync and WriteBytesAsync refuse to run before that.
 * Incoming indications are pushed by GattCharacteristic_ValueChanged into a shared bounded buffer
 * that the read methods take bytes from. Each async call races its WinRT operation against
 * Task.Delay and, when it retries, waits 10 ms and subtracts the elapsed time from its budget
 * until that budget reaches zero. Most failures are logged and then thrown as VelvoRia exceptions.
 */
using MivaDex.VelvoRia.Internal.Log;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Storage.Streams;
using MivaDex.VelvoRia;

namespace MivaDex.VelvoRia.Internal.Util
{
    class BluetoothLeTransport
    {
        /// <summary>
        /// Connection progress as seen by the guard in ThrowVelvoRiaIllegalDeviceStateException;
        /// only Connected lets GATT work proceed.
        /// </summary>
        private enum ConnectionState
        {
            Connecting = 0,
            Connected = 1,
            Disconnected = 2
        }

        /// <summary>
        /// Raw 64-bit Bluetooth address parsed once in the constructor and used for every lookup
        /// attempt in ConnectAsync.
        /// </summary>
        private ulong _targetBluetoothDeviceAddress;
        /// <summary>
        /// Filled by GattCharacteristic_ValueChanged and drained by the read methods, so bytes from
        /// every subscribed characteristic end up in one stream in arrival order.
        /// </summary>
        private readonly BoundedCollection<byte> _receivedBuffer;
        /// <summary>
        /// Set to Connecting by ConnectAsync, to Connected only by a successful GetServicesAsync,
        /// and to Disconnected by the constructor and Disconnect.
        /// </summary>
        private ConnectionState _bluetoothPairingStatus;
        /// <summary>
        /// Stays null until ConnectAsync succeeds; GetServicesAsync and GetMaxWriteSizeAsync throw
        /// while it is null, and Disconnect disposes and clears it.
        /// </summary>
        private BluetoothLEDevice _bluetoothLEDevice = null;
        /// <summary>
        /// Answer for ProvidePin pairing requests; ConnectAsync overwrites it on each call, and an
        /// empty value means such a request is not accepted.
        /// </summary>
        public string PairingPin = "";

        public BluetoothLeTransport(string address)
        {
            // The address must be bare hex digits: HexNumber allows no "0x" prefix, so such input
            // throws FormatException, and more than 16 digits overflow the ulong.
            _targetBluetoothDeviceAddress = UInt64.Parse(address, NumberStyles.HexNumber);
            _bluetoothPairingStatus = ConnectionState.Disconnected;
            // Buffer bound of 8388608, that is 8 × 1024 × 1024.
            _receivedBuffer = new BoundedCollection<byte>(8388608);
        }

        /// <summary>
        /// Returns the milliseconds spent on the pairing step only, not on the device lookup. A
        /// lookup that yields null is retried until the budget runs out, while a lookup slower than
        /// the remaining budget ends the call at once with DeviceNotFound.
        /// </summary>
        public async Task<int> ConnectAsync(int pTimeout, string pPairingPin)
        {
            PairingPin = pPairingPin;

            var stopWatchTimeout = new Stopwatch();
            stopWatchTimeout.Start();

            // The state stays Connecting when this method returns; GetServicesAsync must still
            // succeed before the guarded methods will run.
            this._bluetoothPairingStatus = ConnectionState.Connecting;
            const int retryInterval = 10;

            while (true)
            {
                // A fresh lookup and a fresh delay of the remaining budget are created on every
                // pass through the loop.
                var getBluetoothLeDeviceFromBluetoothAddressTask = BluetoothLEDevice.FromBluetoothAddressAsync(_targetBluetoothDeviceAddress).AsTask();
                var getBluetoothLeDeviceFromBluetoothAddressTimeoutTask = Task.Delay(pTimeout);

                if (await Task.WhenAny(new[] { getBluetoothLeDeviceFromBluetoothAddressTask, getBluetoothLeDeviceFromBluetoothAddressTimeoutTask }).ConfigureAwait(false) == getBluetoothLeDeviceFromBluetoothAddressTask)
                {
                    var bluetoothLEDevice = await getBluetoothLeDeviceFromBluetoothAddressTask.ConfigureAwait(false);

                    if (bluetoothLEDevice != null)
                    {
                        // Started only after the device was found, so the returned value is 0 or
                        // close to it for a device that is already paired.
                        var stopwatch = new Stopwatch();
                        stopwatch.Start();

                        // A device that is already paired, or that reports CanPair as false, skips
                        // pairing and is stored as is.
                        if (bluetoothLEDevice.DeviceInformation.Pairing.IsPaired == false)
                        {
                            if (bluetoothLEDevice.DeviceInformation.Pairing.CanPair == true)
                            {
                                var paired = false;

                                // Pairing gets only what remains of the budget since the last
                                // stopwatch restart; with 5000 ms and 1200 ms spent on the lookup,
                                // Pair gets 3800 ms.
                                var pairBluetoothLEDeviceTask = Pair(bluetoothLEDevice, pTimeout - (int)stopWatchTimeout.ElapsedMilliseconds).ConfigureAwait(false);

                                DevicePairingResult result = null;

                                result = await pairBluetoothLEDeviceTask;

                                if(result != null)
                                {
                                    // Pair accepts any non-null result, so the actual Paired
                                    // status is checked here.
                                    if(result.Status == DevicePairingResultStatus.Paired)
                                    {
                                        paired = true;
                                    }
                                }

                                if (paired == false)
                                {
                                    var errorMessage = VelvoRiaErrorMessage.BluetoothLeDeviceIsNotPaired;
                                    // A completed pairing with any other status, such as a
                                    // rejected PIN, ends here with error code 2003.
                                    throw new VelvoRiaIllegalDeviceStateException(errorMessage.ToString()) { ErrorCode = 2003 };
                                }
                            }
                        }

                        stopwatch.Stop();
                        
                        // Stored only after any required pairing succeeded, which is what later
                        // unlocks GetServicesAsync and GetMaxWriteSizeAsync.
                        _bluetoothLEDevice = bluetoothLEDevice;

                        return (int)stopwatch.ElapsedMilliseconds;
                    }
                    else
                    {
                        // Adjust time-out.
                        pTimeout = Math.Max(pTimeout - (int)stopWatchTimeout.ElapsedMilliseconds, 0);
                        // Example: with 500 ms left and 200 ms spent on a null lookup, 300 ms
                        // remain for the next attempt; once the subtraction reaches 0, the device
                        // counts as not found.
                        if (pTimeout <= 0)
                        {
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.DeviceNotFound);
                        }

                        // Reset the StopWatch.
                        stopWatchTimeout.Restart();

                        // Wait.
                        await Task.Delay(retryInterval).ConfigureAwait(false);

                        bluetoothLEDevice = null;
                        continue;
                    }
                }
                else
                {
                    // The lookup did not finish within the remaining budget, so there is no
                    // further retry.
                    ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.DeviceNotFound);
                }
            }
        }

        /// <summary>
        /// Runs a custom pairing with the given budget; it returns any non-null result whatever its
        /// status and throws PairingFailed when the pairing timed out.
        /// </summary>
        private async Task<DevicePairingResult> Pair(BluetoothLEDevice pBluetoothLeDevice, int pTimeout)
        {
            if (pBluetoothLeDevice.DeviceInformation.Pairing.CustomPairing != null)
            {
                // The handler is attached before PairAsync starts, so prompts raised during
                // pairing are answered by CustomPairing_PairingRequested.
                pBluetoothLeDevice.DeviceInformation.Pairing.CustomPairing.PairingRequested += CustomPairing_PairingRequested;
            }

            var paired = false;
            DevicePairingResult result = null;

            // These are the four kinds the handler knows how to answer; other kinds are not
            // offered to the device.
            var devicePairingTask = pBluetoothLeDevice.DeviceInformation.Pairing.CustomPairing.PairAsync(
                DevicePairingKinds.ConfirmOnly
                | DevicePairingKinds.ConfirmPinMatch 
                | DevicePairingKinds.DisplayPin
                | DevicePairingKinds.ProvidePin
            ).AsTask();

            var devicePairingTimeoutTask = Task.Delay(pTimeout);

            if (await Task.WhenAny(new[] { devicePairingTask, devicePairingTimeoutTask }).ConfigureAwait(false) == devicePairingTask)
            {
                result = await devicePairingTask.ConfigureAwait(false);

                if (result != null)
                {
                    // Here any completed result counts, so a Failed or Rejected status is still
                    // returned for ConnectAsync to judge.
                    paired = true;
                }
            }

            if (pBluetoothLeDevice.DeviceInformation.Pairing.CustomPairing != null)
            {
                // Detached on both the success and the timeout path, so repeated Pair calls do not
                // stack handlers on the same device.
                pBluetoothLeDevice.DeviceInformation.Pairing.CustomPairing.PairingRequested -= CustomPairing_PairingRequested;
            }

            if (paired == false)
            {
                ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.PairingFailed);
            }

            return result;
        }

        /// <summary>
        /// ConfirmOnly, ConfirmPinMatch and DisplayPin are accepted directly. ProvidePin is
        /// answered with PairingPin.
        /// </summary>
        private void CustomPairing_PairingRequested(DeviceInformationCustomPairing sender, DevicePairingRequestedEventArgs args)
        {
            // Kinds outside these four get no Accept, so such a request is left unanswered.
            switch (args.PairingKind)
            {
                case DevicePairingKinds.ConfirmOnly:
                case DevicePairingKinds.ConfirmPinMatch:
                case DevicePairingKinds.DisplayPin:
                    args.Accept();
                    break;
                case DevicePairingKinds.ProvidePin:
                    // The deferral lets the request be completed explicitly; with an empty
                    // PairingPin it is completed without Accept.
                    var deferral = args.GetDeferral();
                    if(String.IsNullOrEmpty(PairingPin) == false)
                    {
                        args.Accept(PairingPin);
                    }
                    deferral.Complete();
                    break;
            }
        }

        /// <summary>
        /// Requires ConnectAsync first. It returns all services, or only those matching the
        /// optional UUID, and on success it is the one place that sets the state to Connected.
        /// </summary>
        public async Task<List<GattDeviceService>> GetServicesAsync(int pTimeout, Guid? pGattDeviceServiceUuid = null)
        {
            // Start to measure the time.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Called before ConnectAsync succeeded, or after Disconnect.
            if (_bluetoothLEDevice == null)
            {
                VelvoRiaUnknownException e = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 182));

                LogHelper.Create(this, 183).Log(() => LogHelper.Error(e));

                throw e;
            }

            List<GattDeviceService> gattDeviceServiceCollection = new List<GattDeviceService>();

            while (true)
            {
                GattDeviceServicesResult result = null;

                // Uncached forces a fresh query to the device instead of using what Windows has
                // cached.
                var GattDeviceServicesTask = pGattDeviceServiceUuid.HasValue ? _bluetoothLEDevice.GetGattServicesForUuidAsync(pGattDeviceServiceUuid.Value, BluetoothCacheMode.Uncached).AsTask() : _bluetoothLEDevice.GetGattServicesAsync(BluetoothCacheMode.Uncached).AsTask();
                var GattDeviceServicesTimeoutTask = Task.Delay(pTimeout);

                /// If GattDeviceServicesTask is triggered...
                if (await Task.WhenAny(new[] { GattDeviceServicesTask, GattDeviceServicesTimeoutTask }).ConfigureAwait(false) == GattDeviceServicesTask)
                {
                    result = await GattDeviceServicesTask.ConfigureAwait(false);

                    if (result.Status == GattCommunicationStatus.Success)      /// Success
                    {
                        // This transition unlocks GetCharacteristicsAsync, SetNotificationAsync
                        // and WriteBytesAsync.
                        this._bluetoothPairingStatus = ConnectionState.Connected;

                        foreach (var gattDeviceService in result.Services) gattDeviceServiceCollection.Add(gattDeviceService);

                        return gattDeviceServiceCollection;
                    }
                    else    /// Pending
                    {
                        // Adjust time-out.
                        pTimeout = Math.Max(pTimeout - (int)stopwatch.ElapsedMilliseconds, 0);
                        // A non-success status such as Unreachable is retried every 10 ms until
                        // the budget is used up; a query that takes longer than the whole
                        // remaining budget fails at once.
                        if (pTimeout <= 0)
                        {
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                        }

                        // Reset the StopWatch.
                        stopwatch.Restart();

                        // Wait.
                        await Task.Delay(10).ConfigureAwait(false);
                    }
                }
                else      /// Timeout
                {
                    ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                }
            }
        }

        /// <summary>
        /// With a null filter it returns every characteristic of the service. With a list it keeps
        /// the matches in the device's order, so an empty list returns nothing and a GUID listed
        /// twice adds its characteristic twice.
        /// </summary>
        public async Task<List<GattCharacteristic>> GetCharacteristicsAsync(GattDeviceService pGattDeviceService, int pTimeout, List<Guid> pGattCharacteristicGuidCollection = null)
        {
            /// Start to measure the time.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Throws unless GetServicesAsync has already succeeded.
            ThrowVelvoRiaIllegalDeviceStateException(this._bluetoothPairingStatus);

            List<GattCharacteristic> gattCharacteristicList = new List<GattCharacteristic>();

            while (true)
            {
                var GattCharacteristicsTask = pGattDeviceService.GetCharacteristicsAsync().AsTask();
                var GattDeviceServicesTimeoutTask = Task.Delay(pTimeout);

                /// If GattCharacteristicsTask is triggered...
                if (await Task.WhenAny(new[] { GattCharacteristicsTask, GattDeviceServicesTimeoutTask }).ConfigureAwait(false) == GattCharacteristicsTask)
                {
                    var result = await GattCharacteristicsTask.ConfigureAwait(false);

                    if (result.Status == GattCommunicationStatus.Success)      /// Success
                    {
                        foreach (GattCharacteristic gattCharacteristic in result.Characteristics)
                        {
                            if (pGattCharacteristicGuidCollection != null)
                            {
                                foreach (Guid gattCharacteristicGuid in pGattCharacteristicGuidCollection)
                                {
                                    if (gattCharacteristicGuid.Equals(gattCharacteristic.Uuid))
                                    {
                                        gattCharacteristicList.Add(gattCharacteristic);
                                    }
                                }
                            }
                            else
                            {
                                gattCharacteristicList.Add(gattCharacteristic);
                            }
                        }

                        return gattCharacteristicList;
                    }
                    else    /// Pending
                    {
                        // Adjust time-out.
                        pTimeout = Math.Max(pTimeout - (int)stopwatch.ElapsedMilliseconds, 0);
                        // Same budget rule as in GetServicesAsync: each non-success answer costs
                        // the time spent on it, followed by a 10 ms pause.
                        if (pTimeout <= 0)
                        {
                            /// Time-out.
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                        }

                        // Reset the StopWatch.
                        stopwatch.Restart();

                        // Wait.
                        await Task.Delay(10).ConfigureAwait(false);
                    }
                }
                else      /// Timeout
                {
                    // The query itself did not finish within the remaining budget.
                    ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                }
            }
        }

        /// <summary>
        /// Turns indications on or off for one characteristic; when enabled, its values flow into
        /// the shared receive buffer.
        /// </summary>
        public async Task SetNotificationAsync(GattCharacteristic gattCharacteristic, bool value, int pTimeout)
        {
            // Start to measure the time.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            /// Throw exception.
            ThrowVelvoRiaIllegalDeviceStateException(this._bluetoothPairingStatus);

            // The handler is removed first so that enabling twice does not subscribe twice and
            // disabling leaves it detached.
            gattCharacteristic.ValueChanged -= GattCharacteristic_ValueChanged;
            if (value)
            {
                gattCharacteristic.ValueChanged += GattCharacteristic_ValueChanged;
            }

            while (true)
            {
                // On true it writes Indicate, not Notify, to the descriptor; on false it writes
                // None.
                var enableIndicationValueTask = gattCharacteristic.WriteClientCharacteristicConfigurationDescriptorWithResultAsync(value ? GattClientCharacteristicConfigurationDescriptorValue.Indicate : GattClientCharacteristicConfigurationDescriptorValue.None).AsTask();
                var enableIndicationValueTimeoutTask = Task.Delay(pTimeout);

                // If WriteClientCharacteristicConfigurationDescriptorWithResultAsyncTask is triggered...
                if (await Task.WhenAny(new[] { enableIndicationValueTask, enableIndicationValueTimeoutTask }).ConfigureAwait(false) == enableIndicationValueTask)
                {
                    // The loop ends as soon as the write completes, whatever status it reports;
                    // only a write slower than the remaining budget is retried.
                    await enableIndicationValueTask.ConfigureAwait(false);

                    break;                                             /// ..., complete
                }
                else
                {
                    // Adjust time-out.
                    pTimeout = Math.Max(pTimeout - (int)stopwatch.ElapsedMilliseconds, 0);
                    // Each timed-out attempt spends its time from the budget, and the call fails
                    // with WriteFailed when nothing is left.
                    if (pTimeout <= 0)
                    {
                        ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.WriteFailed);
                    }

                    // Reset the StopWatch.
                    stopwatch.Restart();

                    // Wait.
                    await Task.Delay(10).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Copies each payload out of the WinRT buffer before storing it, so later reads do not
        /// depend on args.
        /// </summary>
        private void GattCharacteristic_ValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            byte[] receivedData = args.CharacteristicValue.ToArray();

            _receivedBuffer.Push(receivedData);

            LogHelper.Create(this, 347).Log(() => LogHelper.Received(receivedData));
        }

        /// <summary>
        /// The read methods return arrays copied with ToArray from the shared receive buffer; none
        /// of them awaits the arrival of new data.
        /// </summary>
        public byte[] PeekBytes(int pLength)
        {
            return _receivedBuffer.Pop(pLength).ToArray();
        }

        public byte[] ReadRange(int pOffset, int pLength)
        {
            return _receivedBuffer.PopRange(pOffset, pLength).ToArray();
        }

        public byte[] ReadBytes(int pLength)
        {
            return _receivedBuffer.Peek(pLength).ToArray();
        }

        /// <summary>
        /// Asks the GATT session for the negotiated PDU size and returns a usable write size,
        /// retrying every 10 ms while the session is not yet Active.
        /// </summary>
        public async Task<int> GetMaxWriteSizeAsync(int timeout)
        {
            // Start to measure the time.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            if (this._bluetoothLEDevice == null)
            {
                VelvoRiaUnknownException e = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 373));

                LogHelper.Create(this, 374).Log(() => LogHelper.Error(e));

                throw e;
            }

            while (true)
            {
                var getGattSessionStatusUnconfiguredTask = Windows.Devices.Bluetooth.GenericAttributeProfile.GattSession.FromDeviceIdAsync(_bluetoothLEDevice.BluetoothDeviceId).AsTask();
                var getGattSessionStatusUnconfiguredtimeoutTask = Task.Delay(timeout);

                // If GetGattSessionStatusUnconfiguredTask is triggered...
                if (await Task.WhenAny(new[] { getGattSessionStatusUnconfiguredTask, getGattSessionStatusUnconfiguredtimeoutTask }).ConfigureAwait(false) == getGattSessionStatusUnconfiguredTask)
                {
                    Windows.Devices.Bluetooth.GenericAttributeProfile.GattSession gattSessionStatusUnconfiguredResult = await getGattSessionStatusUnconfiguredTask.ConfigureAwait(false);

                    if (gattSessionStatusUnconfiguredResult.SessionStatus == GattSessionStatus.Active)   /// Success
                    {
                        // Example: a MaxPduSize of 247 gives 244, and 527 gives 524, which the cap
                        // below lowers to 512.
                        var maxPduSize = gattSessionStatusUnconfiguredResult.MaxPduSize - 3;    /// - 3: L2CAP overhead
                        if (maxPduSize > 512)
                        {
                            maxPduSize = 512;
                        }

                        return maxPduSize;
                    }
                    else    /// Pending
                    {
                        // Adjust time-out.
                        timeout = Math.Max(timeout - (int)stopwatch.ElapsedMilliseconds, 0);
                        if (timeout <= 0)
                        {
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                        }

                        // Reset the StopWatch.
                        stopwatch.Restart();

                        // Wait.
                        await Task.Delay(10).ConfigureAwait(false);
                    }
                }
                else      /// Timeout
                {
                    ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.OpenFailed);
                }
            }
        }

        /// <summary>
        /// Writes one buffer to the characteristic and retries every 10 ms on a non-success status
        /// until the budget is spent. A write that outlasts the remaining budget fails at once.
        /// </summary>
        public async Task WriteBytesAsync(IEnumerable<byte> pData, GattCharacteristic pGattCharacteristic, GattWriteOption pGattWriteOption, int pTimeout)
        {
            IEnumerable<byte> writeData = pData;

            /// Start to measure the time.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            ThrowVelvoRiaIllegalDeviceStateException(this._bluetoothPairingStatus);

            // A characteristic that allows neither Write nor WriteWithoutResponse makes the method
            // return without writing or throwing.
            if (pGattCharacteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.Write) == true || pGattCharacteristic.CharacteristicProperties.HasFlag(GattCharacteristicProperties.WriteWithoutResponse) == true)
            {
                while (true)
                {
                    using (CancellationTokenSource cancellationTokenSource = new CancellationTokenSource())
                    {
                        // The data is copied again into a fresh buffer on every attempt, so pData
                        // must allow being enumerated more than once.
                        var writeValueTask = pGattCharacteristic.WriteValueWithResultAsync(writeData.ToArray().AsBuffer(), pGattWriteOption).AsTask();

                        // Adjust time-out.
                        pTimeout = Math.Max(pTimeout - (int)stopwatch.ElapsedMilliseconds, 0);

                        // The delay gets only the budget left after the time already spent on
                        // earlier attempts.
                        var writeValueTimeoutTask = Task.Delay(pTimeout, cancellationTokenSource.Token);

                        if (await Task.WhenAny(new[] { writeValueTask, writeValueTimeoutTask }).ConfigureAwait(false) == writeValueTask)
                        {
                            var gattWriteResult = await writeValueTask.ConfigureAwait(false);

                            // Any other status skips the break and goes on to the budget check and
                            // the retry below.
                            if (gattWriteResult.Status == GattCommunicationStatus.Success)
                            {
                                LogHelper.Create(this, 439).Log(() => LogHelper.Received(writeData));
                                break;
                            }
                        }
                        else
                        {
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.WriteFailed);
                        }

                        // Adjust time-out.
                        pTimeout = Math.Max(pTimeout - (int)stopwatch.ElapsedMilliseconds, 0);
                        // Checked only after a failed status; a budget at 0 here ends the retries
                        // with WriteFailed.
                        if (pTimeout <= 0)
                        {
                            ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage.WriteFailed);
                        }

                        // Reset the StopWatch.
                        stopwatch.Restart();

                        // Wait.
                        await Task.Delay(10).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state back so that the guarded methods throw, and releases the device so that
        /// the next ConnectAsync starts from a fresh lookup.
        /// </summary>
        public void Disconnect()
        {
            _bluetoothPairingStatus = ConnectionState.Disconnected;

            if (_bluetoothLEDevice != null)
            {
                _bluetoothLEDevice.Dispose();
                _bluetoothLEDevice = null;
            }
        }

        /// <summary>
        /// Always throws, which is how the while(true) loops above end on failure paths.
        /// </summary>
        private void ThrowVelvoRiaCommunicationException(VelvoRiaErrorMessage pVelvoRiaErrorMessage)
        {
            var e = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(pVelvoRiaErrorMessage));
            LogHelper.Create(this, 477).Log(() => LogHelper.Error(e));
            throw e;
        }

        /// <summary>
        /// Returns only in the Connected state; in every other state it logs and throws a
        /// VelvoRiaUnknownException.
        /// </summary>
        private void ThrowVelvoRiaIllegalDeviceStateException(ConnectionState pConnectionState)
        {
            if (pConnectionState == ConnectionState.Connected)
            {
                return;
            }

            var e = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 489));
            LogHelper.Create(this, 490).Log(() => LogHelper.Error(e));

            throw e;
        }
    }
}
