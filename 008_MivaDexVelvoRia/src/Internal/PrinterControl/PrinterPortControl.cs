/*
 * Wraps a print job's data transfer with two handshakes over a printer port, one before sending
 * and one after. Before sending, it rejects a printer whose status reports an error, writes the
 * fast and slow feed commands as one block, expects a one-byte reply of 38 or 39, then writes the
 * fast feed command again. After sending, it writes the slow feed command, checks the reply the
 * same way, and queries status again. Each step's timeout is what remains of one per-call budget.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.VelvoRia.Internal.Command;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.PrinterPort;

namespace MivaDex.VelvoRia.Internal.PrinterControl
{
	internal class PrinterPortControl : PrinterCommandBase
	{
		public PrinterPortControl(PrinterPortConnection printerPort, bool supportsModel = false, bool supportsExtended = false) : base(printerPort, supportsModel, supportsExtended)
		{
		}

		public override Task WaitBeforeSend(int timeoutMillis)
		{
			return CheckBeforeSendAsync(base.Port, timeoutMillis);
		}

		public override Task WaitAfterSend(int timeoutMillis)
		{
			return CheckAfterSendAsync(base.Port, timeoutMillis);
		}

		private async Task CheckBeforeSendAsync(PrinterPortConnection printerPort, int timeoutMillis)
		{
			// Timing starts before the first call so each later step gets timeoutMillis minus time
			// already spent; with 5000 ms and a status query taking 1200 ms, the write gets 3800
			// ms.
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();

			// Check printer for error.
			StarPrinterStatus printerStatus = await printerPort.GetStatusAsync((int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);
			if (printerStatus.HasError)
			{
				VelvoRiaUnprintableException cause =
					new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
					{
						ErrorCode = 1000,
						Status = printerStatus
					};
				LogHelper.Create(this, 41).Log(() => LogHelper.Error(cause));
				throw cause;
			}

			// Prepare the commands for sending.
			byte[] feedFastCommand = ModeCommands.FeedCommands.BuildFeedFast();
			byte[] feedSlowCommand = ModeCommands.FeedCommands.BuildFeedSlow();

			List<byte> commandToSend = new List<byte>();
			// Fast feed comes first and slow feed second in a single write, so the printer
			// receives both in one transfer.
			commandToSend.AddRange(feedFastCommand);
			commandToSend.AddRange(feedSlowCommand);

			// Send commands.
			await printerPort.WriteAsync(commandToSend.ToArray(), (int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);

			// Verify response from Printer
			byte[] bytesReplyMsg = await printerPort.ReadExactAsync(1, (int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);
			// Only the reply byte values 38 and 39 are accepted; any other value raises a
			// bad-response exception.
			if ((bytesReplyMsg[0] != 38) && (bytesReplyMsg[0] != 39))
			{
				VelvoRiaBadResponseException cause =
					new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));
				LogHelper.Create(this, 59).Log(() => LogHelper.Error(cause));
				throw cause;
			}

			// Sent only after a valid reply, so a failed check leaves this command unsent.
			await printerPort.WriteAsync(feedFastCommand, (int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);
		}

		private async Task CheckAfterSendAsync(PrinterPortConnection printerPort, int timeoutMillis)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			byte[] bytesReplyMsg;
			try
			{
				await printerPort.WriteAsync(ModeCommands.FeedCommands.BuildFeedSlow(), (int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);

				bytesReplyMsg = await printerPort.ReadExactAsync(1, (int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);
			}
			catch (VelvoRiaException cause)
			{
				VelvoRiaException result;
				// A port failure after the whole budget is spent becomes a timed-out unprintable
				// exception with code 1002; one within the budget is logged and rethrown as it
				// was.
				if (timeoutMillis < stopwatch.ElapsedMilliseconds)
				{
					result = new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.PrintTimedOut))
					{
						ErrorCode = 1002
					};
				}
				else
				{
					result = cause;
				}
				LogHelper.Create(this, 95).Log(() => LogHelper.Error(result));
				throw result;
			}

			// Verify response from Printer
			if ((bytesReplyMsg[0] != 38) && (bytesReplyMsg[0] != 39))
			{
				VelvoRiaBadResponseException cause =
					new VelvoRiaBadResponseException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BadResponseFromDevice));
				LogHelper.Create(this, 102).Log(() => LogHelper.Error(cause));
				throw cause;
			}

			// Check printer for error again.
			StarPrinterStatus printerStatus = await printerPort.GetStatusAsync((int) (timeoutMillis - stopwatch.ElapsedMilliseconds)).ConfigureAwait(false);
			if (printerStatus.HasError)
			{
				VelvoRiaUnprintableException cause =
					new VelvoRiaUnprintableException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.DeviceHasError))
					{
						ErrorCode = 1000,
						Status = printerStatus
					};
				LogHelper.Create(this, 115).Log(() => LogHelper.Error(cause));
				throw cause;
			}
		}
	}
}
