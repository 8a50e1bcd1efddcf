/*
 * Checks whole strings against fixed formats: uppercase alphanumerics, COM and USB port names,
 * VID/PID strings, dotted versions, IPv4 and MAC addresses. Each check wraps its public pattern in
 * ^ and $, so the entire input must match. Each check also returns false for null before calling
 * Regex.IsMatch, which would otherwise throw.
 */
using System.Text.RegularExpressions;

namespace MivaDex.VelvoRia.Internal.Util
{
	internal class BluetoothPatterns
	{
		#region Public fields

		/// <summary>
		/// Only uppercase letters and digits, at least one character, so "abc" fails.
		/// </summary>
		public static readonly string AlphanumericPattern = "[0-9A-Z]+";
		/// <summary>
		/// The number after COM has no leading zero: COM1 and COM10 match, while COM0 and COM01 do
		/// not.
		/// </summary>
		public static readonly string ComPortPattern = "COM[1-9][0-9]*";
		/// <summary>
		/// Exactly three digits must follow USB, so USB001 matches and USB1 does not.
		/// </summary>
		public static readonly string UsbPortPattern = "USB[0-9][0-9][0-9]";
		public static readonly string VidPidPattern = @"VID_.*&PID_.*";
		/// <summary>
		/// At least two dot-separated numeric parts are needed, so "1.2" and "1.2.3" match but "1"
		/// does not.
		/// </summary>
		public static readonly string VersionPattern = @"[0-9]+(\.[0-9]+)+";
		public static readonly string IPv4Pattern = @"(([1-9]?[0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([1-9]?[0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])";
		/// <summary>
		/// Six hex pairs, where each of the first five may be followed by a colon, a hyphen or
		/// nothing, so AABBCCDDEEFF matches as well as AA:BB:CC:DD:EE:FF.
		/// </summary>
		public static readonly string MacAddressPattern = "([0-9A-Fa-f]{2}[:-]?){5}[0-9A-Fa-f]{2}";
		#endregion

		#region Public methods

		public static bool IsAlphanumeric(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{AlphanumericPattern}$");
		}

		public static bool IsComPort(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{ComPortPattern}$");
		}

		public static bool IsUsbPort(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{UsbPortPattern}$");
		}

		public static bool IsVidPidPort(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{VidPidPattern}$");
		}

		public static bool IsVersionString(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{VersionPattern}$");
		}

		public static bool IsIPv4Address(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{IPv4Pattern}$");
		}

		public static bool IsMacAddress(string value)
		{
			if (value == null)
			{
				return false;
			}

			return Regex.IsMatch(value, $"^{MacAddressPattern}$");
		}
		#endregion
	}
}
