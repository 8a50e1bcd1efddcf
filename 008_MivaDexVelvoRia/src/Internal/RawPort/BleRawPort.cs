/*
 * Opens, reads and writes a Bluetooth LE printer port on top of RawPortBase. The constructor picks
 * one of two service and characteristic UUID sets by BleServiceKind. OpenTransportAsync fills
 * BleInfo by discovery when it is missing. ConfirmOpenAsync then connects through
 * BluetoothLeTransport, finds the service and its two characteristics, enables notifications and
 * records the maximum write size. All reads and writes use that one transport instance, whose
 * presence also defines IsOpen, and CloseTransport tears it down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.StarDeviceDiscoveryManager;
using MivaDex.VelvoRia.Internal.SystemManager;
using MivaDex.VelvoRia.Internal.Util;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace MivaDex.VelvoRia.Internal.RawPort
{
	internal class BleRawPort : RawPortBase
	{
		/// <summary>
		/// Set 1 is chosen for Inkjet and set 2 for Thermal; each set holds a service, a
		/// characteristic that receives written data, and one whose notifications are enabled on
		/// open.
		/// </summary>
		private const string BTLE_STAR_SERVICE_UUID1 = "49535343-FE7D-4AE5-8FA9-9FAFD205E455";
		private const string BTLE_STAR_CHARASHARE_UUID1 = "49535343-8841-43F4-A8D4-ECBE34729BB3";
		private const string BTLE_STAR_CHARAWRITE_UUID1 = "49535343-1E4D-4BD9-BA61-23C647249616";
		private const string BTLE_STAR_SERVICE_UUID2 = "01FF0100-BA5E-F4EE-5CA1-EB1E5E4B1CE1";
		private const string BTLE_STAR_CHARASHARE_UUID2 = "01FF0101-BA5E-F4EE-5CA1-EB1E5E4B1CE1";
		private const string BTLE_STAR_CHARAWRITE_UUID2 = "01FF0102-BA5E-F4EE-5CA1-EB1E5E4B1CE1";
		private readonly InterfaceType _interfaceType = InterfaceType.BluetoothLE;
		/// <summary>
		/// Assigned once in the constructor; ConfirmOpenAsync matches discovered services and
		/// characteristics against these.
		/// </summary>
		private Guid BTLE_STAR_SERVICE_UUID;
		private Guid BTLE_STAR_CHARASHARE_UUID;
		private Guid BTLE_STAR_CHARAWRITE_UUID;
		private GattCharacteristic GattCharacteristic_share;
		private GattCharacteristic GattCharacteristic_write;
		/// <summary>
		/// Holds the BluetoothLeTransport connection; while it is null the reads return empty
		/// arrays.
		/// </summary>
		private BluetoothLeTransport cancellableTask;
		private GattDeviceService gattDeviceService;
		/// <summary>
		/// Passed to ConnectAsync; LegacyBleRawPort supplies an empty string.
		/// </summary>
		private string iOsDeviceId;
		public BluetoothLEInformation BleInfo { get; set; }
		
		/// <summary>
		/// Passed unchanged to every chunk write; this class never sets it.
		/// </summary>
		public GattWriteOption WriteOption;
		
		/// <summary>
		/// Open means a transport object exists; ConfirmOpenAsync clears it first and sets it
		/// before connecting, and CloseTransport clears it.
		/// </summary>
		public override bool IsOpen => cancellableTask != null;

		public override string DisplayName
			=> BleInfo?.Address ?? "";

		public override InterfaceType Interface
			=> _interfaceType;

		public override IEnumerable<string> PortNames
		{
			get
			{
				// Identifier is always listed; the Bluetooth address is added only once BleInfo is
				// known.
				var portNames = new List<string> { Identifier };
				if (BleInfo != null)
				{
					portNames.Add( BleInfo.Address );
				}
				return portNames;
			}
		}

		/// <summary>
		/// Chunk size for WriteBytes; it stays 512 until ConfirmOpenAsync replaces it with the size
		/// the transport reports.
		/// </summary>
		private int _mtuSize = 512;
		
		public BleRawPort(BleServiceKind subType, string portName, string iOSDevice)
			: base( portName )
		{
			switch (subType)
			{
				case BleServiceKind.Thermal:
					BTLE_STAR_SERVICE_UUID = new Guid(BTLE_STAR_SERVICE_UUID2);
					BTLE_STAR_CHARASHARE_UUID = new Guid(BTLE_STAR_CHARASHARE_UUID2);
					BTLE_STAR_CHARAWRITE_UUID = new Guid(BTLE_STAR_CHARAWRITE_UUID2);
					break;

				case BleServiceKind.Inkjet:
					BTLE_STAR_SERVICE_UUID = new Guid(BTLE_STAR_SERVICE_UUID1);
					BTLE_STAR_CHARASHARE_UUID = new Guid(BTLE_STAR_CHARASHARE_UUID1);
					BTLE_STAR_CHARAWRITE_UUID = new Guid(BTLE_STAR_CHARAWRITE_UUID1);
					break;

				default:
					BTLE_STAR_SERVICE_UUID = new Guid("");
					BTLE_STAR_CHARASHARE_UUID = new Guid("");
					BTLE_STAR_CHARAWRITE_UUID = new Guid("");
					break;
			}
			iOsDeviceId = iOSDevice;
		}

		protected override void PrepareOpen()
		{
			// Fails before any connection attempt, with ErrorCode 2000, when Bluetooth LE is not
			// supported.
			CheckAvailableCore();
		}

		protected override async Task OpenTransportAsync(int timeout)
		{
			// Skips discovery when BleInfo was already assigned, so a known device opens without a
			// scan.
			if (BleInfo == null)
				BleInfo = await GetBleInfoAsync( Identifier, timeout ).ConfigureAwait( false );
		}

		protected override async Task ConfirmOpenAsync(int timeout)
		{
			// One stopwatch covers the whole open sequence, so each step gets only what is left of
			// the overall timeout.
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			// Clearing these first means state from an earlier attempt cannot satisfy the checks
			// below.
			cancellableTask = null;
			GattCharacteristic_share = null;
			GattCharacteristic_write = null;

			if (BleInfo == null)
			{
				var exception = new VelvoRiaUnknownException( UnexpectedState.Describe( this, 132 ) );
				LogHelper.Create( this, 133 ).Log( () => LogHelper.Error( exception ) );
				throw exception;
			}

			var pass = false;

			try
			{
				cancellableTask = new BluetoothLeTransport(BleInfo.Address);
				// The extra milliseconds from ConnectAsync extend the budget: a timeout of 10000
				// plus 2000 gives 12000, and after 3000 ms the next step gets 9000.
				var timeoutAdjust = await cancellableTask.ConnectAsync(timeout, iOsDeviceId).ConfigureAwait(false);
				timeout += timeoutAdjust;

				// Clamped to 0 once the budget is spent, never negative.
				var remaining = timeout < stopwatch.ElapsedMilliseconds ? 0 : timeout - (int) stopwatch.ElapsedMilliseconds;
				var gattDeviceServices = await cancellableTask.GetServicesAsync(remaining, BTLE_STAR_SERVICE_UUID).ConfigureAwait(false);

				if (gattDeviceServices.Count == 0)
				{
					var exception = new VelvoRiaCommunicationException( ErrorMessages.GetMessage( VelvoRiaErrorMessage.OpenFailed ) );
					LogHelper.Create( this, 153 ).Log( () => LogHelper.Error( exception ) );
					throw exception;
				}
				// Only the first matching service is used. Setting pass marks that the device was
				// reached, so later failures keep their own exception.
				gattDeviceService = gattDeviceServices[ 0 ];
				pass = true;

				remaining = timeout < stopwatch.ElapsedMilliseconds ? 0 : timeout - (int) stopwatch.ElapsedMilliseconds;
				var result = await cancellableTask.GetCharacteristicsAsync(gattDeviceService, remaining, null).ConfigureAwait(false);

				// If a UUID matches more than once, the last match wins.
				foreach (var _char in result)
				{
					if (_char.Uuid.Equals(BTLE_STAR_CHARASHARE_UUID))
					{
						GattCharacteristic_share = _char;
					}
					if (_char.Uuid.Equals(BTLE_STAR_CHARAWRITE_UUID))
					{
						GattCharacteristic_write = _char;

						remaining = timeout < stopwatch.ElapsedMilliseconds ? 0 : timeout - (int) stopwatch.ElapsedMilliseconds;
						await cancellableTask.SetNotificationAsync(GattCharacteristic_write, true, remaining).ConfigureAwait(false);
					}
				}

				remaining = timeout < stopwatch.ElapsedMilliseconds ? 0 : timeout - (int) stopwatch.ElapsedMilliseconds;
				// The write size is queried even when a characteristic is missing; the check below
				// then fails the open.
				var mtuSize = await cancellableTask.GetMaxWriteSizeAsync(remaining).ConfigureAwait(false);
				_mtuSize = mtuSize;

				if (GattCharacteristic_share == null || GattCharacteristic_write == null)
				{
					var exception = new VelvoRiaCommunicationException( ErrorMessages.GetMessage( VelvoRiaErrorMessage.OpenFailed ) );
					LogHelper.Create( this, 184 ).Log( () => LogHelper.Error( exception ) );
					throw exception;
				}
			}
			catch (Exception e)
			{
				// Tearing down the transport here leaves IsOpen false after any failure.
				CloseTransport();

				Exception exception;
				// Bluetooth state errors and failures after the service was found are rethrown as
				// they are. Earlier failures, such as connecting, are reported as device not
				// found, with the original as the inner exception.
				if (e is VelvoRiaIllegalDeviceStateException)
				{
					exception = e;
				}
				else if (pass)
				{
					exception = e;
				}
				else
				{
					exception = new VelvoRiaNotFoundException( ErrorMessages.GetMessage( VelvoRiaErrorMessage.DeviceNotFound ), e );
				}
				LogHelper.Create( this, 210 ).Log( () => LogHelper.Error( exception ) );
				throw exception;
			}
		}

		protected override void CloseTransport()
		{
			// Clearing cancellableTask is what makes IsOpen false.
			gattDeviceService?.Dispose();
			cancellableTask?.Disconnect();
			cancellableTask = null;
		}

		private void CheckAvailableCore()
		{
			if (!BluetoothDeviceLocator.IsSupported)
			{
				var exception = new VelvoRiaIllegalDeviceStateException( ErrorMessages.GetMessage( VelvoRiaErrorMessage.BluetoothUnavailable ) )
				{
					ErrorCode = 2000
				};
				LogHelper.Create( this, 296 ).Log( () => LogHelper.Error( exception ) );
				throw exception;
			}
		}

		protected override Task<byte[]> ReadBytes(int offset)
		{
			// Each read runs on the thread pool.
			return Task.Run(() => cancellableTask?.PeekBytes(offset) ?? Array.Empty<byte>());
		}

		protected override Task<byte[]> ReadBytes(int offset, int length)
		{
			return Task.Run(() => cancellableTask?.ReadRange(offset, length) ?? Array.Empty<byte>());
		}

		protected override Task<byte[]> ReadFrameAsync(int count)
		{
			return Task.Run(() => cancellableTask?.ReadBytes(count) ?? Array.Empty<byte>());
		}

		protected override async Task WriteBytes(IEnumerable<byte> bytes, int timeout)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			try
			{
				if (cancellableTask != null && GattCharacteristic_share != null)
				{
					// The bytes are split by ObjectFormatter.ChunkBytes using _mtuSize and sent in
					// order.
					var bufferList = ObjectFormatter.ChunkBytes(bytes, _mtuSize);

					foreach (var bufferArray in bufferList)
					{
						// The deadline is checked before each chunk, and each write gets only the
						// time left, so a slow chunk shortens the time for later ones.
						if ((int) stopwatch.ElapsedMilliseconds >= timeout)
						{
							throw new VelvoRiaException();
						}
						else
						{
							await cancellableTask.WriteBytesAsync(bufferArray, GattCharacteristic_share, WriteOption, timeout - (int)stopwatch.ElapsedMilliseconds ).ConfigureAwait(false);
						}
					}
				}
				else
				{
					var exception = new VelvoRiaUnknownException( UnexpectedState.Describe( this, 268 ) );
					LogHelper.Create( this, 269 ).Log( () => LogHelper.Error( exception ) );
					throw exception;
				}
			}
			catch
			{
				// Every failure above, including the timeout and the missing-transport error,
				// becomes one write-failed communication exception, so callers cannot tell them
				// apart.
				var exception = new VelvoRiaCommunicationException( ErrorMessages.GetMessage( VelvoRiaErrorMessage.WriteFailed ) );
				LogHelper.Create( this, 276 ).Log( () => LogHelper.Error( exception ) );
				throw exception;
			}
		}

		private async Task<BluetoothLEInformation> GetBleInfoAsync(string portName, int timeout)
		{
			// Discovery is keyed by the port name; only the LE information of the found printer is
			// kept.
			var printer = await BleDiscovery.DiscoverAsync(portName, timeout).ConfigureAwait(false);

			return printer.Information.BluetoothLEInformation;
		}
	}

	/// <summary>
	/// Uses the Inkjet UUID set and passes the iOS device id through.
	/// </summary>
	internal class StarBleRawPort : BleRawPort
	{
		public StarBleRawPort(string portName, string iOSDevice) : base(BleServiceKind.Inkjet, portName, iOSDevice)
		{
		}
	}

	/// <summary>
	/// Uses the Thermal UUID set with an empty iOS device id.
	/// </summary>
	internal class LegacyBleRawPort : BleRawPort
	{
		public LegacyBleRawPort(string portName) : base(BleServiceKind.Thermal, portName, "")
		{
		}
	}
}
