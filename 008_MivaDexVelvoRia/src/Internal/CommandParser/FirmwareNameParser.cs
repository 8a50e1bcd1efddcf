/*
 * Finds a marker-delimited text in the reply to the cut-pattern command, detects the printer model
 * from it and extracts the firmware name. Both are stored through the inherited Information and
 * ModelName, and the consumed range runs from the marker to the terminating zero byte.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
	class FirmwareNameParser : ModelDetectionParser
	{
		const string STAR_PRNT_SPEC_MODEL_OPEN_TAG = "Ver";
		readonly IReadOnlyList<byte> sendingCommands = CutCommands.CutPatternCommand.BuildCutPattern().ToList();

		public override IReadOnlyList<byte> CommandBytes => sendingCommands;

		public override ParseResult2 Parse(IEnumerable<byte> receivedBytes, int count)
		{
			if (count < 6) return new ParseResult2(ParseResult.Continue);

			var readArray = receivedBytes.ToArray();

			string serialNumber = null;
			int serialNumberStarPoint = 0;
			int serialNumberEndPoint = 0;

			// Scans for the four-byte start marker; the text begins right after it.
			for (var i = 0; i <= count - 6; i++)
			{
				if (readArray[i]     == 0x1b &&
				    readArray[i + 1] == 0x23 &&
				    readArray[i + 2] == 0x2a &&
				    readArray[i + 3] == 0x2c)
				{
					serialNumberStarPoint = i + 4;

					// The text ends two bytes before the first 0x00 that follows a 0x0a. If no
					// such pair has arrived yet, the scan moves on to later markers and ends in
					// Continue.
					for (var j = serialNumberStarPoint; j < count; j++)
					{
						if (readArray[j - 1] == 0x0a && readArray[j] == 0x00)
						{
							serialNumberEndPoint = j - 2;

							var asciiData = readArray.Skip(serialNumberStarPoint)
								.Take(serialNumberEndPoint - serialNumberStarPoint + 1)
								.ToArray();

							serialNumber = System.Text.Encoding.ASCII.GetString(asciiData);
							break;
						}
					}
				}
				if (serialNumber != null)
					break;
			}
			if (serialNumber == null) return new ParseResult2(ParseResult.Continue);

			var detection = PrinterModelProfile.DetectModelWithFirmwareName(serialNumber);

			string firmwareName = null;
			if (detection.Model == StarPrinterModel.SP700)
			{
				// Drops the first two characters, then at most one of the listed prefixes: the
				// first one that matches.
				firmwareName = serialNumber.Substring(2);
				var backupNames = new [] { "J1", "T1", "KR" };
				foreach (var backupName in backupNames)
				{
					if (firmwareName.StartsWith(backupName))
					{
						firmwareName = firmwareName.Substring(backupName.Length);
						break;
					}
				}
			}
			else
			{
				// The name is whatever follows "Ver"; a text with no "Ver", or with more than one,
				// leaves the name null and leads to Failure.
				var idx = serialNumber.Split(new [] {STAR_PRNT_SPEC_MODEL_OPEN_TAG}, System.StringSplitOptions.None);
				if (idx.Length == 2) firmwareName = idx[1];
			}

			if (detection.Model == StarPrinterModel.Unknown || firmwareName == null)
				return new ParseResult2(ParseResult.Failure);

			Information = detection;
			ModelName = firmwareName;

			// The range starts at the marker and spans endPoint - markerStart + 3 bytes, ending on
			// the terminating 0x00.
			return new ParseResult2(ParseResult.Success, new ByteRange(serialNumberStarPoint - 4, serialNumberEndPoint - (serialNumberStarPoint - 4) + 3));
            }

		public FirmwareNameParser(){}
	}
}
