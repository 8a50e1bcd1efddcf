/*
 * Decodes a variable-length status frame whose header byte encodes its own length, optionally
 * followed by a length-prefixed block that carries a payload. Parse slides a start offset across
 * the received bytes and calls ParseFrame at each one. ParseFrame validates the header, waits for
 * enough bytes, extracts the payload and fills Status through Convert. The frameOffset field
 * carries the offset from Parse into ParseFrame, so the reported range includes skipped bytes.
 */
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterSpec;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.CommandParser
{
	abstract class EmulationStatusParser : ParserBase
	{
		IReadOnlyList<byte> ParserBase.CommandBytes => RequestBytes;

		/// <summary>
		/// When true, Parse returns whatever offset zero yields, Failure included, instead of
		/// searching further.
		/// </summary>
		protected abstract bool StopAtFirstFrame { get; }

		IReadOnlyList<byte> sendCommands = System.Array.Empty<byte>().ToList();

		public IReadOnlyList<byte> RequestBytes
		{
			get => sendCommands;
			set => sendCommands = value;
		}

		StarPrinterStatus status;

		public StarPrinterStatus Status
		{
			get
			{
				if (status == null)
				{
					var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(EmulationStatusParser), 27));
					LogHelper.Create(typeof(EmulationStatusParser), 28).Log(() => LogHelper.Error(exception));
					throw exception;
				}

				return status;
			}

			private set => status = value;
		}

		/// <summary>
		/// Stays null until a frame is parsed. A frame without a block sets it to an empty array
		/// only when it is still null, so an earlier payload is kept.
		/// </summary>
		byte[] payload;

		public byte[] Payload
		{
			get
			{
				if (payload == null)
				{
					var exception = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(EmulationStatusParser), 47));
					LogHelper.Create(typeof(EmulationStatusParser), 48).Log(() => LogHelper.Error(exception));
					throw exception;
				}

				return payload;
			}

			set => payload = value;
		}

		readonly StarPrinterEmulation emulation;

		int frameOffset;

		protected EmulationStatusParser(StarPrinterEmulation emulation)
		{
			this.emulation = emulation;
		}

		public ParseResult2 Parse(IEnumerable<byte> receivedBytes, int count)
		{
			// The bound is inclusive, so the last pass gives ParseFrame an empty slice, which
			// returns Continue. In search mode, Parse therefore ends in Continue when no offset
			// yields a frame.
			for (var i = 0; i <= count; i++)
			{
				var elemsToParse = receivedBytes.Skip(i).Take(count - i).ToArray ();
				frameOffset = i;
				var result = ParseFrame(elemsToParse, elemsToParse.Length);

				// Indices inside ParseFrame are relative to the slice, not to the full buffer.
				if (StopAtFirstFrame || result.ReturnCode != ParseResult.Failure) return result;
			}

			return new ParseResult2(ParseResult.Continue);
		}

		private ParseResult2 ParseFrame(IEnumerable<byte> receivedBytes, int count)
		{
			if (count == 0) return new ParseResult2(ParseResult.Continue);

			var readArray = receivedBytes.ToArray();

			// A byte that fails Validate fails this offset, which in search mode moves Parse on to
			// the next offset.
			if (!Validate(readArray[0])) return new ParseResult2(ParseResult.Failure);

			// Example: the header 0x2F has bits 5, 3, 2 and 1 set, giving 8 + 4 + 2 + 1 = 15 frame
			// bytes, header included.
			var size = Size(readArray[0]);

			if (count < size) return new ParseResult2(ParseResult.Continue);

			// When this bit of the second frame byte is set, a two-byte block length follows right
			// after the frame.
			var hasPayload = readArray[1].HasFlag(ResponseConstants.Dc8);
			var overheadSize = size;
			if (hasPayload)
			{
				if (count < (size + 2))
					return new ParseResult2(ParseResult.Continue);
				// The bytes are reversed before BitConverter, so on a little-endian host they read
				// high byte first: 0x00 0x20 gives 32.
				var blockLength = System.BitConverter.ToInt16(receivedBytes.Skip(size).Take(2).Reverse().ToArray(), 0);
				overheadSize = size + 2 + blockLength;
				// A zero length means no block bytes follow, and no payload is taken here.
				if (blockLength != 0)
				{
					var blockEnd = size + 2 + blockLength;
					if (count < blockEnd)
						return new ParseResult2(ParseResult.Continue);
					var markerIndex = -1;
					// Searches the block for the byte pair 0x3a 0x42, starting one byte past the
					// block's first byte; the bound keeps i + 1 inside the block.
					for (var i = size + 3; i < blockEnd - 1; i++)
					{
						if (readArray[i] == 0x3a && readArray[i + 1] == 0x42)
						{
							// markerIndex points at the second marker byte, so the payload length
							// sits at markerIndex + 1 and the payload starts at markerIndex + 3.
							markerIndex = i + 1;
							break;
						}
					}
					if (markerIndex == -1)
						return new ParseResult2(ParseResult.Failure);
					// Read high byte first like the block length. Take stops at the end of the
					// buffer, so a length beyond the received bytes gives a shorter payload.
					var payloadLength = System.BitConverter.ToInt16(receivedBytes.Skip(markerIndex + 1).Take(2).Reverse().ToArray(), 0);
					Payload = receivedBytes.Skip(markerIndex + 3).Take(payloadLength).ToArray();
				}
			}

			Status = Convert(size, readArray);

			// After this, the Payload getter returns instead of throwing.
			if (payload == null)
			{
				Payload = System.Array.Empty<byte>();
			}

			// The range consumed is any skipped leading bytes and the frame plus, when present,
			// the 2 length bytes and the block.
			return new ParseResult2(ParseResult.Success, new ByteRange(0, frameOffset + overheadSize));
		}

		/// <summary>
		/// A header needs Dc1 set and both Dc5 and Dc8 clear; these checks let the offset search
		/// pass over bytes that are not headers.
		/// </summary>
		bool Validate(byte value)
		{
			return  value.HasFlag(ResponseConstants.Dc1) &&
			       !value.HasFlag(ResponseConstants.Dc5) &&
			       !value.HasFlag(ResponseConstants.Dc8);
		}

		/// <summary>
		/// Bits 6 and 5 map to 16 and 8, and bits 3, 2 and 1 map to 4, 2 and 1, so the size runs
		/// from 0 to 31; bits 0, 4 and 7 are ignored.
		/// </summary>
		int Size(byte value)
		{
			return ((value & (1 << 6)) >> 2) +
			       ((value & (1 << 5)) >> 2) +
			       ((value & (1 << 3)) >> 1) +
			       ((value & (1 << 2)) >> 1) +
			       ((value & (1 << 1)) >> 1);
		}

		StarPrinterStatus Convert(int size, byte[] bytes)
		{
			var status = new StarPrinterStatus();

			// Same packing without bit 6, so the version runs from 0 to 15.
			status.DetailInternal.Version = ((bytes[1] & (1 << 5)) >> 2) +
			                                ((bytes[1] & (1 << 3)) >> 1) +
			                                ((bytes[1] & (1 << 2)) >> 1) +
			                                ((bytes[1] & (1 << 1)) >> 1);
			// Each block below runs only when the frame is long enough to hold the byte it reads,
			// so short frames leave the later fields at their defaults; frame byte 8 is never
			// read.
			if (3 <= size)
			{                   
				status.CoverOpen              = bytes[2].HasFlag(ResponseConstants.Dc6);
				status.HasError               = bytes[2].HasFlag(ResponseConstants.Dc4);
				status.DrawerOpenCloseSignal  = bytes[2].HasFlag(ResponseConstants.Dc3);
			}           
			if (4 <= size)
			{
				status.DetailInternal.PrintHeadOverTemperature = bytes[3].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.UnrecoverableError       = bytes[3].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.CutterError              = bytes[3].HasFlag(ResponseConstants.Dc4);
                
				// Under StarGraphic the thermistor error is read from a different bit than under
				// the other emulations.
				if (emulation == StarPrinterEmulation.StarGraphic)
				{
					status.DetailInternal.PrintHeadThermistorError = bytes[3].HasFlag(ResponseConstants.Dc3);
				}                
				else
				{
					status.DetailInternal.PrintHeadThermistorError = bytes[3].HasFlag(ResponseConstants.Dc2);
				}
			}
			if (5 <= size)
			{
				status.DetailInternal.ReceiveBufferOverflow = bytes[4].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.PaperSeparatorError = bytes[4].HasFlag(ResponseConstants.Dc4);
				status.DetailInternal.PaperJamError = bytes[4].HasFlag(ResponseConstants.Dc3);
				status.DetailInternal.VoltageError = bytes[4].HasFlag(ResponseConstants.Dc2);
			}
			if (6 <= size)
			{
				status.DetailInternal.RollPositionError = bytes[5].HasFlag(ResponseConstants.Dc6);
				status.PaperEmpty = bytes[5].HasFlag(ResponseConstants.Dc4);
				status.PaperNearEmpty = bytes[5].HasFlag(ResponseConstants.Dc3) || bytes[5].HasFlag(ResponseConstants.Dc2);
			}
			if (7 <= size)
			{
				status.DetailInternal.PaperPresent = bytes[6].HasFlag(ResponseConstants.Dc2);
			}
			if (8 <= size)
			{
				// Packed the same way as the frame size, from 0 to 31.
				status.DetailInternal.EtbCounter = ((bytes[7] & (1 << 6)) >> 2) +
				                                   ((bytes[7] & (1 << 5)) >> 2) +
				                                   ((bytes[7] & (1 << 3)) >> 1) +
				                                   ((bytes[7] & (1 << 2)) >> 1) +
				                                   ((bytes[7] & (1 << 1)) >> 1);
			}
			if (10 <= size)
			{
				status.DetailInternal.BoardOverTemperature = bytes[9].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.DrawerOpenError      = bytes[9].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.FlashAccessError     = bytes[9].HasFlag(ResponseConstants.Dc4);
				status.DetailInternal.EepromAccessError    = bytes[9].HasFlag(ResponseConstants.Dc3);
				status.DetailInternal.SramAccessError      = bytes[9].HasFlag(ResponseConstants.Dc2);
			}
			if (11 <= size)
			{
				status.DetailInternal.BoardThermistorError    = bytes[10].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.SensorAdjustmentError   = bytes[10].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.PrintUnitOpen           = bytes[10].HasFlag(ResponseConstants.Dc4);
			}
			if (12 <= size)
			{
				status.DetailInternal.ConnectedInterface = ((bytes[11] & (1 << 6)) >> 2) +
				                                           ((bytes[11] & (1 << 5)) >> 2) +
				                                           ((bytes[11] & (1 << 3)) >> 1) +
				                                           ((bytes[11] & (1 << 2)) >> 1) +
				                                           ((bytes[11] & (1 << 1)) >> 1);
			}
			if (13 <= size)
			{
				// Bit 6 becomes 0 or 1 and is cast to DrawerOpenedMethod; bit 3 gives drawer 2 the
				// same way. A set ready bit means not ready.
				status.DetailInternal.Drawer1OpenedMethod    = (DrawerOpenedMethod)((bytes[12] & (1 << 6)) >> 6);
				status.DetailInternal.Drawer1OpenCloseSignal = bytes[12].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.Drawer2OpenedMethod    = (DrawerOpenedMethod)((bytes[12] & (1 << 3)) >> 3);
				status.DetailInternal.Drawer2OpenCloseSignal = bytes[12].HasFlag(ResponseConstants.Dc3);
				status.DetailInternal.ExternalDevice12Ready  = !bytes[12].HasFlag(ResponseConstants.Dc2);
			}
			if (14 <= size)
			{
				status.DetailInternal.Drawer3OpenedMethod    = (DrawerOpenedMethod)((bytes[13] & (1 << 6)) >> 6);
				status.DetailInternal.Drawer3OpenCloseSignal = bytes[13].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.Drawer4OpenedMethod    = (DrawerOpenedMethod)((bytes[13] & (1 << 3)) >> 3);
				status.DetailInternal.Drawer4OpenCloseSignal = bytes[13].HasFlag(ResponseConstants.Dc3);
				status.DetailInternal.ExternalDevice34Ready  = !bytes[13].HasFlag(ResponseConstants.Dc2);
			}
			if (15 <= size)
			{
				status.DetailInternal.ExternalDevice1Connected = bytes[14].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.ExternalDevice2Connected = bytes[14].HasFlag(ResponseConstants.Dc6);
				status.DetailInternal.ExternalDevice3Connected = bytes[14].HasFlag(ResponseConstants.Dc4);
				status.DetailInternal.ExternalDevice4Connected = bytes[14].HasFlag(ResponseConstants.Dc3);
			}
			if (16 <= size)
			{
				status.DetailInternal.PartsReplacementNotification = bytes[15].HasFlag(ResponseConstants.Dc7);
				status.DetailInternal.CleaningNotification         = bytes[15].HasFlag(ResponseConstants.Dc6);
				// Bits 3, 2 and 1 map to 4, 2 and 1, so the width code runs from 0 to 7.
				status.DetailInternal.DetectedPaperWidth = ((bytes[15] & (1 << 3)) >> 1) +
				                                           ((bytes[15] & (1 << 2)) >> 1) +
				                                           ((bytes[15] & (1 << 1)) >> 1);
			}
			return status;
		}
	}
}
