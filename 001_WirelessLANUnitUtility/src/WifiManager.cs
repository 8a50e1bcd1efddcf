/*
 * Manages the PC's wireless connection by mixing the NativeWifi WlanClient API with netsh commands
 * whose text output is parsed line by line. GetNetworkAdapterInfo runs netsh wlan show interfaces,
 * and several readers take the text after the first ' : ' on a matching line. ChangeConnectionMcw
 * registers an open profile named after the SSID and then calls ChangeConnection. ChangeConnection
 * runs netsh wlan connect, waits, and checks the outcome through IsMatchSSID. GetAccessPoints
 * triggers a scan, waits five seconds and parses netsh wlan show networks.
 */
using NativeWifi;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace WirelessLANUnitUtility
{
    class WifiManager
    {
        /// <summary>
        /// Runs through the shell named by ComSpec, which handles chcp and the pipe. Code page 437
        /// is set first, and the readers in this class match English labels such as SSID, GUID,
        /// Name and State.
        /// </summary>
        private static List<string> GetNetworkAdapterInfo()
        {
            string netshWlanShowInterfacesCmd = @"chcp 437 | netsh wlan show interfaces";

            Process p = new Process();
            p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
            p.StartInfo.Arguments = "/c " + netshWlanShowInterfacesCmd;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();

            // Reading the output to the end before WaitForExit keeps a full pipe from stalling the
            // child while this thread waits for it to exit.
            List<string> resultList = p.StandardOutput.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();

            p.WaitForExit();

            return resultList;
        }

        private static string GetConnectedSSID()
        {
            List<string> netshWlanShowInterfacesResultList = GetNetworkAdapterInfo();
            for (int i = 0; i < netshWlanShowInterfacesResultList.Count; i++)
            {
                // BSSID lines also contain SSID, so they are excluded; for example '    SSID :
                // HomeNet' yields 'HomeNet'. Only the first match counts.
                if (netshWlanShowInterfacesResultList[i].Contains("SSID") && !netshWlanShowInterfacesResultList[i].Contains("BSSID"))
                {
                    int idx = netshWlanShowInterfacesResultList[i].IndexOf(" : ");
                    if (idx > -1)
                    {
                        return netshWlanShowInterfacesResultList[i].Substring(idx + 3);
                    }
                }
            }
            // Callers compare against this localized text when no SSID line is found.
            return Properties.Resources.String_Not_Found;
        }

        private static string GetAdapterGUID()
        {
            List<string> netshWlanShowInterfacesResultList = GetNetworkAdapterInfo();
            for (int i = 0; i < netshWlanShowInterfacesResultList.Count; i++)
            {
                if (netshWlanShowInterfacesResultList[i].Contains("GUID"))
                {
                    int idx = netshWlanShowInterfacesResultList[i].IndexOf(" : ");
                    if (idx > -1)
                    {
                        return netshWlanShowInterfacesResultList[i].Substring(idx + 3);
                    }
                }
            }
            // This is the same 'not specified' sentinel that PrinterDiscoverer.SearchPrinter
            // treats as every interface.
            return "not specified";
        }

        private static string GetAdapterName()
        {
            List<string> netshWlanShowInterfacesResultList = GetNetworkAdapterInfo();
            for (int i = 0; i < netshWlanShowInterfacesResultList.Count; i++)
            {
                // Matches the first line containing 'Name'. Unlike the other readers there is no
                // fallback, so no match throws.
                if (netshWlanShowInterfacesResultList[i].Contains("Name"))
                {
                    int idx = netshWlanShowInterfacesResultList[i].IndexOf(" : ");
                    if (idx > -1)
                    {
                        return netshWlanShowInterfacesResultList[i].Substring(idx + 3);
                    }

                }
            }

            throw new Exception();
        }



        private static void WlanScan()
        {
            // Uses only the first interface. Scan asks for a rescan and returns without waiting
            // for results, which is why GetAccessPoints sleeps afterward.
            WlanClient.WlanInterface wlanInterface = (new WlanClient()).Interfaces.FirstOrDefault();
            if(wlanInterface == null)
            {
                throw new Exception();
            }
            wlanInterface.Scan();
        }

        public static bool ChangeConnectionMcw(string ssid,string networkAdapterName)
        {//MCW10を接続するとき、プロファイルを作成してから接続
            WlanClient client=new WlanClient();
            WlanClient.WlanInterface wlanIface =null;
            // Names are compared exactly and case-sensitively, and an unmatched name throws before
            // any profile is written.
            foreach (WlanClient.WlanInterface  item in client.Interfaces)
            {
                if (item.InterfaceName.Equals(networkAdapterName))
                {
                    wlanIface = item;
                    break;
                }
            }
            if (wlanIface == null)
            {
                throw new Exception();
            }
            string profileXml = GetProfileXml(ssid);


            // A failing SetProfile is ignored and the connection is still attempted. netsh
            // connects by profile name, which GetProfileXml sets to the SSID.
            try
            {
                wlanIface.SetProfile(
                    Wlan.WlanProfileFlags.User,
                    profileXml,
                false);
            }
            catch 
            {

            }

            return ChangeConnection(ssid, networkAdapterName);
        }
        
        private static string GetProfileXml(string ssid)
        {
            // Encodes the SSID bytes as uppercase hex: 'AB' becomes '41-42', then '4142'.
            // Non-ASCII characters encode as '?' under Encoding.ASCII.
            string hexSsid = BitConverter.ToString(Encoding.ASCII.GetBytes(ssid));
            hexSsid = hexSsid.Replace("-", "");

            // Builds a profile for an open network with no encryption, manual connection mode and
            // MAC randomization disabled. The SSID text is inserted unchanged as both the profile
            // name and the SSID name.
            return string.Format(
                @"<?xml version=""1.0""?>
<WLANProfile xmlns=""http://www.microsoft.com/networking/WLAN/profile/v1"">
<name>{0}</name>
<SSIDConfig>
<SSID>
<hex>{1}</hex>
<name>{0}</name>
</SSID>
</SSIDConfig>
<connectionType>ESS</connectionType>
<connectionMode>manual</connectionMode>
<MSM>
<security>
<authEncryption>
<authentication>open</authentication>
<encryption>none</encryption>
<useOneX>false</useOneX>
</authEncryption>
</security>
</MSM>
<MacRandomization xmlns=""http://www.microsoft.com/networking/WLAN/profile/v3"">
<enableRandomization> false </enableRandomization >
</MacRandomization>
</WLANProfile>", ssid, hexSsid);
        }

        public static List<string> GetAccessPoints() //スキャンする
        {
            List<string> accessPointList = new List<string>();
            try
            {
                // Any failure from here on, including having no wireless interface, returns the
                // list built so far, which may be empty.
                WlanScan();

                Thread.Sleep(5 * 1000);
                
                string netshWlanShowNetworkCmd = @"chcp 437 | netsh wlan show networks";
                
                Process p = new Process();
                p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                p.StartInfo.Arguments = "/c " + netshWlanShowNetworkCmd;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();

                List<string> resultList = p.StandardOutput.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();

                p.WaitForExit();


                for (int i = 0; i < resultList.Count; i++)
                {
                    // Takes every line that has 'SSID' and ' : ', so 'SSID 1 : Office' gives
                    // 'Office'. Entries are not deduplicated.
                    if (resultList[i].Contains("SSID"))
                    {
                        int idx = resultList[i].IndexOf(" : ");
                        if (idx > -1)
                        {
                            String SSID = resultList[i].Substring(idx + 3);
                            accessPointList.Add(SSID);
                        }

                    }
                }

            }
            catch
            {
            }
            return accessPointList;
        }

        // 指定したSSIDに接続する
        public static bool ChangeConnection(string ssid, string networkAdapterName)
        {
            // netsh wlan connect でSSIDへの接続を開始する
            // https://technet.microsoft.com/ja-jp/library/ff183718(v=WS.10).aspx#BKMK_Connect
            string netshWlanConnectCmd = @"wlan connect name=""" + (ssid ?? "").Replace("\"", "\\\"") + @""" interface=""" + (networkAdapterName ?? "").Replace("\"", "\\\"") + @"""";

            // Embedded double quotes were escaped with a backslash and null became empty. netsh
            // runs directly here, not through ComSpec.
            Process p = new Process();
            p.StartInfo.FileName = "netsh";
            p.StartInfo.Arguments = netshWlanConnectCmd;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.Start();

            List<string> resultList = p.StandardOutput.ReadToEnd().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();

            p.WaitForExit();

            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();

            int TIMEOUT_MS = 30000;
            bool isWifiConnected = false;

            while (true)
            {

                if (TIMEOUT_MS < stopwatch.ElapsedMilliseconds)
                {
                    break;
                }

                // 現在の無線IPアドレスを取得する
                IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress address in addressList)
                {
                    System.Console.WriteLine(address.ToString());
                    if (IPAddress.Loopback.ToString() == address.ToString())
                    {
                        isWifiConnected = true;
                    }
                }

                Thread.Sleep(1000);

                // If no loopback address is listed, the wait ends after one second; if one is
                // listed every time, passes repeat until the 30000 ms check trips.
                if (false == isWifiConnected)
                {
                    break;
                }
                isWifiConnected = false;

            }

            // Success is decided only by comparing the connected SSID that netsh reports with the
            // requested one.
            return IsMatchSSID(ssid);
        }

        public static List<NetworkAdapterInfo> GetNetworkAdapterList()
        {
            List<NetworkAdapterInfo> networkAdapterInfoList = new List<NetworkAdapterInfo>();

            WlanClient client = new WlanClient();
            WlanClient.WlanInterface[] wlanInterfaces = client.Interfaces;

            if (wlanInterfaces.Length == 0)
            {
                throw new Exception(Properties.Resources.String_ErrorMessage_No_Wifi_Interface);
            }

            foreach (var wlanInterface in wlanInterfaces)
            {
                NetworkAdapterInfo networkAdapterInfo = new NetworkAdapterInfo();
                networkAdapterInfo.AdapterName = wlanInterface.InterfaceName;
                networkAdapterInfo.AdapterGUID = wlanInterface.InterfaceGuid.ToString();
                try
                {
                    // This reads the connection's profile name, not an SSID field. If reading it
                    // throws, the localized not-found text is stored instead.
                    networkAdapterInfo.SSID = wlanInterface.CurrentConnection.profileName;
                }
                catch
                {
                    networkAdapterInfo.SSID = Properties.Resources.String_Not_Found;
                }
                networkAdapterInfoList.Add(networkAdapterInfo);
            }

            return networkAdapterInfoList;
        }

        public static bool IsWiFiEnabled()
        {
            bool isWiFiEnabled = false;
            try
            {
                List<string> netshWlanShowInterfacesResultList = GetNetworkAdapterInfo();

                // The match is case-insensitive. 'State : connected' counts, while 'disconnected'
                // does not, because the value must start with CONNECTED. Any connected interface
                // makes the result true.
                for(int i = 0; i< netshWlanShowInterfacesResultList.Count; i++)
                {
                    if (netshWlanShowInterfacesResultList[i].ToUpper().Contains("STATE"))
                    {
                        int idx = netshWlanShowInterfacesResultList[i].IndexOf(" : ");
                        if ((idx > -1) && netshWlanShowInterfacesResultList[i].Substring(idx + 3).ToUpper().StartsWith("CONNECTED"))
                        {
                            isWiFiEnabled = true;
                        }
                    }
                }
            }
            catch
            {
                // Any failure, such as netsh not running, is rethrown with the no-interface
                // message, and the original exception is not kept.
                throw new Exception(Properties.Resources.String_ErrorMessage_No_Wifi_Interface);
            }

            return isWiFiEnabled;
        }

        public static void OpenWifiSetting()
        {
            // start returns once Settings is launched, so WaitForExit waits only for cmd, not for
            // the user.
            string powerShellCmd = @"start ms-settings:network-wifi";

            Process p = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = System.Environment.GetEnvironmentVariable("ComSpec"),
                    Arguments = "/c " + powerShellCmd,
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                }
            };
            p.Start();
            p.WaitForExit();
        }

        public static bool IsMatchSSID(String distSSID)
        {
            string networkAdapterName = GetConnectedSSID();
            // Exact, case-sensitive comparison with the SSID parsed from netsh. A null argument
            // throws, and with no SSID line the comparison is against the not-found text.
            if (distSSID.Equals(networkAdapterName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Holder filled by GetNetworkAdapterList; SSID may contain the not-found text.
        /// </summary>
        public class NetworkAdapterInfo
        {
            private string adapterName;
            private string adapterGUID;
            private string ssid;


            public string AdapterName
            {
                get { return adapterName; }
                set { adapterName = value; }
            }

            public string AdapterGUID
            {
                get { return adapterGUID; }
                set { adapterGUID = value; }
            }

            public string SSID
            {
                get { return ssid; }
                set { ssid = value; }
            }

        }


    }
}
