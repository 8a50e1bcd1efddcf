/*
 * Pairs a parse outcome with the range of received bytes it consumed.
 */
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.Internal.Log;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
	class ParseResult2
	{
		readonly ParseResult resultStatus;
		readonly ByteRange cuttedRange;

		public ParseResult ReturnCode => resultStatus;

		public ByteRange Range => cuttedRange;

		public ParseResult2(ParseResult resultStatus, ByteRange cuttedRange)
		{
			this.resultStatus = resultStatus;
			this.cuttedRange = cuttedRange;
		}

		/// <summary>
		/// Continue and Failure results use this constructor: they consume nothing, so the range is
		/// the empty 0, 0.
		/// </summary>
		public ParseResult2(ParseResult resultStatus)
			: this(resultStatus, new ByteRange(0, 0))
		{}
	}
}
