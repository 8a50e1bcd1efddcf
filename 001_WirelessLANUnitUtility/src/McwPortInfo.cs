/*
 * Carries one port's discovery data (address, hardware address, model and firmware version) and
 * provides a static check for characters an SSID may not contain. The constructor takes six
 * values, and ProductionIndex is not among them. It stays at its default until it is set.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace WirelessLANUnitUtility
{
    class McwPortInfo
    {
        private IPAddress ipAddress;
        private PhysicalAddress physicalAddress;
        private string version;
        private ProductionIndex productionIndex;
        private IPAddress gateway;
        private IPAddress subnet;
        private string model;

        public McwPortInfo(IPAddress ipAddress, IPAddress gateway, IPAddress subnet, PhysicalAddress physicalAddress, string model,string fwVersion)
        {
            this.ipAddress = ipAddress;
            this.gateway = gateway;
            this.subnet = subnet;
            this.physicalAddress = physicalAddress;
            this.model = model;
            this.version = fwVersion;
        }

        public IPAddress IPAddress
        {
            get { return ipAddress; }
            set { ipAddress = value; }
        }

        public PhysicalAddress PhysicalAddress
        {
            get { return physicalAddress; }
            set { physicalAddress = value; }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public ProductionIndex ProductionIndex
        {
            get { return productionIndex; }
            set { productionIndex = value; }
        }

        /// <summary>
        /// Throws on null and returns false for an empty string. Otherwise it runs three checks in
        /// turn and returns true at the first hit. The Substring calls below need at least one
        /// character, and the empty check guarantees that.
        /// </summary>
        internal static Boolean ContainsSsidForbiddenChars(String ssid)
        {
            if (ssid == null)
            {
                throw new ArgumentNullException();
            }
            if (ssid == String.Empty)
            {
                return false;
            }
            // This alternation is matched only against the first character, so '#' or a space
            // later in the SSID passes this check.
            string regSsidHeadProhibited = "\\!|#|;| "; //　半角　'!' '#' ';' ' '

            string regSsidTailProhibited = "\\?|\\\"|\\$|\\[|\\\\|\\+"; //　半角　'?' '"' '$' '[' '\' '+'

            string regSsidAround = " ";

            //文字列全体に禁則文字が含まれるかチェック
            if (Regex.IsMatch(ssid, regSsidTailProhibited))
            {
                return true;
            }

            //文字列先頭の文字をチェック
            if (Regex.IsMatch(ssid.Substring(0, 1), regSsidHeadProhibited))
            {
                return true;
            }

            //文字列末尾の文字をチェック
            if (Regex.IsMatch(ssid.Substring(ssid.Length - 1), regSsidAround))
            {
                return true;
            }

            // Worked cases: '#net' fails the head check, 'net ' fails the last-character check,
            // 'a$b' fails the first check, and 'my-net' reaches this line.
            return false;
        }
    }
}
