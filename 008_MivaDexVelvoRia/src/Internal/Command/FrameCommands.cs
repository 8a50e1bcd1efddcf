/*
 * Builds the raw byte sequences sent to the printer. Most builders return a fixed sequence, and a
 * few wrap a payload behind a length field. Every builder is a static method on a nested class, so
 * callers never need the outer holder instances, whose constructors do nothing. Framed builders
 * write a fixed prefix, then a length field, then the payload. That length is either computed low
 * byte first or produced by ObjectFormatter.IntToBytes. SpoolCommands instead assembles a
 * fixed-width ASCII broadcast record from string prefixes and a version value. Each call returns a
 * newly allocated array, and the response parsers build their requests from FrameBuilder,
 * BuildSymbol and BuildSpoolStart.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.Command
{
    internal class FrameCommands
    {
        public FrameCommands()
        {
        }

        public class FrameBuilder
        {
            /// <summary>
            /// Layout is the five-byte prefix, a two-byte name length, the UTF-8 name, a four-byte
            /// data length, then the data, with both lengths written low byte first. For example,
            /// name "ab" with three data bytes gives the prefix, 0x02 0x00, the two name bytes,
            /// 0x03 0x00 0x00 0x00, then the three data bytes.
            /// </summary>
            public static byte[] BuildFrame(string name, IEnumerable<byte> data)
            {
                // The length counts UTF-8 bytes, not characters, so a name with multi-byte
                // characters reports more than its character count.
                var nameBytes = Encoding.UTF8.GetBytes(name);
                var nameCountBytes = nameBytes.Length;
                int lowCount;
                int highCount;
                // Splits the count into low and high bytes. For 300 bytes, 300 % 256 = 44 and 300
                // / 256 = 1, giving 0x2C 0x01.
                lowCount = nameCountBytes % 256;
                highCount = nameCountBytes / 256;
                var lengthBytes = new List<byte> { (byte)lowCount, (byte)highCount };
                lengthBytes.AddRange(nameBytes);

                // The data is materialised once so that the count and the appended bytes come from
                // the same enumeration.
                var dataBytes = data.ToArray();
                var dataCountBytes = dataBytes.Length;
                int lowCount2;
                int highLowCount2;
                int lowHighCount2;
                int HighCount2;
                // Takes four bytes, lowest first. For 70000, 70000 % 256 = 112, (70000 / 256) %
                // 256 = 17, (70000 / 65536) % 256 = 1 and the top byte is 0, giving 0x70 0x11 0x01
                // 0x00.
                lowCount2 = dataCountBytes % 256;
                highLowCount2 = (dataCountBytes / 256) % 256;
                lowHighCount2 = (dataCountBytes / 65536) % 256;
                HighCount2 = (dataCountBytes / 16777216) % 256;
                var lengthBytes2 = new List<byte> { (byte)lowCount2, (byte)highLowCount2, (byte)lowHighCount2, (byte)HighCount2 };
                lengthBytes2.AddRange(dataBytes);

                // The fifth prefix byte is part of what DrawerStateParser matches when it scans a
                // reply for this frame.
                byte paramB = 0x31;
                var result = new List<byte> { 0x1B, 0x1D, 0x5D, 0x46, paramB };
                // The name block must precede the data block, because each block is self-delimited
                // only by its own leading length.
                result.AddRange(lengthBytes);
                result.AddRange(lengthBytes2);
                return result.ToArray();
            }

        }

    }

    internal class FrameQueryCommands
    {
        public FrameQueryCommands()
        {
        }

        public class QueryFrame
        {
            /// <summary>
            /// Returns the same first four bytes as the BuildFrame prefix, followed by a different
            /// fifth byte.
            /// </summary>
            public static byte[] BuildQuery()
            {
                return new byte[] { 0x1B, 0x1D, 0x5D, 0x46, 0x32 };
            }
        }
    }

    internal class SpoolerCommands
    {
        public SpoolerCommands()
        {
        }

        public class SpoolStartCommand
        {
            /// <summary>
            /// CapabilityResponseParser both sends these nine bytes and searches replies for their
            /// first seven.
            /// </summary>
            public static byte[] BuildSpoolStart()
            {
                return new byte[] { 0x1B, 0x1D, 0x29, 0x49, 0x03, 0x00, 0x33, 0x00, 0x00 };
            }
        }
    }



    internal class SpoolJobCommands
    {
        public SpoolJobCommands()
        {

        }

        public class SpoolJobFrames
        {
            /// <summary>
            /// Layout is the four-byte header, a length field from IntToBytes, then the function
            /// byte, the retry flag, a two-byte timeout, a two-byte log length, the UTF-8 JSON log
            /// text and the image data.
            /// </summary>
            public static byte[] BuildSpoolJob(IEnumerable<byte> data, MivaDex.VelvoRia.Spooler.StarSpoolJobSettings settings, Spooler.StarSpoolJobSettingsAdditionalInfo additionalInfo)
            {
                var result = new List<byte>();

                byte[] header = new byte[] { 0x1b, 0x1d, 0x29, 0x20 };
                byte[] function125 = new byte[] { 0x30 };
                byte[] retry;
                // The retry flag is a single byte, 0x01 when retry is enabled and 0x00 otherwise.
                if (settings.IsRetryEnabled)
                {
                    retry = new byte[] { 0x01 };
                }
                else
                {
                    retry = new byte[] { 0x00 };
                }
                // The timeout is written low byte first; a timeout of 300 becomes 0x2C 0x01.
                byte[] timeout = { (byte)(settings.Timeout % 256), (byte)(settings.Timeout / 256) };
                // The log object takes its note from settings and every other field from
                // additionalInfo before being serialised to JSON.
                string logInfo = new Spooler.StarSpoolJobSettingsAdditionalInfo(settings.Note, additionalInfo.AppInfo, additionalInfo.HostModel, additionalInfo.HostOS, additionalInfo.HostIP).ToJson();
                byte[] logInfoBytes = Encoding.UTF8.GetBytes(logInfo);
                // The log length counts the UTF-8 bytes of the JSON, low byte first.
                byte[] logInfoBytesNum = new byte[] { (byte)(logInfoBytes.Length % 256), (byte)(logInfoBytes.Length / 256) };
                byte[] imageData = data.ToArray();
                // The length covers every section after the length field itself but not the
                // header. With 10 log bytes and 100 image bytes, it is 1 + 1 + 2 + 2 + 10 + 100 =
                // 116.
                byte[] parameterLength = ObjectFormatter.IntToBytes(function125.Length + retry.Length + timeout.Length + logInfoBytesNum.Length + logInfoBytes.Length + imageData.Length);
                result.AddRange(header.AsEnumerable());
                result.AddRange(parameterLength.AsEnumerable());
                result.AddRange(function125.AsEnumerable());
                result.AddRange(retry.AsEnumerable());
                result.AddRange(timeout.AsEnumerable());
                result.AddRange(logInfoBytesNum.AsEnumerable());
                result.AddRange(logInfoBytes.AsEnumerable());
                result.AddRange(imageData.AsEnumerable());

                return result.ToArray();
            }

            /// <summary>
            /// The parameter length is fixed at 3: one function byte plus the two seconds bytes.
            /// For 90 seconds, the last two bytes are 0x5A 0x00.
            /// </summary>
            public static byte[] BuildSetTimeout(int seconds)
            {
                var result = new List<byte>();

                byte[] header = new byte[] { 0x1b, 0x1d, 0x29, 0x20 };
                byte[] parameterLength = ObjectFormatter.IntToBytes(3);
                byte[] function49 = new byte[] { 0x31 };
                byte[] timeoutSec = { (byte)(seconds % 256), (byte)(seconds / 256) };
                result.AddRange(header.AsEnumerable());
                result.AddRange(parameterLength.AsEnumerable());
                result.AddRange(function49.AsEnumerable());
                result.AddRange(timeoutSec.AsEnumerable());
                return result.ToArray();
            }

            /// <summary>
            /// Same shape as BuildSetTimeout with a different function byte. The value is capped at
            /// 2000 before encoding, so 5000 is sent as 2000, which is 0xD0 0x07.
            /// </summary>
            public static byte[] BuildSetBuffer(int value)
            {
                var result = new List<byte>();

                byte[] header = new byte[] { 0x1b, 0x1d, 0x29, 0x20 };
                byte[] parameterLength = ObjectFormatter.IntToBytes(3);
                byte[] function50 = new byte[] { 0x32 };
                if (value > 2000)
                {
                    value = 2000;
                }
                byte[] timeoutSec = { (byte)(value % 256), (byte)(value / 256) };
                result.AddRange(header.AsEnumerable());
                result.AddRange(parameterLength.AsEnumerable());
                result.AddRange(function50.AsEnumerable());
                result.AddRange(timeoutSec.AsEnumerable());
                return result.ToArray();
            }

        }
    }

    internal class TextCommands
    {
        public TextCommands()
        {
        }

        public class TextFrames
        {
            /// <summary>
            /// The length field counts the text bytes plus one for the marker byte that precedes
            /// them, so "abc" gives a length of 4.
            /// </summary>
            public static byte[] BuildText(string text)
            {
                var textBytes = Encoding.UTF8.GetBytes(text);
                var length = textBytes.Length;
                var data = new List<byte> { 0x1B, 0x1D, 0x29, 0x23 };
                data.AddRange(ObjectFormatter.IntToBytes(length + 1));
                data.Add(0x30);
                data.AddRange(textBytes);
                return data.ToArray();
            }

            /// <summary>
            /// The fourth header byte is the QueryCommand value cast to a byte. A null or empty
            /// value yields a length of 1 and only the marker byte. TextResponseParser expects
            /// replies in this same header, length, marker and value layout.
            /// </summary>
            public static byte[] BuildSymbol(QueryCommand command, string value)
            {
                var result = new List<byte> { 0x1B, 0x1D, 0x29, (byte)command };

                if (string.IsNullOrEmpty(value))
                {
                    result.AddRange(ObjectFormatter.IntToBytes(1));
                    result.Add(0x31);
                }
                else
                {
                    var valueBytes = Encoding.UTF8.GetBytes(value);
                    result.AddRange(ObjectFormatter.IntToBytes(valueBytes.Length + 1));
                    result.Add(0x31);
                    result.AddRange(valueBytes);
                }

                return result.ToArray();
            }
        }
    }

    internal class CapabilityCommands
    {
        public CapabilityCommands()
        {
        }

        public class ModelFrames
        {
            public static byte[] BuildModelA()
            {
                return new byte[] { 0x1B, 0x1E, 0x42, 0x41 };
            }
        }
    }

    internal class SelectCommands
    {
        public SelectCommands()
        {
        }

        public class SelectFrames
        {
            public static byte[] BuildSelectA()
            {
                return new byte[] { 0x1B, 0x1E, 0x42, 0x31 };
            }

            public static byte[] BuildSelectB()
            {
                return new byte[] { 0x1B, 0x1D, 0x42, 0x32 };
            }

            public static byte[] BuildSelectC()
            {
                return new byte[] { 0x1B, 0x1D, 0x42, 0x33 };
            }
        }
    }

    internal class InitializeCommands
    {
        public InitializeCommands()
        {
        }

        public class InitializeFrame
        {
            public static byte[] BuildInitialize()
            {
                return new byte[] { 0x1B, 0x1D, 0x29, 0x49, 0x01, 0x00, 0x49 };
            }
        }
    }

    internal class SpoolCommands
    {
        /// <summary>
        /// These are the ASCII prefixes for the broadcast record. BuildBroadcast pads the broadcast
        /// name to 16 bytes, and the request prefix is joined to the version string.
        /// </summary>
        public static readonly string BroadcastPrefix = "STR_BCAST";
        public static readonly string ResponsePrefix = "RS";

        private static readonly string RequestPrefix = "RQ";

        /// <summary>
        /// The constructor is private, so the two static instances are the only ones with a version
        /// string. A default SpoolerVersion has a null Version, which the concatenation in
        /// BuildBroadcast turns into just the request prefix.
        /// </summary>
        public struct SpoolerVersion
        {
            readonly string text;

            private SpoolerVersion(string version)
            {
                text = version;
            }

            public readonly string Version
            {
                get { return text; }
            }

            public static readonly SpoolerVersion VersionOneZero = new SpoolerVersion("1.0.0");
            public static readonly SpoolerVersion VersionFourZero = new SpoolerVersion("4.0.0");
        }

        /// <summary>
        /// Produces a 28-byte record when both strings fit: a 16-byte name field, an 8-byte version
        /// field, then four fixed bytes.
        /// </summary>
        public static byte[] BuildBroadcast(SpoolerVersion spoolerVersion)
        {
            var data = new List<byte>();

            // broadcast name
            var name = BroadcastPrefix;
            data.AddRange(Encoding.ASCII.GetBytes(name));
            // Pads with zeros from the string length. "STR_BCAST" has 9 characters, so 7 zero
            // bytes follow it. A string at or over the width gets no padding and is not cut.
            for (var i = 0; i < 16 - name.Length; i++) { data.Add(0x00); }

            // version
            var version = RequestPrefix + spoolerVersion.Version;
            data.AddRange(Encoding.ASCII.GetBytes(version));
            // "RQ" plus "1.0.0" is 7 characters, so one zero byte fills the 8-byte field.
            for (var i = 0; i < 8 - version.Length; i++) { data.Add(0x00); }

            data.AddRange(new byte[] { 0x00, 0x1C, 0x64, 0x31 });

            return data.ToArray();
        }
    }

    internal class ModeCommands
    {
        public ModeCommands()
        {

        }

        public class PrintModeCommands
        {
            /// <summary>
            /// The enable and disable sequences differ only in their fourth byte.
            /// </summary>
            public static byte[] BuildEnable()
            {
                return new byte[] { 0x1b, 0x1d, 0x03, 0x03, 0x00, 0x00 };
            }

            public static byte[] BuildDisable()
            {
                return new byte[] { 0x1b, 0x1d, 0x03, 0x04, 0x00, 0x00 };
            }
        }

        public class DensityCommands
        {
            public static byte[] BuildDense()
            {
                return new byte[] { 0x1b, 0x1d, 0x03, 0x03, 0x00, 0x00 };
            }

            public static byte[] BuildLight()
            {
                return new byte[] { 0x1B, 0x1D, 0x03, 0x04, 0x00, 0x00 };
            }
        }

        public class FeedCommands
        {
            /// <summary>
            /// The two feed sequences differ only in their fourth byte.
            /// </summary>
            public static byte[] BuildFeedFast()
            {
                return new byte[] { 0x1B, 0x1C, 0x15, 0x05, 0x00, 0x00 };
            }

            public static byte[] BuildFeedSlow()
            {
                return new byte[] { 0x1B, 0x1C, 0x15, 0x06, 0x00, 0x00 };
            }
        }
    }

    internal class OptionCommands
    {
        public OptionCommands()
        {

        }

        public class JobCommands
        {
            public static byte[] BuildWakeup()
            {
                return new byte[] { 0x17 };
            }

            public static byte[] BuildEndJob()
            {
                return new byte[] { 0x1B, 0x1E, 0x45, 0x00 };
            }
        }

        public class OptionSelectors
        {
            /// <summary>
            /// The three option selectors differ only in their fourth byte (0x00, 0x01, 0x02).
            /// </summary>
            public static byte[] BuildOptionZero()
            {
                return new byte[] { 0x1B, 0x1D, 0x03, 0x00, 0x00, 0x00 };
            }

            public static byte[] BuildOptionOne()
            {
                return new byte[] { 0x1B, 0x1D, 0x03, 0x01, 0x00, 0x00 };
            }

            public static byte[] BuildOptionTwo()
            {
                return new byte[] { 0x1B, 0x1D, 0x03, 0x02, 0x00, 0x00 };
            }
        }
    }

    internal class CutCommands
    {
        public CutCommands()
        {

        }

        public class CutPatternCommand
        {
            public static byte[] BuildCutPattern()
            {
                return new byte[] { 0x1B, 0x23, 0x2A, 0x0A, 0x00 };
            }
        }

        public class PrefixCommands
        {
            public static byte[] BuildPrefix()
            {
                return new byte[] { 0x1B, 0x1D };
            }
        }
    }

    internal class RasterCommands
    {
        public RasterCommands()
        {

        }

        public class RasterHeader
        {
            public static byte[] BuildHeader()
            {
                return new byte[] { 0x1b, 0x2A, 0x72, 0x42 };
            }
        }
    }

    internal class MiscCommands
    {
        public MiscCommands()
        {

        }

        public class QueryCommands
        {
            public static byte[] BuildQuery()
            {
                return new byte[] { 0x1B, 0x06, 0x01 };
            }

            /// <summary>
            /// Packs the flags into the last byte, with first as bit 0 and second as bit 1. So
            /// (true, false) gives 0x01, (false, true) gives 0x02 and (true, true) gives 0x03.
            /// </summary>
            public static byte[] BuildSwitch(bool first, bool second)
            {
                byte pbm;
                if (!first && !second)
                {
                    pbm = 0x00;
                }
                else if (first && !second)
                {
                    pbm = 0x01;
                }
                else if (!first && second)
                {
                    pbm = 0x02;
                }
                else
                {
                    pbm = 0x03;
                }
                return new byte[] { 0x1B, 0x1E, 0x61, pbm };
            }

            public static byte[] BuildEnquire()
            {
                return new byte[] { 0x04 };
            }
        }

        public class BlankLineCommands
        {
            /// <summary>
            /// Returns 51 bytes: the single leading byte followed by 50 zero bytes.
            /// </summary>
            public static byte[] BuildBlankLines()
            {
                var bytes = new List<byte> { 0x032 };
                for (var i = 0; i < 50; i++)
                {
                    bytes.Add(0x00);
                }

                return bytes.ToArray();
            }
        }

        public class DrawerCutCommands
        {
            /// <summary>
            /// The parameter is passed through unchecked as the third byte. Passing 0x04 yields the
            /// same bytes as BuildStatusRequest.
            /// </summary>
            public static byte[] BuildDrawer(byte parameter)
            {
                return new byte[] { 0x10, 0x04, parameter };
            }

            /// <summary>
            /// The partial and full cut sequences differ only in their last byte.
            /// </summary>
            public static byte[] BuildCutPartial()
            {
                return new byte[] { 0x1D, 0x61, 0xFF };
            }

            public static byte[] BuildCutFull()
            {
                return new byte[] { 0x1D, 0x61, 0x00 };
            }
        }

        public class StatusCommands
        {
            /// <summary>
            /// This is a fixed three-byte request. StatusParser reads the reply to it from the
            /// first byte alone.
            /// </summary>
            public static byte[] BuildStatusRequest()
            {
                return new byte[] { 0x10, 0x04, 0x04 };
            }

            public static byte[] BuildVersionRequest()
            {
                return new byte[] { 0x1B, 0x76 };
            }
        }
    }
}
