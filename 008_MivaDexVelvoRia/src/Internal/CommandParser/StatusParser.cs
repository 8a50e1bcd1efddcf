/*
 * Turns raw reply bytes into typed results for several request kinds. Each ParserBase
 * implementation exposes its request through the explicit CommandBytes member and routes Parse to
 * its public ParseResponse. ParseResponse takes the buffer plus the count of valid bytes in it and
 * answers Incomplete until enough bytes arrive, then Success or Failure. Three of the parsers scan
 * forward for the header their request used, built by the FrameCommands builders, so leading
 * unrelated bytes are skipped. A successful parse stores its value on the parser instance for the
 * caller to read afterwards. PrinterInterfaces converts the comma-separated tags of a capability
 * reply into flags.
 */
using System;
using System.Collections.Generic;
using MivaDex.VelvoRia.Internal.Command;
using System.Linq;
using System.Text;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class StatusParser : ParserBase
    {
        /// <summary>
        /// The explicit interface members forward ParserBase calls to the public Payload and
        /// ParseResponse.
        /// </summary>
        IReadOnlyList<byte> ParserBase.CommandBytes => Payload;
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseResponse(data, length);

        /// <summary>
        /// This stays null until ParseResponse succeeds, which is what the Status getter checks.
        /// </summary>
        private StarPrinterStatus status;

        public IReadOnlyList<byte> Payload
        {
            // Every read yields a new empty list, so this parser exposes no command bytes.
            get { return new List<byte>(); }
        }

        public StarPrinterStatus Status
        {
            get
            {
                // Reading Status before a successful parse logs the error and then throws, rather
                // than returning null.
                if (status == null) {

                    var error = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(StatusParser), 21));
                    Log.LogHelper.Create(typeof(StatusParser), 22).Log(() => $"Error - {ObjectFormatter.ToStringGeneral(error)}");
                    throw error;
                }
                return status;
            }
            private set { status = value; }
        }

        public ParseResult2 ParseResponse(IEnumerable<byte> data, int length)
        {
            // Zero bytes is the only incomplete case; any non-zero length goes on to read the
            // first byte.
            if (length == 0)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            var a2 = data.ToArray();
            var printerStatus = new StarPrinterStatus();
            // Tests the high bit of the first byte: 0x80 or above gives true, and 0x7F gives
            // false.
            printerStatus.DrawerOpenCloseSignal = a2[0] >= 128;
            printerStatus.HasError = false;
            Status = printerStatus;
            // Reports the range (0, 1), which is the single byte that was read.
            return new ParseResult2(ParseResult.Success, new ByteRange(0, 1));
        }
    }

    internal class DrawerStateParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => Payload;
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseResponse(data, length);

        private readonly IReadOnlyList<byte> payload;

        public IReadOnlyList<byte> Payload
        {
            get { return payload; }
        }

        public bool DrawerOpen
        {
            get { return drawerOpen; }
            private set { drawerOpen = value; }
        }

        /// <summary>
        /// This defaults to true until a reply sets it.
        /// </summary>
        private bool drawerOpen = true;

        public DrawerStateParser(string name, IEnumerable<byte> data)
        {
            // The request is the BuildFrame frame of the given name and data.
            payload = FrameCommands.FrameBuilder.BuildFrame(name, data);
        }

        public ParseResult2 ParseResponse(IEnumerable<byte> data, int length)
        {
            // A match needs 12 bytes from its start: the five-byte prefix plus enough to reach
            // index 11.
            if (length < 12)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }

            var offset = 0;
            var a2 = data.ToArray();
            while (true)
            {
                if (length < offset + 12)
                {
                    return new ParseResult2(ParseResult.Incomplete);
                }

                // Copies five bytes at the current offset to compare against the BuildFrame
                // prefix.
                var f = new byte[5];
                Array.Copy(a2, offset, f, 0, 5);

                if (f[0] == 0x1b && f[1] == 0x1d && f[2] == 0x5d && f[3] == 0x46 &&
                    f[4] == 0x31)
                {
                    if (length < offset + 12)
                    {
                        return new ParseResult2(ParseResult.Incomplete);
                    }

                    // In the BuildFrame layout, index 11 is past the 5 prefix bytes, the 2
                    // name-length bytes and the 4 data-length bytes, so it is the first data byte
                    // when the name is empty.
                    var signal = a2[offset + 11];

                    if (signal == 0x00)
                    {
                        DrawerOpen = false;
                        return new ParseResult2(ParseResult.Success);
                    }
                    if (signal == 0x01)
                    {
                        DrawerOpen = true;
                        return new ParseResult2(ParseResult.Success);
                    }
                    // Any other signal value fails and leaves DrawerOpen unchanged.
                    return new ParseResult2(ParseResult.Failure);
                }

                // When there is no match here, the scan moves one byte forward. It returns
                // Incomplete once fewer than 12 bytes remain after the offset.
                offset++;
            }
        }
    }

    internal class DisabledOption : PrinterStatusParser
    {
        /// <summary>
        /// This field is never assigned, so StopOnFirstMatch is always false here.
        /// </summary>
        private readonly bool stopOnFirstMatch;

        protected override bool StopOnFirstMatch
        {
            get { return stopOnFirstMatch; }
        }
    }

    internal class EnabledOption : PrinterStatusParser
    {
        protected override bool StopOnFirstMatch
        {
            get { return stopOnFirstMatch; }
        }

        /// <summary>
        /// Unlike DisabledOption, this is initialised to true.
        /// </summary>
        private readonly bool stopOnFirstMatch = true;
    }

    internal class TextResponseParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => Payload;
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseResponse(data, length);

        private readonly IReadOnlyList<byte> payload;
        /// <summary>
        /// The command is kept so that replies are matched on the same fourth header byte that the
        /// request carried.
        /// </summary>
        private readonly QueryCommand command;

        public IReadOnlyList<byte> Payload
        {
            get { return payload; }
        }

        public string Text
        {
            get { return text; }
            private set { text = value; }
        }

        /// <summary>
        /// This stays an empty string until a reply is parsed.
        /// </summary>
        private string text = "";

        public TextResponseParser(QueryCommand command, string value)
        {
            this.command = command;
            payload = TextCommands.TextFrames.BuildSymbol(command, value).ToList();
        }

        public ParseResult2 ParseResponse(IEnumerable<byte> data, int length)
        {
            if (length < 8)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }
            var a2 = data.ToArray();
            // The bound keeps the four header bytes and the four length bytes at i + 4 within the
            // valid data.
            for (var i = 0; i <= length - 8; i++)
            {
                if (a2[i] == 0x1b && a2[i + 1] == 0x1d && a2[i + 2] == 0x29 && a2[i + 3] == (byte)command)
                {
                    // The reply's length field is read as four bytes starting after the header,
                    // matching what BuildSymbol writes.
                    var parameterLength = ObjectFormatter.BytesToInt(a2.Skip(i + 4).Take(4).ToArray());
                    // The whole parameter must be present. For "AB" at i = 0, the length is 3
                    // (marker plus 2), so 0 + 8 + 3 = 11 bytes are needed.
                    if (length < i + 8 + parameterLength)
                    {
                        return new ParseResult2(ParseResult.Incomplete);
                    }

                    // The first parameter byte must be the same marker BuildSymbol writes; any
                    // other value is a Failure.
                    var kind = a2.Skip(i + 8).Take(1).ToArray()[0];

                    if (kind != 0x31)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // Skips the marker and takes the remaining parameterLength - 1 bytes as the
                    // UTF-8 value.
                    var sBytes = a2.Skip(i + 8 + 1).Take(parameterLength - 1).ToArray();

                    Text = Encoding.UTF8.GetString(sBytes);

                    return new ParseResult2(ParseResult.Success);
                }
            }

            // When no header is found anywhere, the result is Incomplete, even if the buffer holds
            // other data.
            return new ParseResult2(ParseResult.Incomplete);
        }
    }

    internal class CapabilityResponseParser : ParserBase
    {
        IReadOnlyList<byte> ParserBase.CommandBytes => Payload;
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseResponse(data, length);

        public IReadOnlyList<byte> Payload
        {
            get { return payload; }
        }

        /// <summary>
        /// Sends the spool-start sequence and expects its reply to echo that header.
        /// </summary>
        private readonly IReadOnlyList<byte> payload = SpoolerCommands.SpoolStartCommand.BuildSpoolStart().ToList();

        public ParseResult2 ParseResponse(IEnumerable<byte> data, int length)
        {
            if (length < 9)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }

            var a2 = data.ToArray();

            string s = null;
            var indexBegin = 0;
            var indexEnd = 0;

            for (var i = 0; i <= length - 9; i++)
            {
                // Matches the first seven bytes of the spool-start sequence. The two bytes after
                // them are not compared, but they are skipped because the text begins at i + 9.
                if (a2[i] == 0x1b && a2[i + 1] == 0x1d && a2[i + 2] == 0x29 && a2[i + 3] == 0x49 && a2[i + 4] == 0x03 && a2[i + 5] == 0x00 && a2[i + 6] == 0x33)
                {
                    indexBegin = i + 9;

                    // Looks for 0x0A followed by 0x00. Starting j at indexBegin lets a2[j - 1] be
                    // the last skipped header byte.
                    for (var j = indexBegin; j < length; j++)
                    {
                        if (a2[j - 1] == 0x0a && a2[j] == 0x00)
                        {
                            // indexEnd is the last text byte before 0x0A. With the header at 0,
                            // "BT,WLAN" at indexes 9 to 15, 0x0A at 16 and 0x00 at 17, j = 17 and
                            // indexEnd = 15, so 15 - 9 + 1 = 7 bytes are taken.
                            indexEnd = j - 2;
                            var sBytes = data.Skip(indexBegin).Take(indexEnd - indexBegin + 1).ToArray();
                            s = Encoding.ASCII.GetString(sBytes);
                            break;
                        }
                    }

                    // Stops the outer scan once text is found; without a terminator, the scan
                    // moves on to later header positions.
                    if (s != null)
                    {
                        break;
                    }
                }
            }

            if (s == null)
            {
                return new ParseResult2(ParseResult.Incomplete);
            }

            // RemoveEmptyEntries drops the blanks produced by doubled or trailing commas.
            var models = s.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            Capabilities = new PrinterInterfaces(models);
            // The range starts at the header and runs through the 0x00. In the example above, it
            // starts at 0 with length 15 + 2 + 1 - 0 = 18, covering indexes 0 to 17.
            return new ParseResult2(ParseResult.Success, new ByteRange(indexBegin - 9, indexEnd + 2 + 1 - (indexBegin - 9)));
        }

        /// <summary>
        /// This is an all-false instance until a reply is parsed successfully.
        /// </summary>
        public PrinterInterfaces Capabilities = new PrinterInterfaces(false, false, false, false, false, false, false, false, false, false, false, false);
    }

    internal class PrinterInterfaces
    {
        /// <summary>
        /// Each tag sets its flag on an exact, case-sensitive match. Unknown tags are ignored,
        /// repeated tags are harmless and unnamed interfaces stay false.
        /// </summary>
        public PrinterInterfaces(IEnumerable<string> tags)
        {
            foreach (var str in tags)
            {
                switch (str)
                {
                    case UsbATag:
                        UsbA = true;
                        break;
                    case UsbAAccessoryTag:
                        UsbAAccessory = true;
                        break;
                    case UsbBTag:
                        UsbB = true;
                        break;
                    case UsbCTag:
                        UsbC = true;
                        break;
                    case UsbCIntelligentTag:
                        UsbCIntelligent = true;
                        break;
                    case UsbCAccessoryTag:
                        UsbCAccessory = true;
                        break;
                    case UsbCCdcTag:
                        UsbCCdc = true;
                        break;
                    case BluetoothIntelligentTag:
                        BluetoothIntelligent = true;
                        break;
                    case BluetoothTag:
                        Bluetooth = true;
                        break;
                    case BluetoothLowEnergyTag:
                        BluetoothLowEnergy = true;
                        break;
                    case EthernetTag:
                        Ethernet = true;
                        break;
                    case WlanTag:
                        Wlan = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Every argument defaults to false, so a call with no arguments yields an instance with no
        /// interfaces set.
        /// </summary>
        public PrinterInterfaces(bool bluetoothIntelligent = false, bool bluetooth = false, bool bluetoothLowEnergy = false, bool ethernet = false, bool usbA = false, bool usbAAccessory = false,
            bool usbB = false, bool usbC = false, bool usbCIntelligent = false, bool usbCAccessory = false, bool usbCCdc = false, bool wlan = false)
        {
            BluetoothIntelligent = bluetoothIntelligent;
            Bluetooth = bluetooth;
            BluetoothLowEnergy = bluetoothLowEnergy;
            Ethernet = ethernet;
            UsbA = usbA;
            UsbAAccessory = usbAAccessory;
            UsbB = usbB;
            UsbC = usbC;
            UsbCIntelligent = usbCIntelligent;
            UsbCAccessory = usbCAccessory;
            UsbCCdc = usbCCdc;
            Wlan = wlan;
        }

        /// <summary>
        /// These strings must equal the comma-separated entries of the capability reply exactly to
        /// set a flag.
        /// </summary>
        public const string BluetoothIntelligentTag = "BT-I";
        public const string BluetoothTag = "BT";
        public const string BluetoothLowEnergyTag = "BLE";
        public const string EthernetTag = "ETHERNET";
        public const string UsbATag = "USB-A";
        public const string UsbAAccessoryTag = "USB-A-AOA";
        public const string UsbBTag = "USB-B";
        public const string UsbCTag = "USB-C";
        public const string UsbCIntelligentTag = "USB-C-I";
        public const string UsbCAccessoryTag = "USB-C-AOA";
        public const string UsbCCdcTag = "USB-C-CDC";
        public const string WlanTag = "WLAN";

        private bool bluetoothIntelligent;

        public bool BluetoothIntelligent
        {
            get { return bluetoothIntelligent; }
            private set { bluetoothIntelligent = value; }
        }

        private bool bluetooth;

        public bool Bluetooth
        {
            get { return bluetooth; }
            private set { bluetooth = value; }
        }

        private bool bluetoothLowEnergy;

        public bool BluetoothLowEnergy
        {
            get { return bluetoothLowEnergy; }
            private set { bluetoothLowEnergy = value; }
        }

        private bool ethernet;

        public bool Ethernet
        {
            get { return ethernet; }
            private set { ethernet = value; }
        }

        private bool usbA;

        public bool UsbA
        {
            get { return usbA; }
            private set { usbA = value; }
        }

        private bool usbAAccessory;

        public bool UsbAAccessory
        {
            get { return usbAAccessory; }
            private set { usbAAccessory = value; }
        }

        private bool usbB;

        public bool UsbB
        {
            get { return usbB; }
            private set { usbB = value; }
        }

        private bool usbC;

        public bool UsbC
        {
            get { return usbC; }
            private set { usbC = value; }
        }

        private bool usbCIntelligent;

        public bool UsbCIntelligent
        {
            get { return usbCIntelligent; }
            private set { usbCIntelligent = value; }
        }

        private bool usbCAccessory;

        public bool UsbCAccessory
        {
            get { return usbCAccessory; }
            private set { usbCAccessory = value; }
        }

        private bool usbCCdc;

        public bool UsbCCdc
        {
            get { return usbCCdc; }
            private set { usbCCdc = value; }
        }

        private bool wlan;

        public bool Wlan
        {
            get { return wlan; }
            private set { wlan = value; }
        }

        /// <summary>
        /// Returns true only when all twelve flags are equal. A null argument gives false rather
        /// than throwing.
        /// </summary>
        public bool Matches(PrinterInterfaces other)
        {
            if (other == null)
            {
                return false;
            }

            return BluetoothIntelligent == other.BluetoothIntelligent &&
                   Ethernet == other.Ethernet &&
                   Bluetooth == other.Bluetooth &&
                   BluetoothLowEnergy == other.BluetoothLowEnergy &&
                   UsbA == other.UsbA &&
                   UsbAAccessory == other.UsbAAccessory &&
                   UsbB == other.UsbB &&
                   UsbC == other.UsbC &&
                   UsbCIntelligent == other.UsbCIntelligent &&
                   UsbCAccessory == other.UsbCAccessory &&
                   UsbCCdc == other.UsbCCdc &&
                   Wlan == other.Wlan;
        }
    }
}
