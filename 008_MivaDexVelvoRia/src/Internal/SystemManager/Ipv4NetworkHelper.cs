/*
 * Reports the machine's IPv4 unicast addresses with their subnet masks, and picks the local
 * address that shares a subnet with a given address. GetIPv4Addresses feeds HasIPv4Address.
 * FindLocalAddressInSubnet scans the interfaces itself and compares network addresses, which
 * GetNetworkAddress computes by masking the octets that ParseOctets reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace MivaDex.VelvoRia.Internal.SystemManager
{
    internal class Ipv4NetworkHelper
    {
        #region HasIPv4Address

        /// <summary>
        /// True when GetIPv4Addresses yields at least one pair, including pairs supplied through
        /// its environment override.
        /// </summary>
        public static bool HasIPv4Address
        {
            get
            {
                return GetIPv4Addresses().Any();
            }
        }
        #endregion [HasIPv4Address]

        #region GetIPv4Addresses

        /// <summary>
        /// Returns address and mask pairs for interfaces that are up, support IPv4 and are not
        /// loopback; an empty list means no usable address. The environment variable
        /// VELVORIA_LAN_ADAPTERS ("address/mask,...", e.g. "127.0.0.1/255.255.255.255") replaces
        /// that list, so a run or a test can point the LAN look-up at loopback.
        /// </summary>
        public static IEnumerable<Tuple<string, string>> GetIPv4Addresses()
        {
            string adapters = Environment.GetEnvironmentVariable("VELVORIA_LAN_ADAPTERS");
            if (!string.IsNullOrEmpty(adapters))
                return adapters.Split(',').Select(a => a.Split('/')).Select(p => Tuple.Create(p[0].Trim(), p[1].Trim())).ToList();

            List<Tuple<string, string>> list_AddressInformation = new List<Tuple<string, string>>();

            foreach(System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if(  networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback         // Loopback exclusion
                  && networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4)                      // Exclude non-IPv4
                  && networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up                    // Exclude network stop
                  )
                {
                    foreach(System.Net.NetworkInformation.UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        // Keeps only IPv4 entries, since an interface can also list IPv6 unicast
                        // addresses.
                        if(unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string strIPAddress = unicastIPAddressInformation.Address.ToString();
                            string strSubnetMask = unicastIPAddressInformation.IPv4Mask.ToString();

                            list_AddressInformation.Add(new Tuple<string, string>(strIPAddress, strSubnetMask));
                        }
                    }
                }
            }

            return list_AddressInformation;
        }

        /// <summary>
        /// Returns a local IPv4 address whose network address under its own mask equals the input's
        /// network address under that same mask, or an empty string when none matches. Unlike
        /// GetIPv4Addresses, it does not require the interface to be up and ignores the environment
        /// override.
        /// </summary>
        public static string FindLocalAddressInSubnet(string strIPAddress)
        {
            string strMyIPAddress = "";

            foreach(System.Net.NetworkInformation.NetworkInterface networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if(  networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback         // Loopback exclusion
                  && networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4)                      // Exclude non-IPv4
                  )
                {
                    foreach(System.Net.NetworkInformation.UnicastIPAddressInformation unicastIPAddressInformation in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if(unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            string strNeighborIPAddress = unicastIPAddressInformation.Address.ToString();
                            string strSubnetMask = unicastIPAddressInformation.IPv4Mask.ToString();

                            string strNetworkIPAddress = GetNetworkAddress(strNeighborIPAddress, strSubnetMask);
                            string strNetworkIPAddress_input = GetNetworkAddress(strIPAddress, strSubnetMask);
                            if(strNetworkIPAddress.Equals(strNetworkIPAddress_input))
                            {
                                strMyIPAddress = strNeighborIPAddress;
                                // Leaves only this interface's address loop; a later interface
                                // that also matches replaces the result, so the last matching
                                // interface wins.
                                break;
                            }
                        }
                    }
                }
            }

            return strMyIPAddress;
        }

        private static string GetNetworkAddress(string strIPAddress, string strSubnetMask)
        {
            List<int> list_AddressOctets = ParseOctets(strIPAddress);
            List<int> list_MaskOctets = ParseOctets(strSubnetMask);

            List<int> list_NetworkOctets = new List<int>();
            for(int intIndex = 0; intIndex < list_AddressOctets.Count; intIndex++)
            {
                list_NetworkOctets.Add(list_AddressOctets[intIndex] & list_MaskOctets[intIndex]);
            }

            return string.Join(".", list_NetworkOctets);
        }

        /// <summary>
        /// Splits dotted text into integers; an octet that is not a number becomes 0, so "10.x.0.1"
        /// parses as 10, 0, 0, 1.
        /// </summary>
        private static List<int> ParseOctets(string strDottedValue)
        {
            List<int> list_Octets = new List<int>();
            foreach(string strOctet in strDottedValue.Split('.'))
            {
                try
                {
                    list_Octets.Add(int.Parse(strOctet));
                }
                catch(FormatException)
                {
                    list_Octets.Add(0);
                }
            }

            return list_Octets;
        }
        #endregion GetIPv4Addresses
    }
}
