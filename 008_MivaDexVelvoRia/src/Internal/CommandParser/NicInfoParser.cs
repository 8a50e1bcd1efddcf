/*
 * Reads a network-interface reply to a broadcast request and fills a StarNicInformation from its
 * fixed binary layout. Parse finds the packet by its broadcast prefix, takes the response version
 * from text matched by a regular expression, reads the packet length from the header and waits
 * until the whole packet is buffered. It then runs four section readers; each looks up its
 * section's offset in the packet header, reads the section's own length, and copies fields one by
 * one until that length is used up. NicInformation is replaced only when all four readers finish
 * without throwing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class NicInfoParser : ParserBase
    {
        /// <summary>
        /// Request bytes for the broadcast, built once per instance.
        /// </summary>
        private readonly IReadOnlyList<byte> commandBytes = SpoolCommands.BuildBroadcast(SpoolCommands.SpoolerVersion.VersionOneZero).ToList<byte>();

        public IReadOnlyList<byte> CommandBytes
        {
            get
            {
                return this.commandBytes;
            }
        }

        public ParseResult2 Parse(IEnumerable<byte> data, int length)
        {
            // Replies shorter than 302 bytes are always treated as incomplete.
            if (length < 302)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            byte[] byteData = data.ToArray();
            // The whole buffer is decoded, not just the first length bytes; ASCII gives one
            // character per byte, so the string index num is also a byte offset into byteData.
            string text = Encoding.ASCII.GetString(byteData);
            int num = text.IndexOf(SpoolCommands.BroadcastPrefix);
            if (num == -1)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            // The version comes from the first match anywhere in the decoded text, not necessarily
            // after the prefix at num.
            Match match = Regex.Match(text, NicInfoParser.ResponseVersionPattern);
            if (!match.Success)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            // Drops the matched response prefix, leaving only the version text.
            string responseVersion = match.Value.Substring(SpoolCommands.ResponsePrefix.Length);
            // Bytes 24 and 25 of the packet hold its total length, most significant byte first;
            // reversing them lets BitConverter, which follows the machine's byte order, read them
            // on a little-endian machine. For example 0x01, 0x2C gives 300.
            int num2 = BitConverter.ToInt16(byteData.Skip(num + 24).Take(2).Reverse<byte>().ToArray<byte>(), 0);
            // The packet length counts from the prefix, so the buffer must reach num + num2 before
            // the packet can be read.
            if (length < num + num2)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            byte[] source = byteData.Skip(num).Take(num2).ToArray<byte>();
            ParseResult2 result;
            // Any exception from a section reader, such as an index past the end of source or a
            // non-numeric IP version, makes the reply Invalid and keeps the previous
            // NicInformation.
            try
            {
                StarNicInformation starNicInformation = new StarNicInformation
                {
                    ResponseVersion = responseVersion
                };
                // The readers write separate fields and each reads its own offset from the header
                // at 26, 28, 30 or 32, so their order does not change the result.
                this.ParseNic(starNicInformation, source);
                this.ParseConfig(starNicInformation, source);
                this.ParseDevice(starNicInformation, source);
                this.ParseExtension(starNicInformation, source);
                this.NicInformation = starNicInformation;
            }
            catch (Exception)
            {
                result = new ParseResult2(ParseResult.Invalid);
                return result;
            }
            // The range covers the packet from its prefix, so the caller can discard exactly those
            // bytes.
            result = new ParseResult2(ParseResult.Success, new ByteRange(num, num2));
            return result;
        }

        private StarNicInformation _NicInformation;

        /// <summary>
        /// Built once from the response prefix followed by the version pattern, and used with
        /// Regex.Match in Parse.
        /// </summary>
        private static readonly string ResponseVersionPattern = SpoolCommands.ResponsePrefix + BluetoothPatterns.VersionPattern;

        /// <summary>
        /// Throws VelvoRiaUnknownException until a Parse call succeeds.
        /// </summary>
        public StarNicInformation NicInformation
        {
            get
            {
                if (this._NicInformation == null)
                {
                    VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 28));
                    LogHelper.Create(this, 29).Log(() => LogHelper.Error(ex));
                    throw ex;
                }
                return this._NicInformation;
            }

            private set
            {
                this._NicInformation = value;
            }
        }

        /// <summary>
        /// Reads the interface section at the offset stored in packet bytes 26 and 27. The cursor
        /// num3 starts past the section's two-byte length, and the check num2 &lt;= num3 - num
        /// stops reading once the bytes consumed reach the section length; only the start of a
        /// field is checked, not its end. Relative to the section start the fields sit at 2 name,
        /// 18 main firmware, 26 boot firmware, 34 revision, 42 IP version, 44 MAC, 54 IP address,
        /// 58 protocol, 74 subnet mask and 78 gateway.
        /// </summary>
        private void ParseNic(StarNicInformation information, IEnumerable<byte> source)
        {
            byte[] array = source.ToArray();
            int num = BitConverter.ToInt16(source.Skip(26).Take(2).Reverse().ToArray<byte>(), 0);
            int num2 = BitConverter.ToInt16(source.Skip(num).Take(2).Reverse().ToArray<byte>(), 0);
            int num3 = num;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            // TrimEnd(new char[1]) removes the trailing NUL characters that pad the fixed-width
            // field.
            information.Name = Encoding.ASCII.GetString(source.Skip(num3).Take(16).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 16;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.FirmwareVersionMain = Encoding.ASCII.GetString(source.Skip(num3).Take(8).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 8;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.FirmwareVersionBoot = Encoding.ASCII.GetString(source.Skip(num3).Take(8).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 8;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.PldRevision = Encoding.ASCII.GetString(source.Skip(num3).Take(8).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 8;
            if (num2 <= num3 - num)
            {
                return;
            }
            // int.Parse throws on an empty or non-numeric field, which Parse turns into an Invalid
            // result.
            information.IPVersion = int.Parse(Encoding.ASCII.GetString(source.Skip(num3).Take(2).ToArray<byte>()).TrimEnd(new char[1]));

            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            // The six MAC bytes are formatted as hex pairs without dashes and then normalized; the
            // cursor then moves 10, passing over four bytes after the MAC.
            information.MacAddress = BitConverter.ToString(source.Skip(num3).Take(6).ToArray<byte>()).Replace("-", string.Empty);

            information.MacAddress = StringHelpers.NormalizeAddress(information.MacAddress);
            num3 += 10;
            if (num2 <= num3 - num)
            {
                return;
            }
            // Dotted addresses index the array directly, so a section running past the end of the
            // packet throws IndexOutOfRangeException instead of giving a short value as the
            // Skip/Take text fields do.
            information.IPAddress = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();

            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.IPAddressProtocol = Encoding.ASCII.GetString(source.Skip(num3).Take(16).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 16;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.SubnetMask = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();

            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.Gateway = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();
        }

        /// <summary>
        /// Reads the configuration section at the offset in packet bytes 28 and 29, with the same
        /// length check as ParseNic. Fields sit at 2 print flag, 4 IP address, 8 subnet mask, 12
        /// gateway, 16 DHCP, 18 RARP and 20 multi-session flag.
        /// </summary>
        private void ParseConfig(StarNicInformation information, IEnumerable<byte> source)
        {
            byte[] array = source.ToArray();
            int num = BitConverter.ToInt16(source.Skip(28).Take(2).Reverse().ToArray<byte>(), 0);
            int num2 = BitConverter.ToInt16(source.Skip(num).Take(2).Reverse().ToArray<byte>(), 0);
            int num3 = num;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            // starNicInformation is only another reference to information.
            StarNicInformation starNicInformation = information;
            string value = Encoding.ASCII.GetString(source.Skip(num3).Take(2).ToArray<byte>()).TrimEnd(new char[1]);
            // Flag fields are two-byte text: 0 means true, while 1 or any other value means false.
            bool configPrint;
            if (value == "0")
            {
                configPrint = true;
            }
            else if (value == "1")
            {
                configPrint = false;
            }
            else
            {
                configPrint = false;
            }
            starNicInformation.ConfigPrint = configPrint;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.ConfigIPAddress = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();
            
            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.ConfigSubnetMask = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();

            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.ConfigGateway = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();

            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            starNicInformation = information;
            value = Encoding.ASCII.GetString(source.Skip(num3).Take(2).ToArray<byte>()).TrimEnd(new char[1]);
            bool dhcp;
            if (value == "0")
            {
                dhcp = true;
            }
            else if (value == "1")
            {
                dhcp = false;
            }
            else
            {
                dhcp = false;
            }
            starNicInformation.Dhcp = dhcp;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            starNicInformation = information;
            value = Encoding.ASCII.GetString(source.Skip(num3).Take(2).ToArray<byte>()).TrimEnd(new char[1]);
            bool rarp;
            if (value == "0")
            {
                rarp = true;
            }
            else if (value == "1")
            {
                rarp = false;
            }
            else
            {
                rarp = false;
            }
            starNicInformation.Rarp = rarp;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            starNicInformation = information;
            value = Encoding.ASCII.GetString(source.Skip(num3).Take(2).ToArray<byte>()).TrimEnd(new char[1]);
            bool multiSession;
            if (value == "0")
            {
                multiSession = true;
            }
            else if (value == "1")
            {
                multiSession = false;
            }
            else
            {
                multiSession = false;
            }
            starNicInformation.MultiSession = multiSession;
        }

        /// <summary>
        /// Reads the device section at the offset in packet bytes 30 and 31: manufacturer at 2 (32
        /// bytes), command set at 34 (32), model at 66 (64) and class at 130 (32). Only Skip and
        /// Take read the fields here, so a field cut off by the end of the packet comes back
        /// shortened rather than throwing.
        /// </summary>
        private void ParseDevice(StarNicInformation information, IEnumerable<byte> source)
        {
            int num = BitConverter.ToInt16(source.Skip(30).Take(2).Reverse().ToArray<byte>(), 0);
            int num2 = BitConverter.ToInt16(source.Skip(num).Take(2).Reverse().ToArray<byte>(), 0);
            int num3 = num;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.DeviceManufacturer = Encoding.ASCII.GetString(source.Skip(num3).Take(32).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 32;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.DeviceCommandSet = Encoding.ASCII.GetString(source.Skip(num3).Take(32).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 32;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.DeviceModel = Encoding.ASCII.GetString(source.Skip(num3).Take(64).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 64;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.DeviceClass = Encoding.ASCII.GetString(source.Skip(num3).Take(32).ToArray<byte>()).TrimEnd(new char[1]);
        }

        /// <summary>
        /// Reads the extension section at the offset in packet bytes 32 and 33: host name at 2 (64
        /// bytes), port at 66, used IP address at 68, device status at 72 (32 bytes kept raw), name
        /// detail at 104 (64), serial number at 168 (32) and unique id at 200 (64).
        /// </summary>
        private void ParseExtension(StarNicInformation information, IEnumerable<byte> source)
        {
            byte[] array = source.ToArray();
            int num = BitConverter.ToInt16(source.Skip(32).Take(2).Reverse().ToArray<byte>(), 0);
            int num2 = BitConverter.ToInt16(source.Skip(num).Take(2).Reverse().ToArray<byte>(), 0);
            int num3 = num;
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.HostName = Encoding.ASCII.GetString(source.Skip(num3).Take(64).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 64;
            if (num2 <= num3 - num)
            {
                return;
            }
            // The port is read most significant byte first, like the other two-byte numbers, as a
            // signed 16-bit value.
            information.UsedPort = BitConverter.ToInt16(source.Skip(num3).Take(2).Reverse().ToArray<byte>(), 0);
            num3 += 2;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.UsedIPAddress = array[num3].ToString() + "." + array[num3 + 1].ToString() + "." + array[num3 + 2].ToString() + "." + array[num3 + 3].ToString();

            num3 += 4;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.DeviceStatus = source.Skip(num3).Take(32).ToArray<byte>();
            num3 += 32;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.NameDetail = Encoding.ASCII.GetString(source.Skip(num3).Take(64).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 64;
            if (num2 <= num3 - num)
            {
                return;
            }
            information.ProductSerialNumber = Encoding.ASCII.GetString(source.Skip(num3).Take(32).ToArray<byte>()).TrimEnd(new char[1]);

            num3 += 32;
            if (num2 <= num3 - num)
            {
                return;
            }
            // Unlike the other text fields, the unique id is decoded as UTF-8.
            information.UniqueId = Encoding.UTF8.GetString(source.Skip(num3).Take(64).ToArray<byte>()).TrimEnd(new char[1]);
        }
	}
}
