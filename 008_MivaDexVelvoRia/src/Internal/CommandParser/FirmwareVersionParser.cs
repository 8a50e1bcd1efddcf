/*
 * Finds a firmware name in a printer response and turns it into model detection results. Parse
 * scans for a three-byte marker, then for a 0x0A, 0x00 pair that ends the name. It decodes the
 * bytes between them as ASCII, asks PrinterModelProfile for the model, and keeps the text after
 * "Ver". On success it stores Information and ModelName and reports the consumed byte range.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Command = MivaDex.VelvoRia.Internal.Command;
using PrinterSpec = MivaDex.VelvoRia.Internal.PrinterSpec;
using NoEncryption = MivaDex.VelvoRia.Internal.NoEncryption;
using Util = MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class FirmwareVersionParser : ModelDetectionParser
    {
        private readonly IReadOnlyList<byte> commandBytes = Command.CutCommands.PrefixCommands.BuildPrefix().ToList();
        private static readonly string VersionSeparator = "Ver";

        public override IReadOnlyList<byte> CommandBytes => this.commandBytes;

        public override ParseResult2 Parse(IEnumerable<byte> bytes, int byteCount)
        {
            // Five bytes is the least the scan below can work with; fewer means more data must
            // arrive.
            if (byteCount < 5) return new ParseResult2(ParseResult.Insufficient);

            var bytesArray = bytes.ToArray();

            string firmwareName = null;
            var startIndex = 0;
            var endIndex = 0;

            // A marker without a terminator leaves firmwareName null, so the outer loop goes on to
            // the next start position.
            for (var i = 0; i <= byteCount - 5; i++)
            {
                if ((bytesArray[i] == 0x53) && (bytesArray[i + 1] == 0x4D) && (bytesArray[i + 2] == 0x2D))
                {
                    startIndex = i;
                    for (var j = startIndex + 3; j < byteCount; j++)
                    {
                        if ((bytesArray[j - 1] != 0x0a) || (bytesArray[j] != 0x00))
                            continue;
                        // The name ends two bytes before j, which leaves out the 0x0A and 0x00.
                        // Example: a marker at 0, 0x0A at 10 and 0x00 at 11 give endIndex 9, a
                        // ten-byte name, and a range length of 9 - 0 + 3 = 12 that reaches the
                        // 0x00.
                        endIndex = j - 2;
                        var slicedBytes = bytesArray.Skip(startIndex).Take(endIndex - startIndex + 1).ToArray();
                        firmwareName = System.Text.Encoding.ASCII.GetString(slicedBytes);
                        break;
                    }
                }
                if (!(firmwareName is null))
                    break;
            }
            if (firmwareName is null) return new ParseResult2(ParseResult.Insufficient);

            NoEncryption.ModelDetectionInformation information = PrinterSpec.PrinterModelProfile
                .DetectModelWithFirmwareName(firmwareName);
            string info = null;
            // The name must contain the separator exactly once; zero or several occurrences leave
            // info null and end in Failure.
            var str = firmwareName.Split(new[] { VersionSeparator }, StringSplitOptions.None);
            if (str.Length == 2)
            {
                info = str[1];
            }
            if ((information.Model == StarPrinterModel.Unknown) || (info is null)) return new ParseResult2(ParseResult.Failure);
            this.Information = information;
            this.ModelName = info;
            return new ParseResult2(ParseResult.Success, 
                new Util.ByteRange(startIndex, endIndex - startIndex + 3));
        }
    }
}
