/*
 * Turns spool job interface and job state enum values into text, one switch per enum. Each listed
 * member yields its own name. Any value without a case, such as an integer cast to the enum,
 * yields an empty string.
 */
namespace MivaDex.VelvoRia.Spooler
{
    internal static class SpoolJobNameExtensions
    {
        /// <summary>
        /// Each listed interface maps to a string equal to its member name; an enum member with no
        /// case here returns "" rather than its name.
        /// </summary>
        internal static string ToInterfaceName(this SpoolJobReceivedInterface _this)
        {
            switch(_this)
            {
                case SpoolJobReceivedInterface.Unknown:
                    return "Unknown";

                case SpoolJobReceivedInterface.UsbPrinterClass:
                    return "UsbPrinterClass";

                case SpoolJobReceivedInterface.UsbAOA:
                    return "UsbAOA";

                case SpoolJobReceivedInterface.UsbiAP:
                    return "UsbiAP";

                case SpoolJobReceivedInterface.Bluetooth:
                    return "Bluetooth";

                case SpoolJobReceivedInterface.Lan:
                    return "Lan";

                case SpoolJobReceivedInterface.CloudPRNT:
                    return "CloudPRNT";

                case SpoolJobReceivedInterface.WebPRNT:
                    return "WebPRNT";

                case SpoolJobReceivedInterface.SMCS:
                    return "SMCS";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Same mapping for job states; unlike Enum.ToString, which would give the name or the
        /// number, a value outside the listed cases yields "".
        /// </summary>
        internal static string ToStateName(this SpoolJobState _this)
        {
            switch(_this)
            {
                case SpoolJobState.Unknown:
                    return "Unknown";

                case SpoolJobState.Accepted:
                    return "Accepted";

                case SpoolJobState.PrintFailedByTimeoutBeforePrinting:
                    return "PrintFailedByTimeoutBeforePrinting";

                case SpoolJobState.Printing:
                    return "Printing";

                case SpoolJobState.WaitingPaperTaken:
                    return "WaitingPaperTaken";

                case SpoolJobState.WaitingPrinterReady:
                    return "WaitingPrinterReady";

                case SpoolJobState.PrintSucceeded:
                    return "PrintSucceeded";

                case SpoolJobState.PrintFailedByPrinterError:
                    return "PrintFailedByPrinterError";

                case SpoolJobState.PrintFailedByTimeout:
                    return "PrintFailedByTimeout";

                case SpoolJobState.PrintFailedByPowerOff:
                    return "PrintFailedByPowerOff";

                default:
                    return "";
            }
        }
    }
}
