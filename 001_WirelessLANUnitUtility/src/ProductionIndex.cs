/*
 * Declares an IP-address-changed delegate type and a product enum with a single member.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace WirelessLANUnitUtility
{
	public delegate void IPAddressChangedEventHandler(object sender, IPAddress ipAddress);

	public enum ProductionIndex
	{
		ProductionIndexMCW10,
	}
}
