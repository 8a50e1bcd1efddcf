/*
 * Holds a wireless unit's settings as plain get/set properties with no logic of their own. The
 * properties cover the network name, passwords and security values, addressing and channel values,
 * and a Current-prefixed group beside the configured ones. Callers fill and read them freely.
 */
using System;

namespace WirelessLANUnitUtility
{
    class McwInfo
    {

        public string SSID_Infrastructure { get; set; }
		public int Signal { get; set; }
		public bool Band { get; set; }
		/// <summary>
		/// Region is the only property with an initializer, so it reads 1 rather than 0 until
		/// something assigns it.
		/// </summary>
		public int Region { get; set; } = 1;
		public bool InfrastructureMode { get; set; }
        public bool DHCP { get; set; }
		public int Bandwidth { get; set; }
		public string IPAddress { get; set; }
		public string NetMask { get; set; }
		public string Gateway { get; set; }
		public string DNS { get; set; }
		public int Channel { get; set; }
		public int CurrentBandwidth { get; set; }
		public string CurrentIPAddress { get; set; }
        public string CurrentSubNetMask { get; set; }
        public string CurrentGateway { get; set; }
        public string CurrentDNSServer { get; set; }
        public int CurrentChannel { get; set; }
		public string Version { get; set; }
		public int Encrypt { get; set; }
		public int Wep { get; set; }
		public int WepKeyType { get; set; }
		public int Cipher { get; set; }
		public bool DHCP_Type { get; set; }
		public string Password_Infrastructure { get; set; }
		public string Password_ApMode { get; set; }
		public string SSID_ApMode { get; set; }
		public bool EnableDHCPCheckBox { get; set; }
		public string SecurityTypeComboBox { get; set; }
		public string MacAddress { get; set; }
		public bool UserSelectedInfrastructureModeType { get; set; }

		public bool EnableChangeConnectionCheckBox { get; set; }
    }
}
