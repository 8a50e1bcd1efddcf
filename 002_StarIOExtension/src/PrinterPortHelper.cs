using System;

internal static class PrinterPortHelper
{
	internal enum PortType
	{
		UsbVendor,
		UsbPrinter,
		Tcp,
		Bluetooth,
		Com,
		Lpt,
		Unknown
	}

	public static string UsbVendorPrefix => "USBVEN:";

	public static string UsbPrinterPrefix => "USBPRN:";

	public static string TcpPrefix => "TCP:";

	public static string BluetoothPrefix => "BT:";

	public static string ComPrefix => "COM";

	public static string LptPrefix => "LPT";

	public static PortType GetPortType(string portName)
	{
		// Prefix matching ignores case because the name is upper-cased first, but the address
		// later taken from the name keeps its original case. So com1 gets type Com, yet IsComPort
		// rejects it and GetPortAddress returns null.
		string text = portName.ToUpper();
		PortType result = PortType.Unknown;
		if (text.StartsWith(UsbVendorPrefix))
		{
			result = PortType.UsbVendor;
		}
		else if (text.StartsWith(UsbPrinterPrefix))
		{
			result = PortType.UsbPrinter;
		}
		else if (text.StartsWith(TcpPrefix))
		{
			result = PortType.Tcp;
		}
		else if (text.StartsWith(BluetoothPrefix))
		{
			result = PortType.Bluetooth;
		}
		else if (text.StartsWith(ComPrefix))
		{
			result = PortType.Com;
		}
		else if (text.StartsWith(LptPrefix))
		{
			result = PortType.Lpt;
		}
		return result;
	}

	public static string GetPortAddress(PortType portType, string portName)
	{
		string text = null;
		switch (portType)
		{
		case PortType.UsbPrinter:
			text = portName.Substring(UsbPrinterPrefix.Length, portName.Length - UsbPrinterPrefix.Length);
			break;
		case PortType.Tcp:
			text = portName.Substring(TcpPrefix.Length, portName.Length - TcpPrefix.Length);
			break;
		case PortType.Bluetooth:
			text = portName.Substring(BluetoothPrefix.Length, portName.Length - BluetoothPrefix.Length);
			break;
		case PortType.Com:
		case PortType.Lpt:
			text = portName;
			break;
		}
		if (text == null || !IsValidAddress(portType, text))
		{
			return null;
		}
		return text;
	}

	private static bool IsValidAddress(PortType portType, string address)
	{
		bool result = false;
		switch (portType)
		{
		case PortType.UsbPrinter:
			result = address.Length > 0;
			break;
		case PortType.Tcp:
			System.Net.IPAddress result2;
			result = System.Net.IPAddress.TryParse(address, out result2);
			break;
		// A Bluetooth address must itself look like a COM name, so BT:COM5 yields COM5.
		case PortType.Bluetooth:
		case PortType.Com:
			result = IsComPort(address);
			break;
		case PortType.Lpt:
			result = IsLptPort(address);
			break;
		}
		return result;
	}

	public static bool IsComPort(string portName)
	{
		// Accepts COM1 to COM999 with no leading zero: COM0, COM01 and COM1000 all fail.
		return System.Text.RegularExpressions.Regex.IsMatch(portName, "^COM[1-9][0-9]{0,2}$");
	}

	public static bool IsLptPort(string portName)
	{
		return System.Text.RegularExpressions.Regex.IsMatch(portName, "^LPT[1-9][0-9]{0,2}$");
	}

	public static int Clamp(int value, int min, int max)
	{
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}

	public static bool Is64BitProcess()
	{
		return IntPtr.Size == 8;
	}

	public static string GetAssemblyDirectory()
	{
		return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
	}
}
