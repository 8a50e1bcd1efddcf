// Stand-in for NativeWifi's WlanClient (a wrapper around the Windows WLAN API, wlanapi.dll).
// This machine has no Windows WLAN service, so the client reports no adapter: Interfaces is empty.
using System;

namespace NativeWifi
{
    public class WlanClient
    {
        public WlanInterface[] Interfaces { get; } = new WlanInterface[0];

        /// <summary>One WLAN adapter. None is ever listed here, so none is ever made.</summary>
        public class WlanInterface
        {
            private WlanInterface()
            {
            }

            public string InterfaceName { get; }
            public Guid InterfaceGuid { get; }

            /// <summary>Throws, as the real API does for an adapter that is not connected.</summary>
            public Wlan.WlanConnectionAttributes CurrentConnection
            {
                get { throw new InvalidOperationException("The adapter is not connected."); }
            }

            public void Scan()
            {
                throw new PlatformNotSupportedException("No WLAN service on this machine.");
            }

            public void SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                throw new PlatformNotSupportedException("No WLAN service on this machine.");
            }
        }
    }

    public static class Wlan
    {
        public enum WlanProfileFlags
        {
            User = 2
        }

        public struct WlanConnectionAttributes
        {
            public string profileName;
        }
    }
}
