/*
 * Translates integer codes into the library's enums, both for a spool job's state and for the
 * interface the job arrived on. Any code without a case maps to Unknown.
 */
using MivaDex.VelvoRia.Spooler;

namespace MivaDex.VelvoRia.Internal.Spooler
{
	internal class SpoolJobConverter
	{
		internal static SpoolJobState ToSpoolJobState(int value)
		{
			// Code 0 and any code outside 1 to 9 both give Unknown.
			switch (value) 
			{
				case 0:
					return SpoolJobState.Unknown;
				case 1:
					return SpoolJobState.Accepted;
				case 2:
					return SpoolJobState.PrintFailedByTimeoutBeforePrinting;
				case 3:
					return SpoolJobState.Printing;
				case 4:
					return SpoolJobState.WaitingPaperTaken;
				case 5:
					return SpoolJobState.WaitingPrinterReady;
				case 6:
					return SpoolJobState.PrintSucceeded;
				case 7:
					return SpoolJobState.PrintFailedByPrinterError;
				case 8:
					return SpoolJobState.PrintFailedByTimeout;
				case 9:
					return SpoolJobState.PrintFailedByPowerOff;
				default:
					return SpoolJobState.Unknown;
			}
		}

		internal static SpoolJobReceivedInterface ToReceivedInterface(int value)
		{
			// Codes 5 to 9 have no case, so 4 gives Lan while 7 gives Unknown.
			switch (value)
			{
				case 0:
					return SpoolJobReceivedInterface.UsbPrinterClass;
				case 1:
					return SpoolJobReceivedInterface.UsbAOA;
				case 2:
					return SpoolJobReceivedInterface.UsbiAP;
				case 3:
					return SpoolJobReceivedInterface.Bluetooth;
				case 4:
					return SpoolJobReceivedInterface.Lan;
				case 10:
					return SpoolJobReceivedInterface.CloudPRNT;
				case 11:
					return SpoolJobReceivedInterface.WebPRNT;
				case 12:
					return SpoolJobReceivedInterface.SMCS;
				default:
					return SpoolJobReceivedInterface.Unknown;
			}
		}
	}
}
