/*
 * Parses the reply to a text-built command that carries a mode setting. The parser finds a
 * four-byte header, reads a four-byte length after it, and takes an enabled flag and a setting
 * value from the data that follows. Until a successful parse, IsEnabled stays false and
 * SettingValue stays 255.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Util;
using System.Collections.Generic;
using System.Linq;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    internal class ModeSettingParser : ParserBase
    {
        ParseResult2 ParserBase.Parse(IEnumerable<byte> data, int length) => ParseModeSetting(data, length);

        private readonly IReadOnlyList<byte> commandBytes;
        private bool isEnabled = false;
        private int settingValue = 255;
        public IReadOnlyList<byte> CommandBytes => commandBytes;
        public bool IsEnabled { get => isEnabled; private set => isEnabled = value; }
        public int SettingValue { get => settingValue; private set => settingValue = value; }

        public ModeSettingParser(string commandText)
        {
            this.commandBytes = TextCommands.TextFrames.BuildText(commandText).ToList();
        }

        public ParseResult2 ParseModeSetting(IEnumerable<byte> bytes, int byteCount)
        {
            if (byteCount < 8)
            {
                return new ParseResult2(ParseResult.Insufficient);
            }


            var list = bytes.ToArray();
            for (var i = 0; i <= byteCount - 8; i++)
            {
                if ((list[i] == 0x1B) && (list[i + 1] == 0x1D) && (list[i + 2] == 0x29) && (list[i + 3] == 0x23))
                {
                    // The length field counts the data bytes after the eight header and length
                    // bytes; if they have not all arrived, the method returns Insufficient at once
                    // instead of searching further.
                    var headerInformation = list.Skip(i + 4).Take(4).ToArray().ToInt();
                    if (byteCount < i + 8 + headerInformation)
                    {
                        return new ParseResult2(ParseResult.Insufficient);
                    }
                    var fn35 = list.Skip(i + 8).Take(headerInformation).ToArray();
                    // The data needs at least three bytes and a leading 0x30; a zero in the second
                    // byte means enabled.
                    if ((fn35.Length <= 2) || (fn35[0] != 0x30))
                    {
                        return new ParseResult2(ParseResult.Failure);
                    }
                    IsEnabled = fn35[1] == 0x00;
                    SettingValue = fn35[2];
                    return new ParseResult2(ParseResult.Success);
                }
            }
            return new ParseResult2(ParseResult.Insufficient);
        }

    }
}
