/*
 * Finds a device-information reply in a received byte buffer and turns its comma-separated text
 * into a table of known fields. Parse scans for a seven-byte header and decodes the UTF-8 text up
 * to a closing pair of bytes 10 and 0. It then replaces the field table and fills it by matching
 * each item against the prefix map, with address-type values passing through FormatValue. GetField
 * reads that table and throws until Parse has found a reply.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class DeviceInfoParser : ParserBase
    {
        /// <summary>
        /// Maps each item prefix to the field it fills; an item takes the first prefix it starts
        /// with, and items that match none are ignored.
        /// </summary>
        private static readonly ReadOnlyDictionary<string, DeviceInfoField> FieldPrefixes = new ReadOnlyDictionary<string, DeviceInfoField>(new Dictionary<string, DeviceInfoField>
        {

            {
                "BtAdS=",
                DeviceInfoField.BluetoothAddress
            },
            {
                "LaNmA=",
                DeviceInfoField.LanMacAddress
            },
            {
                "WLanMac=",
                DeviceInfoField.WlanMacAddress
            },
            {
                "UsSrN=",
                DeviceInfoField.UsbSerialNumber
            },
            {
                "PrSrN=",
                DeviceInfoField.PrinterSerialNumber
            },
            {
                "BleAdS=",
                DeviceInfoField.BleAddress
            }
        });

        /// <summary>
        /// Null until Parse finds a reply; each reply found replaces the whole table, so fields
        /// from an earlier reply do not carry over.
        /// </summary>
        private Dictionary<DeviceInfoField, string> fields;

        /// <summary>
        /// Request bytes built once per instance and exposed through CommandBytes.
        /// </summary>
        private readonly IReadOnlyList<byte> commandBytes = InitializeCommands.InitializeFrame.BuildInitialize().ToList<byte>();

        public IReadOnlyList<byte> CommandBytes
        {
            get
            {
                return this.commandBytes;
            }
        }

        /// <summary>
        /// Returns null both when the reply lacked the field and when an address value failed the
        /// check in NormalizeAddressValue; throws VelvoRiaUnknownException if no reply has been
        /// parsed yet.
        /// </summary>
        public string GetField(DeviceInfoField field)
        {
            if (this.Fields == null)
            {
                VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 34));
                LogHelper.Create(this, 35).Log(() => LogHelper.Error(ex));
                throw ex;
            }
            if (!this.Fields.ContainsKey(field))
            {
                return null;
            }
            return this.Fields[field];
        }

        private Dictionary<DeviceInfoField, string> Fields
        {
            get
            {
                return this.fields;
            }
            set
            {
                this.fields = value;
            }
        }

        public ParseResult2 Parse(IEnumerable<byte> data, int length)
        {
            // Nine bytes is the smallest frame: the seven header bytes plus the 10, 0 terminator
            // around an empty text.
            if (length < 9)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            byte[] array = data.ToArray();
            string aifResponse = null;
            int num = 0;
            int num2 = 0;
            // The bound keeps the seven header reads inside the buffer; a header whose terminator
            // has not arrived leaves aifResponse null, and the scan moves on to later positions.
            for (int i = 0; i <= length - 9; i++)
            {
                if (array[i] == 27 && array[i + 1] == 29 && array[i + 2] == 41)
                {
                    if (array[i + 3] == 73 && array[i + 4] == 1 && array[i + 5] == 0 && array[i + 6] == 49)
                    {
                        num = i + 7;
                        // The first check looks at the header's last byte (49), so an empty text
                        // is only found one step later, when bytes 10 and 0 sit at num and num+1.
                        for (int j = num; j < length; j++)
                        {
                            if (array[j - 1] == 10 && array[j] == 0)
                            {
                                // num2 is the last text byte before the 10; e.g. header at 0, text
                                // at 7..9, 10 at 10 and 0 at 11 gives j=11, num2=9 and a take of
                                // 9-7+1=3 bytes.
                                num2 = j - 2;
                                byte[] bytes = data.Skip(num).Take(num2 - num + 1).ToArray<byte>();
                                aifResponse = Encoding.UTF8.GetString(bytes);
                                break;
                            }
                        }
                        if (aifResponse != null)
                        {
                            break;
                        }
                    }
                }
            }
            if (aifResponse == null)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            // The table is replaced before items are read; if the same prefix appears twice,
            // Dictionary.Add throws and the partly filled table stays in place.
            Fields = new Dictionary<DeviceInfoField, string>();
            string[] array2 = aifResponse.Split(new char[]
            {
                ','
            });
            for (int k = 0; k < array2.Length; k++)
            {
                string text = array2[k];
                foreach (KeyValuePair<string, DeviceInfoField> keyValuePair in DeviceInfoParser.FieldPrefixes)
                {
                    string key = keyValuePair.Key;
                    DeviceInfoField keyValue = keyValuePair.Value;
                    if (text.StartsWith(key))
                    {
                        string text2 = text.Substring(key.Length);
                        this.Fields.Add(keyValue, DeviceInfoParser.FormatValue(keyValue, text2));
                        break;
                    }
                }
            }
            // The range starts at the header (num-7) and ends on the trailing 0; for the example
            // above it is start 0, length 9+3-0=12.
            return new ParseResult2(ParseResult.Success, new ByteRange(num - 7, num2 + 2 + 1 - (num - 7)));
        }

        /// <summary>
        /// Only the four address fields are normalized; serial numbers are returned as received.
        /// </summary>
        private static string FormatValue(DeviceInfoField field, string value)
        {
            string text;
            if (field != DeviceInfoField.BluetoothAddress && field != DeviceInfoField.LanMacAddress && field != DeviceInfoField.WlanMacAddress && field != DeviceInfoField.BleAddress)
            {
                text = value;
            }
            else
            {
                text = DeviceInfoParser.NormalizeAddressValue(value);
            }
            return text;
        }

        /// <summary>
        /// Returns null instead of the raw text when BluetoothPatterns.IsMacAddress rejects the
        /// value, so a malformed address reads as missing through GetField.
        /// </summary>
        private static string NormalizeAddressValue(string value)
        {
            string text = null;
            if (BluetoothPatterns.IsMacAddress(value))
            {
                text = StringHelpers.NormalizeAddress(value);
            }
            return text;
        }
    }
}
