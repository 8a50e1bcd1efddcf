using System.Collections.Generic;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
    /// <summary>
    /// A command and the parser of its reply, as CommandDispatcher sends and polls it.
    /// </summary>
    internal interface ParserBase
    {
        IReadOnlyList<byte> CommandBytes { get; }

        ParseResult2 Parse(IEnumerable<byte> data, int length);
    }

    /// <summary>
    /// Outcome of one parse: more bytes are needed, a reply was taken, or the bytes are not a
    /// valid reply. The parsers name the same three outcomes in their own words.
    /// </summary>
    internal enum ParseResult
    {
        Incomplete,
        Success,
        Failure,
        Insufficient = Incomplete,
        Continue = Incomplete,
        ContainsMoreData = Incomplete,
        Completed = Success,
        Invalid = Failure,
    }
}
