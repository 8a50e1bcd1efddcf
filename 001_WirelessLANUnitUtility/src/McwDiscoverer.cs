using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WirelessLANUnitUtility
{
    class McwDiscoverer
    {
        private static readonly byte[] REQUEST_PACKET_BYTE_ARRAY = new byte[] { 0x53, 0x54, 0x52, 0x5F, 0x57, 0x5F, 0x42, 0x52, 0x44, 0x5F, 0x42, 0x43, 0x41, 0x53, 0x54, 0x00, 0x52, 0x51, 0x31, 0x2E, 0x30, 0x2E, 0x30, 0x00, 0x00, 0x1C, 0x64, 0x31 };
        private static readonly int REQUEST_PACKET_CLIENT_PORT = 22222;
        /// <summary>
        /// Obtains information on devices connected to the current network.
        /// </summary>
        /// <param name="networkAdapterName">If you specify a network adapter name, you can limit the scan to that adapter.</param>
        /// <returns>It returns a list of the discovered MCW device information.</returns>
        public static List<McwPortInfo> GetMcwPortInfo(string networkAdapterName = "not specified")
        {
            var mcwPortInfoList = new List<McwPortInfo>();

            List<BackgroundWorker> searchThreadList = new List<BackgroundWorker>();
            object lockObject = new object();
            HashSet<McwPortInfo> discoveredMcwList = new HashSet<McwPortInfo>();
            var networkInterfaceList = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface networkInterface in networkInterfaceList)
            {
                //Specify a network adapter.
                if(networkAdapterName.Equals("not specified") || networkInterface.Name.Equals(networkAdapterName))
                {
                    // Loopback is skipped because broadcasts from it never reach the network.
                    if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        var ipProperties = networkInterface.GetIPProperties();
                        foreach (var unicastAddress in ipProperties.UnicastAddresses)
                        {
                            if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork
                                && unicastAddress.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Preferred)
                            {
                                BackgroundWorker searchThread = new BackgroundWorker();
                                searchThread.DoWork += (sender, e) =>
                                {

                                    // Each worker sends and listens on one local IPv4 address, so
                                    // a unit reachable through several adapters can be reported
                                    // more than once; duplicates are removed below.
                                    McwPortInfo[] tempPortInfoArray = DiscoveryMcw(unicastAddress.Address, 1500);
                                    foreach (McwPortInfo portInfo in tempPortInfoArray)
                                    {
                                        // Workers run concurrently, and HashSet is not thread-safe
                                        // for writers.
                                        lock (lockObject)
                                        {
                                            discoveredMcwList.Add(portInfo);
                                        }
                                    }

                                };
                                searchThread.RunWorkerAsync();
                                searchThreadList.Add(searchThread);
                            }
                        }
                    }
                }
            }

            // Blocks the caller until every worker finishes. Workers are only polled, not
            // cancelled.
            foreach (BackgroundWorker searchThread in searchThreadList)
            {
                while (searchThread.IsBusy)
                {
                    Thread.Sleep(10);
                }
            }

            //Remove duplicates (same MAC address)
            foreach(McwPortInfo mcwPortInfo in discoveredMcwList)
            {
                bool deuplicateFlag = false;
                foreach(McwPortInfo tempPortInfo in mcwPortInfoList)
                {
                    // Compared as strings, so entries with the same MAC but different other fields
                    // collapse. The first one enumerated is kept.
                    if(mcwPortInfo.PhysicalAddress.ToString().Equals(tempPortInfo.PhysicalAddress.ToString()))
                    {
                        deuplicateFlag = true;
                        break;
                    }
                }

                if(deuplicateFlag == false)
                {
                    mcwPortInfoList.Add(mcwPortInfo);
                }
            }
            return mcwPortInfoList;
        }


        /// <summary>
        /// Issue a device scan request to the specified local address.
        /// </summary>
        /// <param name="localIPAddress">This is the local address where you issue the scan request.</param>
        /// <param name="timeoutMillis">Scanning continues until the timeout time elapses.</param>
        private static McwPortInfo[] DiscoveryMcw(IPAddress localIPAddress, int timeoutMillis)
        {
            List<McwPortInfo> mcwPortInfoList = new List<McwPortInfo>();

            // The request is sent up to three times, to allow for lost UDP datagrams.
            int retryCount = 3;

            try
            {
                // Port 0 lets the OS choose the source port. Binding to this address makes the
                // broadcast leave from this interface.
                IPEndPoint localEndPoint = new IPEndPoint(localIPAddress, 0);
                IPEndPoint requestEndPoint = new IPEndPoint(IPAddress.Parse(Properties.Settings.Default.McwSearchAddress), Properties.Settings.Default.McwSearchPort);

                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // Sending to the limited broadcast address is refused unless this option is set.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                socket.ReceiveTimeout = 500;

                socket.Bind(localEndPoint);

                Stopwatch sw = new Stopwatch();
                sw.Start();

                // The stopwatch is shared by all three rounds, so 1500 ms is the total budget, not
                // per round, and a round keeps every reply that arrives before it is spent. Since a
                // do-while always runs its body once, rounds that start after the budget is spent
                // still make one receive attempt. Each attempt can block up to the 500 ms receive
                // timeout.
                for (int i = 0; i < retryCount; i++)
                {
                    socket.SendTo(REQUEST_PACKET_BYTE_ARRAY, requestEndPoint);

                    byte[] receiveBuffer = new byte[1024];

                    do
                    {
                        Thread.Sleep(10);
                        try
                        {
                            socket.Receive(receiveBuffer);

                            var portInfo = ParseData(receiveBuffer);
                            mcwPortInfoList.Add(portInfo);
                        }
                        catch (SocketException) { }
                    } while (timeoutMillis >= sw.ElapsedMilliseconds);
                }

                socket.Close();
            }
            catch (System.Exception)
            {
            }

            return mcwPortInfoList.ToArray();
        }

        /// <summary>
        /// Parse the information of the discovery buffer and obtain the necessary information.
        /// </summary>
        /// <param name="data">Data buffer received from mcw</param>
        /// <returns>Information about the found mcw</returns>
        private static McwPortInfo ParseData(byte[] data)
        {
            // Fields are read at fixed offsets from a 1024-byte buffer, so Skip/Take always yield
            // the full length. Bytes beyond a short reply are read as they lie in the buffer.
            PhysicalAddress physicalAddress = new PhysicalAddress(data.Skip(78).Take(6).ToArray());
            IPAddress ipAddress = new IPAddress(data.Skip(88).Take(4).ToArray());
            string macAddress = Encoding.ASCII.GetString(data.Skip(92).Take(16).ToArray()).TrimEnd('\0');
            IPAddress netMask = new IPAddress(data.Skip(112).Take(4).ToArray());
            IPAddress gateway = new IPAddress(data.Skip(108).Take(4).ToArray());
            string essid = Encoding.ASCII.GetString(data.Skip(146).Take(64).ToArray()).TrimEnd('\0');
            string modelName = Encoding.ASCII.GetString(data.Skip(52).Take(8).ToArray()).TrimEnd('\0');
            string systemVersion = Encoding.ASCII.GetString(data.Skip(140).Take(32).ToArray()).TrimEnd('\0');
            string appVersion = Encoding.ASCII.GetString(data.Skip(172).Take(32).ToArray()).TrimEnd('\0');
            string httpVersion = Encoding.ASCII.GetString(data.Skip(268).Take(32).ToArray()).TrimEnd('\0');

            string debugStr = Encoding.ASCII.GetString(data);

            return new McwPortInfo(ipAddress, gateway, netMask, physicalAddress, modelName, systemVersion);
        }

    }
}
