/*
 * Looks for an eight-byte counter frame in received bytes and keeps the counter byte it carries,
 * which EtbStatusParser reads through EtbCounter.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
	internal class EtbCounterParser : ParserBase
	{
		private readonly IReadOnlyList<byte> commandBytes = OptionCommands.OptionSelectors.BuildOptionZero().ToList<byte>();

		/// <summary>
		/// -1 marks a counter not yet parsed; a real counter is one byte, 0 to 255, so it can never
		/// equal the marker.
		/// </summary>
		private int etbCounter = -1;

		public IReadOnlyList<byte> CommandBytes
		{
			get
			{
				return this.commandBytes;
			}
		}

		public int EtbCounter
        {
			get {
				if (this.etbCounter == -1)
				{
					VelvoRiaUnknownException ex = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 21));
					LogHelper.Create(this, 22).Log(() => LogHelper.Error(ex));
					throw ex;
				}
				return this.etbCounter;
			}
			private set {
				this.etbCounter = value;
			}
		}
		
		public ParseResult2 Parse(IEnumerable<byte> data, int length)
		{
			if (length < 8)
			{
				return new ParseResult2(ParseResult.Incomplete);
			}
			byte[] array = data.ToArray<byte>();
			// The frame is bytes 27, 29, 3, then 0 or 1, then 0, 0, the counter and 0; only the
			// first match is taken, and its range is returned so the caller can cut it out.
			for (int i = 0; i <= length - 8; i++)
			{
				if (array[i] == 27 && array[i + 1] == 29 && array[i + 2] == 3 && (array[i + 3] == 0 || array[i + 3] == 1) && array[i + 4] == 0 && array[i + 5] == 0 && array[i + 7] == 0)
				{
					this.EtbCounter = array[i + 6];
					return new ParseResult2(ParseResult.Success, new ByteRange(i, 8));
				}
			}
			return new ParseResult2(ParseResult.Incomplete);
		}
	}
}
