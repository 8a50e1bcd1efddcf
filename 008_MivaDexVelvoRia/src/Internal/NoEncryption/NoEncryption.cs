using System.Runtime.Serialization;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.NoEncryption
{
    /// <summary>
    /// Every identifier of one printer on each interface, kept so that an open can switch to
    /// another interface (ConnectionIdentifierStore). A field the printer doesn't have holds
    /// UnavailableFormat.
    /// </summary>
    [DataContract]
    internal class StarConnectionIdentifier
    {
        /// <summary>Value of an identifier that the printer doesn't have.</summary>
        public const string UnavailableFormat = "";

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public string WlanMacAddress { get; set; }

        [DataMember]
        public string BluetoothAddress { get; set; }

        [DataMember]
        public string BluetoothLeAddress { get; set; }

        [DataMember]
        public string UsbSerialNumber { get; set; }

        /// <summary>The identifier the user opened the printer with.</summary>
        [DataMember]
        public string SpecifiedIdentifier { get; set; }

        public bool AllIdentifierSet()
        {
            return MacAddress != null && WlanMacAddress != null && BluetoothAddress != null && BluetoothLeAddress != null && UsbSerialNumber != null;
        }

        /// <summary>Brings the addresses to the one form they are compared in.</summary>
        public void UnifyFormat()
        {
            MacAddress = Unify(MacAddress);
            WlanMacAddress = Unify(WlanMacAddress);
            BluetoothAddress = Unify(BluetoothAddress);
            BluetoothLeAddress = Unify(BluetoothLeAddress);
        }

        private static string Unify(string address)
        {
            return address == null ? null : StringHelpers.NormalizeAddress(address);
        }
    }

    /// <summary>A LAN printer's answer to the UDP look-up (NicInfoParser).</summary>
    internal class StarNicInformation
    {
        public string ResponseVersion { get; set; }

        public string Name { get; set; }

        public string FirmwareVersionMain { get; set; }

        public string FirmwareVersionBoot { get; set; }

        public string PldRevision { get; set; }

        public int IPVersion { get; set; }

        public string MacAddress { get; set; }

        public string IPAddress { get; set; }

        public string IPAddressProtocol { get; set; }

        public string SubnetMask { get; set; }

        public string Gateway { get; set; }

        public bool ConfigPrint { get; set; }

        public string ConfigIPAddress { get; set; }

        public string ConfigSubnetMask { get; set; }

        public string ConfigGateway { get; set; }

        public bool Dhcp { get; set; }

        public bool Rarp { get; set; }

        public bool MultiSession { get; set; }

        public string DeviceManufacturer { get; set; }

        public string DeviceCommandSet { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceClass { get; set; }

        public string HostName { get; set; }

        public int UsedPort { get; set; }

        public string UsedIPAddress { get; set; }

        public byte[] DeviceStatus { get; set; }

        public string NameDetail { get; set; }

        public string ProductSerialNumber { get; set; }

        public string UniqueId { get; set; }
    }

    /// <summary>A USB printer found on this machine (PrinterEnumerator).</summary>
    internal class UsbPrinterInformation
    {
        public PrinterConnectionType DeviceClass { get; set; }

        public string Name { get; set; }

        public string DevicePath { get; set; }

        public string ProductName { get; set; }

        public int PortNumber { get; set; }

        public int VendorId { get; set; }

        public int ProductId { get; set; }

        public int HardwareRevision { get; set; }

        public string UsbSerialNumber { get; set; }

        public string ParentIdPrefix { get; set; }
    }

    /// <summary>A paired Bluetooth device and its COM port (BluetoothDeviceLocator).</summary>
    internal class BluetoothDeviceInformation
    {
        public string Address { get; set; }

        public string Name { get; set; }

        public int PortNumber { get; set; }
    }

    /// <summary>A Bluetooth LE printer seen by discovery.</summary>
    [DataContract]
    internal class BluetoothLEInformation
    {
        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string MmodelName { get; set; }

        /// <summary>Whether the device offers the printing service.</summary>
        [DataMember]
        public bool CapPrintService { get; set; }
    }

    /// <summary>The model a detection settled on, and how sure it is.</summary>
    internal class ModelDetectionInformation
    {
        public ModelDetectionInformation(StarPrinterModel model, bool isFallbackModel, bool isModelEstimated)
        {
            Model = model;
            IsFallbackModel = isFallbackModel;
            IsModelEstimated = isModelEstimated;
        }

        public StarPrinterModel Model { get; set; }

        /// <summary>The model was not recognised and a family default stands in for it.</summary>
        public bool IsFallbackModel { get; set; }

        /// <summary>The model was guessed from partial information and may be detected again.</summary>
        public bool IsModelEstimated { get; set; }
    }

    /// <summary>
    /// Every field of a printer's extended status (the status parsers fill it); the drawer and
    /// external-device fields are public through IStarPrinterStatusDetail and stay null when
    /// the printer's reply doesn't carry them.
    /// </summary>
    internal class StarPrinterStatusDetailInternal : IStarPrinterStatusDetail
    {
        public bool BoardOverTemperature { get; set; }

        public bool BoardThermistorError { get; set; }

        public bool CleaningNotification { get; set; }

        public int ConnectedInterface { get; set; }

        public bool CutterError { get; set; }

        public int DetectedPaperWidth { get; set; }

        public bool? Drawer1OpenCloseSignal { get; set; }

        public DrawerOpenedMethod? Drawer1OpenedMethod { get; set; }

        public bool? Drawer2OpenCloseSignal { get; set; }

        public DrawerOpenedMethod? Drawer2OpenedMethod { get; set; }

        public bool? Drawer3OpenCloseSignal { get; set; }

        public DrawerOpenedMethod? Drawer3OpenedMethod { get; set; }

        public bool? Drawer4OpenCloseSignal { get; set; }

        public DrawerOpenedMethod? Drawer4OpenedMethod { get; set; }

        public bool? DrawerOpenError { get; set; }

        public bool EepromAccessError { get; set; }

        public int? EtbCounter { get; set; }

        public bool? ExternalDevice12Ready { get; set; }

        public bool? ExternalDevice1Connected { get; set; }

        public bool? ExternalDevice2Connected { get; set; }

        public bool? ExternalDevice34Ready { get; set; }

        public bool? ExternalDevice3Connected { get; set; }

        public bool? ExternalDevice4Connected { get; set; }

        public bool FlashAccessError { get; set; }

        public bool? PaperJamError { get; set; }

        public bool PaperPresent { get; set; }

        public bool? PaperSeparatorError { get; set; }

        public bool PartsReplacementNotification { get; set; }

        public bool PrintHeadOverTemperature { get; set; }

        public bool PrintHeadThermistorError { get; set; }

        public bool PrintUnitOpen { get; set; }

        public bool ReceiveBufferOverflow { get; set; }

        public bool RollPositionError { get; set; }

        public bool SensorAdjustmentError { get; set; }

        public bool SramAccessError { get; set; }

        public bool UnrecoverableError { get; set; }

        public int Version { get; set; }

        public bool VoltageError { get; set; }
    }
}
