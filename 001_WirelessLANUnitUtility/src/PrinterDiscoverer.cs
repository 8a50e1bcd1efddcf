/*
 * Finds printers on the local IPv4 networks by broadcasting a fixed UDP request and decoding each
 * reply into a PrinterInfo. SearchPrinter starts one BackgroundWorker per IPv4 address on each
 * chosen interface. Each worker calls DiscoveryStarPrinter, which sends from that address,
 * collects replies until a receive times out and passes each buffer to ParseData. All workers add
 * to one lock-guarded HashSet, and SearchPrinter polls until every worker is idle before merging
 * the results by IP address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.ComponentModel;
using System.Threading;

namespace WirelessLANUnitUtility
{
	class PrinterDiscoverer
	{
		private static readonly byte[] REQUEST_PACKET_BYTE_ARRAY = new byte[]
	{
		0x53, 0x54, 0x52, 0x5F, 0x42, 0x43, 0x41, 0x53, 0x54, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
		0x00, 0x52, 0x51, 0x31, 0x2E, 0x30, 0x2E, 0x30, 0x00, 0x00, 0x1C, 0x64, 0x31
	};

		private static readonly int REQUEST_PACKET_CLIENT_PORT = 22222;

		/// <summary>
		/// The default 'not specified' selects every interface; any other value must equal an
		/// interface's Name exactly. The method blocks the caller until the workers finish, which
		/// typically takes about the 3000 ms receive timeout.
		/// </summary>
		public static List<PrinterInfo> SearchPrinter(string networkAdapterName = "not specified")
		{
			//スキャンして  識別情報を格納して返す
			List<PrinterInfo> printers =new List<PrinterInfo>();

// マルチスレッドで実行

			List<BackgroundWorker> backgroundWorkerList = new List<BackgroundWorker>();
			object lockObject = new object();
			// PrinterInfo does not override Equals, so this set keeps every reply object,
			// including repeats from the same printer; duplicates are removed later by address.
			HashSet<PrinterInfo> discoveredPrinterList = new HashSet<PrinterInfo>();
			
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (networkAdapterName.Equals("not specified") || networkInterface.Name.Equals(networkAdapterName))
				{
					if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
					{
						foreach (var ip in networkInterface.GetIPProperties().UnicastAddresses)
						{
							if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
							{
								BackgroundWorker backgroundWorker = new BackgroundWorker();
								backgroundWorker.DoWork += (object sender, DoWorkEventArgs e) =>
								{
									foreach (PrinterInfo printerInfo in DiscoveryStarPrinter(ip.Address, 3000))
									{
										lock (lockObject)
										{
											discoveredPrinterList.Add(printerInfo);
										}
									}
								};
								backgroundWorker.RunWorkerAsync();
								backgroundWorkerList.Add(backgroundWorker);
							}
						}
					}
				}
			}
			
			foreach (var backgroundWorker in backgroundWorkerList)
			{
				// Polls IsBusy every 10 ms instead of handling RunWorkerCompleted, so this thread
				// stays blocked until the last worker's DoWork returns.
				while (backgroundWorker.IsBusy)
				{
					Thread.Sleep(10);
				}
			}
			
			// Keeps the first reply seen for each IP address string, so a printer answering on two
			// local addresses appears once. Which of its replies survives follows the HashSet's
			// enumeration order.
			foreach (PrinterInfo discoveredPrinter in discoveredPrinterList)
			{
				bool hitFlag = false;
				foreach (var printerInfo in printers)
				{
					if (discoveredPrinter.IPAddress.ToString().Equals(printerInfo.IPAddress.ToString()))
					{
						hitFlag = true;
						break;
					}
				}

				if (hitFlag == false)
				{
					printers.Add(discoveredPrinter);
				}
			}

			return printers;
		}

		/// <summary>
		/// Runs on a worker thread. Binding to the given local address with port 0 lets the system
		/// pick a free port, makes the broadcast leave from that address, and receives the replies
		/// on that port.
		/// </summary>
		private static PrinterInfo[] DiscoveryStarPrinter(IPAddress localIPAddress, int timeoutMillis)
		{
			List<PrinterInfo> result = new List<PrinterInfo>();
			try
			{
				IPEndPoint receiveEP = new IPEndPoint(localIPAddress, 0);
				IPEndPoint sendEP = new IPEndPoint(IPAddress.Broadcast, REQUEST_PACKET_CLIENT_PORT);

				Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
				sock.ReceiveTimeout = timeoutMillis;

				sock.Bind(receiveEP);

				sock.SendTo(REQUEST_PACKET_BYTE_ARRAY, sendEP);

				byte[] buf = new byte[1024];

				// With a 3000 ms timeout the loop condition stays true, so the loop ends only when
				// Receive throws a SocketException on timeout. Every reply before that is parsed
				// from the same reused buffer.
				do
				{
					try
					{
						sock.Receive(buf);
						PrinterInfo printerInfo = ParseData(buf);
						result.Add(printerInfo);
					}
					catch (SocketException)
					{
						break;
					}
				} while (sock.ReceiveTimeout != 0);

				sock.Close();
			}
			catch (Exception)
			{
			}

			// This line is also reached after any other failure, such as a bind error or a reply
			// that ParseData rejects. In that case it returns the printers parsed up to that
			// point, and an empty array means none.
			return result.ToArray();
		}

		/// <summary>
		/// Reads fixed byte offsets of the reply: MAC 78-83, IP 88-91, subnet 102-105 and gateway
		/// 113-116, plus the protocol text at 92-107. NUL-trimmed ASCII text follows for
		/// manufacturer (140-171), emulation (172-203), model (204-267) and production index
		/// (268-299).
		/// </summary>
		private static PrinterInfo ParseData(byte[] data)
		{
			IPAddress ipAddress = new IPAddress(data.Skip(88).Take(4).ToArray());
			IPAddress gateway = new IPAddress(data.Skip(113).Take(4).ToArray());
			IPAddress subnet = new IPAddress(data.Skip(102).Take(4).ToArray());
			PhysicalAddress physicalAddress = new PhysicalAddress(data.Skip(78).Take(6).ToArray());
			string manufacturer = Encoding.ASCII.GetString(data.Skip(140).Take(32).ToArray()).TrimEnd('\0');
			string emulateName = Encoding.ASCII.GetString(data.Skip(172).Take(32).ToArray()).TrimEnd('\0');
			string strModel = Encoding.ASCII.GetString(data.Skip(204).Take(64).ToArray()).TrimEnd('\0');
			string productionIndex = Encoding.ASCII.GetString(data.Skip(268).Take(32).ToArray()).TrimEnd('\0');
			PrinterInfo.IPProtocol IP_protocol = ConvertStringToIPProtocol(Encoding.ASCII.GetString(data.Skip(92).Take(16).ToArray()).TrimEnd('\0'));
			return new PrinterInfo(ipAddress, gateway, subnet, physicalAddress, manufacturer, emulateName, strModel, productionIndex, IP_protocol);
		}

		/// <summary>
		/// Two spellings map to ARP_Ping. Any unlisted text throws, which DiscoveryStarPrinter's
		/// outer catch turns into the end of that address's scan.
		/// </summary>
		private static PrinterInfo.IPProtocol ConvertStringToIPProtocol(string strIpProtocol)
		{
			PrinterInfo.IPProtocol result = PrinterInfo.IPProtocol.None;

			switch (strIpProtocol)
			{
				case "Static":
					result = PrinterInfo.IPProtocol.Static;
					break;
				case "DHCP":
					result = PrinterInfo.IPProtocol.DHCP;
					break;
				case "BOOTP":
					result = PrinterInfo.IPProtocol.BOOTP;
					break;
				case "RARP":
					result = PrinterInfo.IPProtocol.RARP;
					break;
				case "Ping ARP":
				case "ARP/Ping":
					result = PrinterInfo.IPProtocol.ARP_Ping;
					break;
				case "Didn't obtain":
					result = PrinterInfo.IPProtocol.DidNotObtain;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return result;
		}
	}

	/// <summary>
	/// Read-only record of one reply; the Class property returns the production index text passed
	/// in as _class.
	/// </summary>
	class PrinterInfo
	{
		private IPAddress ipAddress;
		private IPAddress gateway;
		private IPAddress subnet;
		private PhysicalAddress physicalAddress;
		private string manufacturer;
		private string emulation;
		private string model;
		private string clazz;
		private IPProtocol ipProtocol;
		public PrinterInfo(IPAddress _ipAddress, IPAddress _gateway, IPAddress _subnet, PhysicalAddress _physicalAddress, string _manufacturer, string _emulation, string _model, string _class, IPProtocol _ipProtocol)
		{
			ipAddress = _ipAddress;
			gateway = _gateway;
			subnet = _subnet;
			physicalAddress = _physicalAddress;
			manufacturer = _manufacturer;
			emulation = _emulation;
			model = _model;
			clazz = _class;
			ipProtocol = _ipProtocol;
		}

		public IPAddress IPAddress
		{
			get { return ipAddress; }
		}

		public IPAddress Gateway
		{
			get { return gateway; }
		}

		public IPAddress Subnet
		{
			get { return subnet; }
		}

		public PhysicalAddress PhysicalAddress
		{
			get { return physicalAddress; }
		}

		public string Manufacturer
		{
			get { return manufacturer; }
		}

		public string Emulation
		{
			get { return emulation; }
		}

		public string Model
		{
			get { return model; }
		}

		public string Class
		{
			get { return clazz; }
		}

		public IPProtocol IpProtocol
		{
			get { return ipProtocol; }
		}

		public enum IPProtocol { None, Static, DHCP, BOOTP, RARP, ARP_Ping, DidNotObtain }
	}
}
