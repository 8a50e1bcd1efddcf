/*
 * Sends a command to either a RawPort2 or a PrinterPortConnection, then polls the port until the
 * command's parser accepts or rejects the reply, the port closes, or the timeout passes. The two
 * public methods only fix the port type. The private helpers switch on the runtime type, so any
 * other object counts as a closed port and yields empty reads. On success the matched range is
 * consumed from the port. Each failure is logged before it is thrown as a VelvoRia exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.CommandParser;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Internal.RawPort;

namespace MivaDex.VelvoRia.Internal.Util
{
	internal class CommandDispatcher
	{
		#region Private methods

		private static bool IsPortOpened(object port)
		{
			bool result = false;

			if (port is RawPort2 rawPort)
			{
				result = rawPort.IsOpen;
			}
			else if (port is PrinterPortConnection printerPort)
			{
				result = printerPort.IsOpen;
			}

			return result;
		}
		#endregion

		#region Public methods

		public static async Task SendRawPortCommandAsync(RawPort2 port, ParserBase command, int timeout, bool awaitAck = true)
		{
			await SendCommandAsync(port, command, timeout, awaitAck).ConfigureAwait(false);
		}

		public static async Task SendPrinterPortCommandAsync(PrinterPortConnection port, ParserBase command, int timeout, bool awaitAck = true)
		{
			await SendCommandAsync(port, command, timeout, awaitAck).ConfigureAwait(false);
		}

		private static async Task SendCommandAsync(object port, ParserBase command, int timeout, bool awaitAck = true)
		{
			// Timing starts before the write, so the time spent writing counts against the same
			// timeout as the polling.
			var stopwatch = new Stopwatch();
			stopwatch.Start();

			if (awaitAck)
			{
				// Command bytes are written only when awaitAck is true; with false, the method
				// only polls for a reply that parses. The write gets the remaining budget, which
				// at this point is nearly the whole timeout.
				await WriteDataAsync(port, command.CommandBytes, timeout - (int)stopwatch.ElapsedMilliseconds).ConfigureAwait(false);
			}

			while (true)
			{
				// This is checked on every pass, so a port that closes mid-wait ends the loop at
				// once instead of running on to the timeout.
				if (!IsPortOpened(port))
				{
					var exception = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.OpenFailed));

					LogHelper.Create(typeof(CommandDispatcher), 42).Log(() => LogHelper.Error(exception));
					throw exception;
				}

				// Reads whatever is available, up to 65535 bytes. An empty result skips parsing
				// and falls through to the timeout check.
				var response = await ReadAvailableAsync(port, 65535).ConfigureAwait(false);

				if (response.Any())
				{
					var parseResult = command.Parse(response, response.Length);

					// On ParseResult.Success, the range the parser reports is read off the port before
					// returning. Codes other than Success and Failure keep polling.
					if (parseResult.ReturnCode == ParseResult.Success)
					{
						// Range.X is passed as the offset and Range.Y as the length; the bytes
						// that come back are discarded.
						await ReadBlockAsync(port, parseResult.Range.X, parseResult.Range.Y).ConfigureAwait(false);
						return;
					}

					if (parseResult.ReturnCode == ParseResult.Failure)
					{
						var exception = new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));

						LogHelper.Create(typeof(CommandDispatcher), 62).Log(() => LogHelper.Error(exception));
						throw exception;
					}
				}

				// The comparison is strict. With timeout 500, the loop throws at the first check
				// where more than 500 ms have elapsed, which can come right after a final read.
				if (timeout < stopwatch.ElapsedMilliseconds)
				{
					var exception = new VelvoRiaCommunicationException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.RequestTimedOut));

					LogHelper.Create(typeof(CommandDispatcher), 71).Log(() => LogHelper.Error(exception));
					throw exception;
				}

				// Waits 10 ms between polls so the loop does not spin.
				await Task.Delay(10).ConfigureAwait(false);
			}
		}

		private static async Task<byte[]> ReadBlockAsync(object port, int offset, int length)
		{
			var result = Array.Empty<byte>();

			if (port is RawPort2 rawPort)
			{
				result = await rawPort.ReadAsync(offset, length).ConfigureAwait(false);
			}
			else if (port is PrinterPortConnection printerPort)
			{
				result = await printerPort.ReadAsync(offset, length).ConfigureAwait(false);
			}

			return result;
		}

		private static async Task<byte[]> ReadAvailableAsync(object port, int length)
		{
			var result = Array.Empty<byte>();

			if (port is RawPort2 rawPort)
			{
				result = await rawPort.ReadResponseAsync(length).ConfigureAwait(false);
			}
			else if (port is PrinterPortConnection printerPort)
			{
				result = await printerPort.ReadAvailableAsync(length).ConfigureAwait(false);
			}

			return result;
		}

		private static async Task WriteDataAsync(object port, IEnumerable<byte> data, int timeout)
		{
			if (port is RawPort2 rawPort)
			{
				await rawPort.WriteAsync(data, timeout).ConfigureAwait(false);
			}
			else if (port is PrinterPortConnection printerPort)
			{
				await printerPort.WriteAsync(data, timeout).ConfigureAwait(false);
			}
		}
		#endregion
	}
}
