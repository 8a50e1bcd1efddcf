/*
 * Builds a spool job command from a unique job id, job settings and app info, and parses the
 * printer's answer to it. ParseSettingsResult slides a start index forward until it meets a
 * four-byte header and then reads a four-byte data length. It checks for function code 0x30 and
 * takes a job id, a success flag and a result code from the data. JobId and ResultCode throw
 * VelvoRiaUnknownException when read before a successful parse, while IsSuccess stays false.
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
    internal class SettingsResultParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseSettingsResult(data, length);

        private readonly IReadOnlyList<byte> commandBytes;
        private int? jobId;
        private bool isSuccess = false;
        private int? resultCode;

        public IReadOnlyList<byte> CommandBytes => commandBytes;
        public int JobId
        {
            get
            {
                if (!jobId.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 23));
                    LogHelper.Create(this, 24).Log(() => LogHelper.Error(error));
                    throw error;
                }
                return jobId.Value;
            }

            protected set => jobId = value;
        }

        public bool IsSuccess { get => isSuccess; private set => isSuccess = value; }

        public int ResultCode
        {
            get
            {
                if (!resultCode.HasValue)
                {
                    VelvoRiaException error = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 45));
                    LogHelper.Create(this, 46).Log(() => LogHelper.Error(error));
                    throw error;
                }
                return resultCode.Value;
            }

            protected set => resultCode = value;
        }

        public SettingsResultParser(IEnumerable<byte> uniqueJobId, StarSpoolJobSettings jobSettings, StarSpoolJobSettingsAdditionalInfo appInfo)
        {
            this.commandBytes = SpoolJobCommands.SpoolJobFrames.BuildSpoolJob(uniqueJobId, jobSettings, appInfo);
        }
        
        public ParseResult2 ParseSettingsResult(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 8)
            {
                return new ParseResult2(ParseResult.Insufficient);
            }

            var startIndex = 0;
            var indexedBytes = bytes.ToArray();

            // The loop moves one byte at a time and ends only by returning: Insufficient once
            // fewer than four bytes remain from startIndex, or a result once a header matches.
            while (true)
            {
                if (byteCount < startIndex + 4)
                {
                    return new ParseResult2(ParseResult.Insufficient);
                }

                var header = new List<byte>(new ArraySegment<byte>(indexedBytes, startIndex, 4));

                if ((header[0] == 0x1B) && (header[1] == 0x1D) && (header[2] == 0x29) && (header[3] == 0x20))
                {
                    // A header with an incomplete length field or data returns Insufficient right
                    // away, so the caller can wait for more bytes.
                    if (byteCount < startIndex + 8)
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }

                    var fn32Data = indexedBytes.Skip(startIndex + 4).Take(4).ToArray().ToInt();

                    // The data needs five bytes: a function code, two job id bytes, a status byte
                    // and a result code.
                    if (fn32Data < 5)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    // The sum is taken as long so that a length near int.MaxValue cannot overflow
                    // into a negative total that would pass the check.
                    if (byteCount < ((long)fn32Data + startIndex + 8))
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }

                    var commandFn = new List<byte>(new ArraySegment<byte>(indexedBytes, startIndex + 8, fn32Data));

                    var functionCode = commandFn[0];
                    // Any function code other than 0x30 ends in Failure instead of resuming the
                    // scan.
                    if (functionCode != 0x30)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }
                    if (fn32Data < 5)
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }

                    IsSuccess = (commandFn[3] == 0x00);
                    ResultCode = commandFn[4];
                    // The job id is little-endian. Example: 0x34, 0x12 gives 52 + 18 * 256 = 4660.
                    JobId = commandFn[1] + commandFn[2] * 256;

                    return new ParseResult2(ParseResult.Success);
                }

                startIndex++;
            }
        }
    }
}
