using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.RawPort
{
    /// <summary>
    /// A raw port that reaches its printer over the network and knows the printer's NIC details.
    /// </summary>
    internal interface NetworkRawPort : RawPort2
    {
        StarNicInformation NicInformation { get; }
    }

    /// <summary>Fields of TcpPort (the other half is TcpPort.cs).</summary>
    internal partial class TcpPort : NetworkRawPort
    {
        private readonly InterfaceType interfaceType = InterfaceType.Lan;

        private int port;

        private BoundedCollection<byte> receiveBuffer;

        private List<string> macAddresses;

        private TcpClient client;

        private CancellationTokenSource receiveCancellation;

        /// <summary>Found by UDP look-up on the first open, or handed on from an open port.</summary>
        public StarNicInformation NicInformation { get; set; }
    }

    /// <summary>Fields and constructor of UdpPort (the other half is UdpPort.cs).</summary>
    internal partial class UdpPort
    {
        /// <summary>Time allowed to bind the UDP socket.</summary>
        public const int OpenTimeout = 1000;

        /// <summary>Local port to bind: 0 lets the system choose one.</summary>
        public const int AnyLocalPort = 0;

        private readonly string localAddress;

        private readonly int localPort;

        private readonly string remoteAddress;

        private readonly int remotePort;

        private UdpClient client;

        private readonly BoundedCollection<byte[]> receiveBuffer = new BoundedCollection<byte[]>(1024);

        public UdpPort(string localAddress, int localPort, string remoteAddress, int remotePort)
            : base(localAddress)
        {
            this.localAddress = localAddress;
            this.localPort = localPort;
            this.remoteAddress = remoteAddress;
            this.remotePort = remotePort;
        }

        public override InterfaceType Interface => InterfaceType.Lan;

        public override IEnumerable<string> PortNames => new[] { Identifier };
    }

    /// <summary>Fields of UsbPort (the other half is UsbPort.cs).</summary>
    internal partial class UsbPort
    {
        private InterfaceType interfaceType;

        /// <summary>The USB printer found for the identifier, looked up on first use.</summary>
        public UsbPrinterInformation Printer { get; set; }
    }

    /// <summary>Fields of UsbPort2 (the other half is UsbPort2.cs).</summary>
    internal partial class UsbPort2
    {
        private InterfaceType _interfaceType;

        private IntPtr _Handle;

        private BoundedCollection<byte> _cache;

        /// <summary>The USB printer found for the identifier, looked up on first use.</summary>
        public UsbPrinterInformation Printer { get; set; }
    }

    /// <summary>Fields of BluetoothRawPort (the other half is BluetoothRawPort.cs).</summary>
    internal partial class BluetoothRawPort
    {
        private InterfaceType interfaceType;

        /// <summary>The paired device found for the identifier, looked up on first open.</summary>
        public BluetoothDeviceInformation Device { get; set; }
    }
}
