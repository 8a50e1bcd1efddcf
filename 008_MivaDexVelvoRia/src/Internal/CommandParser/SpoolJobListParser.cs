/*
 * Builds a command from a job id and parses the printer's list of jobs in its spool queue.
 * ParseSpoolJobList scans for a four-byte header, reads a four-byte data length and requires
 * function code 0x32. It then reads the job count and queue state and walks the variable-length
 * job entries, adding a StarSpoolJobStatus for each one to Jobs.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Spooler;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Spooler;
using System.Collections.Generic;
using System.Linq;
using System;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class SpoolJobListParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseSpoolJobList(data, length);

        private readonly IReadOnlyList<byte> commandBytes;
        private bool isQueueActive = false;
        private int jobCount = 0;
        /// <summary>
        /// This class only adds to the list and never clears it, so a second parse on the same
        /// instance appends after the entries of the first.
        /// </summary>
        private List<StarSpoolJobStatus> jobs = new List<StarSpoolJobStatus>();

        public IReadOnlyList<byte> CommandBytes => commandBytes;
        public bool IsQueueActive { get => isQueueActive; private set => isQueueActive = value; }
        public int JobCount { get => jobCount; private set => jobCount = value; }
        public List<StarSpoolJobStatus> Jobs { get => jobs; private set => jobs = value; }

        public SpoolJobListParser(int jobId)
        {
            this.commandBytes = SpoolJobCommands.SpoolJobFrames.BuildSetBuffer(jobId);
        }

        /// <summary>
        /// Extract data from printer about jobs in spool queue
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="byteCount"></param>
        /// <returns></returns>
        public ParseResult2 ParseSpoolJobList(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 8)
            {
                return new ParseResult2(ParseResult.Insufficient);
            }

            var startIndex = 0;
            var indexedBytes = bytes.ToArray();

            while (true)
            {
                // The start index advances one byte per pass; the loop ends only with a return,
                // which is Insufficient once fewer than four bytes remain.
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

                    if (fn32Data < 4)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // The long cast stops a large length from wrapping the sum to a negative
                    // number.
                    if (byteCount < ((long)fn32Data + startIndex + 8))
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }

                    var commandFn = new List<byte>(new ArraySegment<byte>(indexedBytes, startIndex + 8, fn32Data));

                    var functionCode = commandFn[0];
                    if (functionCode != 0x32)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // Data bytes 1 and 2 hold the job count in little-endian order, and byte 3 is
                    // zero when the queue is active. Both are stored before any entry is read, so
                    // they stay set even if a later entry fails.
                    JobCount = (commandFn[1] + commandFn[2] * 256);

                    if (commandFn[3] == 0x00)
                    {
                        IsQueueActive = true;
                    }
                    else
                    {
                        IsQueueActive = false;
                    }

                    // if there is no more jobs in queue
                    if (JobCount == 0)
                    {
                        return new ParseResult2(ParseResult.Success);
                    }

                    var noOfJobCount = 0;
                    // Entries start after the four-byte data head. Each entry has a 13-byte fixed
                    // part of job id (2), state (1), elapsed time (4), interface (1), response
                    // flag (1), reduce value (2) and note length (2), followed by the note.
                    var dataOffset = 4;

                    while (noOfJobCount < JobCount)
                    {
                        if (commandFn.Count < dataOffset + 13)
                        {
                            return new ParseResult2(ParseResult.Failure);
                        }

                        var item = new StarSpoolJobStatus();

                        item.JobId = commandFn[dataOffset] + (commandFn[dataOffset + 1] * 256);
                        item.JobState = SpoolJobConverter.ToSpoolJobState(commandFn[dataOffset + 2]);
                        item.ElapsedTime = commandFn.Skip(dataOffset + 3).Take(4).ToArray().ToInt();
                        item.JobReceivedInterface = SpoolJobConverter.ToReceivedInterface(commandFn[dataOffset + 7]);

                        var responseBit = (commandFn[dataOffset + 8] == 0x01) ? true : false;
                        var reduceBit = commandFn[dataOffset + 9] + (commandFn[dataOffset + 10] * 256);
                        var dataLength = commandFn[dataOffset + 11] + (commandFn[dataOffset + 12] * 256);

                        // A note that runs past the data ends in Failure, but jobs already added
                        // during this call remain in Jobs.
                        if (commandFn.Count < dataOffset + 13 + dataLength)
                        {
                            return new ParseResult2(ParseResult.Failure);
                        }

                        var noteData = commandFn.GetRange(dataOffset + 13, dataLength);

                        var additionalInfo = StarSpoolJobSettingsAdditionalInfo.FromJson(System.Text.Encoding.UTF8.GetString(noteData.ToArray()));

                        var jobSettings = new StarSpoolJobSettings(responseBit, reduceBit, additionalInfo.Note);
                        item.JobSettings = jobSettings;
                        item.AppInfo = additionalInfo.AppInfo;
                        item.HostModel = additionalInfo.HostModel;
                        item.HostOS = additionalInfo.HostOS;
                        item.HostIpAddress = additionalInfo.HostIP;

                        Jobs.Add(item);

                        noOfJobCount++;
                        // Example: an entry at offset 4 with a 10-byte note has its note at bytes
                        // 17 to 26, and the next entry starts at 4 + 10 + 13 = 27.
                        dataOffset = dataOffset + dataLength + 13;
                    }

                    return new ParseResult2(ParseResult.Success);
                }

                startIndex++;
            }
        }

    }
}
