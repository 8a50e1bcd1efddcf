// Stand-in for the maker's MivaDex.StarCommandManager.CommandParser.StarFirmwareInformationParser.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MivaDex.StarCommandManager.CommandParser
{
    /// <summary>Firmware query ESC # * LF NUL; the reply is "&lt;model&gt; Ver&lt;version&gt;" LF NUL.</summary>
    public class StarFirmwareInformationParser : CommandParser
    {
        protected override byte[] Command
        {
            get { return new byte[] { 0x1b, 0x23, 0x2a, 0x0a, 0x00 }; }
        }

        protected override bool Parse(List<byte> reply)
        {
            int end = reply.Count;
            if (end < 2 || reply[end - 2] != 0x0a || reply[end - 1] != 0x00) { return false; }
            if (Encoding.ASCII.GetString(reply.ToArray()).IndexOf(" Ver") < 0)
            {
                throw new InvalidDataException("Not a firmware information reply.");
            }
            return true;
        }
    }
}
