/*
 * Builds a command from a job id and parses the spool job event frame the printer sends back.
 * ParseSpoolJobEvent scans for the same four-byte header as the other spool parsers, reads the
 * four-byte data length, requires function code 0x31, and takes an event type from the fourth data
 * byte. For an added job, it decodes a StarSpoolJobStatus into CurrentJob, turning a UTF-8 JSON
 * note into settings and host details. IsEventValid and IsJobAdded report the event type, and
 * CurrentJob throws VelvoRiaUnknownException until a job has been decoded.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Spooler;
using MivaDex.VelvoRia.Internal.Spooler;
using MivaDex.VelvoRia.Internal.Log;
using System.Collections.Generic;
using System;
using System.Linq;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class SpoolJobEventParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseSpoolJobEvent(data, length);

        private readonly IReadOnlyList<byte> commandBytes;
        private bool isEventValid = false;
        private bool isJobAdded = false;
        private StarSpoolJobStatus currentJob = null;
        public IReadOnlyList<byte> CommandBytes => commandBytes;
        public bool IsEventValid { get => isEventValid; private set => isEventValid = value; }
        public bool IsJobAdded { get => isJobAdded; private set => isJobAdded = value; }

        public StarSpoolJobStatus CurrentJob
        {
            get
            {
                if (currentJob == null)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 27));
                    LogHelper.Create(this, 28).Log(() => LogHelper.Error(error));
                    throw error;
                }
                return currentJob;
            }

            protected set => currentJob = value;
        }

        public SpoolJobEventParser(int jobId)
        {
            this.commandBytes = SpoolJobCommands.SpoolJobFrames.BuildSetTimeout(jobId);
        }

        public ParseResult2 ParseSpoolJobEvent(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 8)
            {
                return new ParseResult2(ParseResult.Insufficient);
            }

            var startIndex = 0;
            var indexedBytes = bytes.ToArray();

            while (true)
            {
                // The scan shifts one byte per pass and stops only with a return, giving
                // Insufficient when fewer than four bytes are left.
                if (byteCount < startIndex + 4)
                {
                    return new ParseResult2(ParseResult.Insufficient);
                }

                var header = new List<byte>(new ArraySegment<byte>(indexedBytes, startIndex, 4));

                if ((header[0] == 0x1B) && (header[1] == 0x1D) && (header[2] == 0x29) && (header[3] == 0x20))
                {
                    if (byteCount < startIndex + 8)
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }

                    var fn32Data = indexedBytes.Skip(startIndex + 4).Take(4).ToArray().ToInt();

                    // Four data bytes are the least needed to read the function code, job id and
                    // event type.
                    if (fn32Data < 4)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // Widening to long keeps a huge length from overflowing the sum.
                    if (byteCount < ((long)fn32Data + startIndex + 8))
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }

                    var commandFn = new List<byte>(new ArraySegment<byte>(indexedBytes, startIndex + 8, fn32Data));

                    var functionCode = commandFn[0];
                    if (functionCode != 0x31)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // Event type 0x00 is an added job, 0x01 is a valid event without a job, and
                    // anything else is an invalid event. All three return Success, so callers must
                    // read the flags.
                    if (commandFn[3] == 0x00)
                    {
                        // The fixed part is 15 bytes, and the note length in bytes 13 and 14 is
                        // little-endian. Example: 0x20, 0x01 means 32 + 256 = 288 note bytes, so
                        // at least 303 data bytes are needed.
                        if ((commandFn.Count < 15) || (commandFn.Count < 15 + commandFn[13] + commandFn[14] * 256))
                        {
                            return new ParseResult2(ParseResult.Failure);
                        }

                        IsJobAdded = true;
                        IsEventValid = true;

                        var item = new StarSpoolJobStatus();

                        item.JobId = commandFn[1] + commandFn[2] * 256;
                        item.JobState = SpoolJobConverter.ToSpoolJobState(commandFn[4]);
                        // Bytes 5 to 8 hold the elapsed time, converted by ToInt.
                        item.ElapsedTime = commandFn.Skip(5).Take(4).ToArray().ToInt();
                        item.JobReceivedInterface = SpoolJobConverter.ToReceivedInterface(commandFn[9]);

                        var responseBit = (commandFn[10] == 0x01) ? true : false;
                        var reduceBit = commandFn[11] + commandFn[12] * 256;
                        var dataLength = commandFn[13] + commandFn[14] * 256;

                        var noteData = commandFn.GetRange(15, dataLength);

                        // The note bytes are UTF-8 JSON; FromJson splits them into the note kept
                        // in the settings and the app and host fields copied below.
                        var additionalInfo = StarSpoolJobSettingsAdditionalInfo.FromJson(System.Text.Encoding.UTF8.GetString(noteData.ToArray()));

                        var jobSettings = new StarSpoolJobSettings(responseBit, reduceBit, additionalInfo.Note);
                        item.JobSettings = jobSettings;
                        item.AppInfo = additionalInfo.AppInfo;
                        item.HostModel = additionalInfo.HostModel;
                        item.HostOS = additionalInfo.HostOS;
                        item.HostIpAddress = additionalInfo.HostIP;

                        CurrentJob = item;
                    }
                    else if(commandFn[3] == 0x01)
                    {
                        // CurrentJob is not touched here, so it keeps any job from an earlier call
                        // or stays null.
                        IsJobAdded = false;
                        IsEventValid = true;
                    }
                    else
                    {
                        IsJobAdded = false;
                        IsEventValid = false;
                    }

                    return new ParseResult2(ParseResult.Success);
                }

                startIndex++;
            }
        }
    }
}
