/*
 * Parses a WLAN status reply into a MAC address, network name, encryption and hidden flags, and a
 * service status. The first six bytes are the MAC and the seventh selects the layout. The rest
 * holds the name and, in one layout, a parameter byte and service bytes. Properties are never
 * reset, so values from an earlier call remain wherever a later call does not set them;
 * CommandBytes is an empty list.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.WlanSetting;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class WlanSettingParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseWlanSettings(data, length);

        private readonly IReadOnlyList<byte> commandBytes = new List<byte>();
        private string macAddress = "";
        private string networkName = "";
        private bool isEncrypted = false;
        private bool isHidden = false;
        private WLanSettingServiceStatus serviceStatus = null;

        public IReadOnlyList<byte> CommandBytes => this.commandBytes;
        public string MacAddress { get => this.macAddress; private set => this.macAddress = value; }
        public string NetworkName { get => this.networkName; private set => this.networkName = value; }
        public bool IsEncrypted { get => this.isEncrypted; private set => this.isEncrypted = value; }
        public bool IsHidden { get => this.isHidden; private set => this.isHidden = value; }
        public WLanSettingServiceStatus ServiceStatus { get => this.serviceStatus; private set => this.serviceStatus = value; }

        public ParseResult2 ParseWlanSettings(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 9) return new ParseResult2(ParseResult.Insufficient);
            var macArray = bytes.ToList().GetRange(0, 6);
            var connectByte = bytes.ToList()[6];
            var afterUnitByte = bytes.ToList().GetRange(7, byteCount - 7);

            // Each MAC byte becomes two uppercase hex digits without separators, so 00 11 22 AA BB
            // CC gives "001122AABBCC".
            MacAddress = string.Join("", macArray.Select(it => it.ToString("X2")));
            // A seventh byte of 0x3b marks an encrypted network whose name is all the remaining
            // bytes. A value of 0x20 or above selects the longer layout, and anything lower is
            // Failure.
            if (connectByte == 0x3b)
            {
                IsEncrypted = true;
                NetworkName = Encoding.ASCII.GetString(afterUnitByte.ToArray());
            }
            else if(connectByte >= 0x20)
            {
                // The name ends at the first 0x3b, and the parameter byte must follow it.
                var point = afterUnitByte.IndexOf(0x3b);
                if (point < 0) return new ParseResult2(ParseResult.Failure);

                var ssidArray = afterUnitByte.GetRange(0, point);
                NetworkName = Encoding.ASCII.GetString(ssidArray.ToArray());
                if (afterUnitByte.Count < point + 2) return new ParseResult2(ParseResult.Failure);

                var parameterByte = afterUnitByte[point + 1];
                IsEncrypted = ByteFlagExtensions.HasFlag(parameterByte, ResponseConstants.BIT0);
                IsHidden = ByteFlagExtensions.HasFlag(parameterByte, ResponseConstants.BIT1);
                var serviceInfo = afterUnitByte.GetRange(point + 2, afterUnitByte.Count - (point + 2));
                foreach (var serviceByte in serviceInfo)
                {
                    // Together the four shifts take the high nibble, so 0x2A gives 2 and matches
                    // while 0x1A gives 1 and does not. A later matching byte replaces an earlier
                    // one.
                    var serviceMode = (byte)(((serviceByte & 0x80) >> 4) | ((serviceByte & 0x40) >> 4) | ((serviceByte & 0x20) >> 4) | ((serviceByte & 0x10) >> 4));
                    if (serviceMode == 0x02)
                    {
                        this.serviceStatus = new WLanSettingServiceStatus(serviceByte);
                    }
                }
            }
            else
            {
                return new ParseResult2(ParseResult.Failure);
            }
            return new ParseResult2(ParseResult.Success);
        }
    }
}
