/*
 * Maps the library's error and interface enums to display text through two extension methods on a
 * static class. GetMessage turns a VelvoRiaErrorMessage into the English sentence that
 * ErrorThrower uses as an exception's message, and GetInterfaceName turns an InterfaceType into a
 * short label. Both are plain switches with one fixed literal per member and no shared state. Any
 * value without a case falls to a default, which differs between the two methods.
 */
namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Declared static so its methods can be extension methods, called as value.GetMessage() or
    /// value.GetInterfaceName().
    /// </summary>
    static class ErrorMessages
    {
        /// <summary>
        /// Each case returns a constant string, so the result depends only on the enum value. A
        /// member added to VelvoRiaErrorMessage without a case here falls through to the default
        /// and reads as an unknown error.
        /// </summary>
        internal static string GetMessage(this VelvoRiaErrorMessage errorMessage)
        {
            switch (errorMessage)
            {
                // The UnknownError case and the default return the same text, so a message alone
                // cannot tell an explicit unknown error from an unmapped value.
                case VelvoRiaErrorMessage.UnknownError:
                    return "Unknown error.";

                case VelvoRiaErrorMessage.Reserved:
                    return "Reserved.";

                case VelvoRiaErrorMessage.NotSupportedModel:
                    return "Not supported model.";

                case VelvoRiaErrorMessage.InvalidIdentifier:
                    return "Invalid identifier.";

                case VelvoRiaErrorMessage.AlreadyStarted:
                    return "Already started.";

                case VelvoRiaErrorMessage.SpecifiedArgumentValueIsOutOfSpecification:
                    return "Specified argument value is out of specification.";

                case VelvoRiaErrorMessage.ArchitectureNotSupported:
                    return "Architecture not supported.";
                
                case VelvoRiaErrorMessage.DeviceHasError:
                    return "Device has error.";

                case VelvoRiaErrorMessage.PrinterIsHoldingPaper:
                    return "Printer is holding paper.";

                case VelvoRiaErrorMessage.PrintTimedOut:
                    return "Print timed out.";

                case VelvoRiaErrorMessage.DeviceNotFound:
                    return "Device not found.";

                case VelvoRiaErrorMessage.AlreadyOpened:
                    return "Already Opened.";

                case VelvoRiaErrorMessage.OpenFailed:
                    return "Open failed.";

                case VelvoRiaErrorMessage.TheDeviceIsInUseByAnotherProcess:
                    return "The device is in use by another process.";

                case VelvoRiaErrorMessage.TheDeviceIsInUseByAnotherHost:
                    return "The device is in use by another host.";

                case VelvoRiaErrorMessage.BadResponseFromDevice:
                    return "Bad response from device.";

                case VelvoRiaErrorMessage.RequestTimedOut:
                    return "Request timed out.";

                case VelvoRiaErrorMessage.NotOpened:
                    return "Not opened.";

                case VelvoRiaErrorMessage.InitializeFailed:
                    return "Initialize failed.";

                case VelvoRiaErrorMessage.WriteFailed:
                    return "Write failed.";

                case VelvoRiaErrorMessage.DeviceIoControlFailed:
                    return "Device IO Control failed.";

                case VelvoRiaErrorMessage.MethodNotAvailableDuringMonitoringPrinter:
                    return "Method not available during monitoring printer.";

                case VelvoRiaErrorMessage.BluetoothUnavailable:
                    return "Bluetooth unavailable.";

                case VelvoRiaErrorMessage.NetworkUnavailable:
                    return "Network unavailable.";

                case VelvoRiaErrorMessage.InterfaceIsNotSpecified:
                    return "Interface is not specified.";

                case VelvoRiaErrorMessage.NotSupportedInterface:
                    return "Not supported interface.";

                // This is the only message with a second sentence telling the user what to do
                // before retrying.
                case VelvoRiaErrorMessage.BluetoothLeDeviceIsNotPaired:
                    return "Bluetooth LE device is not paired. Please complete the pairing process before trying again.";

                case VelvoRiaErrorMessage.SpoolerIsDisabled:
                    return "Spooler is disabled.";

                case VelvoRiaErrorMessage.SpoolerBufferIsNotEnough:
                    return "Spooler buffer is not enough.";

                // The member name starts with a lower-case letter and is used as it stands; the
                // text refers to the identifier as JobID.
                case VelvoRiaErrorMessage.jobIdNotExist:
                    return "Specified JobID does not exist.";

                case VelvoRiaErrorMessage.InvalidPassword:
                    return "Invalid password.";

                case VelvoRiaErrorMessage.NeedToChangePassword:
                    return "Need to change password.";

                case VelvoRiaErrorMessage.JsonFormatError:
                    return "JSON format error.";

                case VelvoRiaErrorMessage.StarConfigFormatError:
                    return "Star Configuration format error.";

                case VelvoRiaErrorMessage.StarConfigParameterError:
                    return "Star Configuration parameter error.";

                case VelvoRiaErrorMessage.StarConfigSpecifiedFileError:
                    return "Star Configuration specified file error.";

                // The template-print messages describe the field data or replacing specifier that
                // was rejected, rather than restating the member name.
                case VelvoRiaErrorMessage.TemplatePrintInvalidJsonFormat:
                    return "Field data is Invalid JSON format.";

                case VelvoRiaErrorMessage.TemplatePrintInvalidNumberFormatSpecifier:
                    return "Number format specifier is out of specification.";

                case VelvoRiaErrorMessage.TemplatePrintDifferentArrayReplacingSpecifier:
                    return "There are replacing specifiers that indicate different array field data.";

                case VelvoRiaErrorMessage.TemplatePrintNonAsciiReplacingSpecifier:
                    return "Replacing specifier contains Non-ASCII character.";

                // The server group covers connection, URL, request parameter and authentication
                // failures toward the cloud server.
                case VelvoRiaErrorMessage.CouldNotConnectToServer:
                    return "Could not connect to the MivaDex cloud server.";

                case VelvoRiaErrorMessage.ServerUrlError:
                    return "The requested url may be incorrect.";

                case VelvoRiaErrorMessage.ServerRequestParameterError:
                    return "The requested parameters may be incorrect.";

                case VelvoRiaErrorMessage.ServerAuthenticationError:
                    return "Server authentication error.";

                // Reached by any enum value with no case above, such as an integer cast straight
                // to the enum; it gives the same text as UnknownError.
                default:
                    return "Unknown error.";
            }
        }

        /// <summary>
        /// Returns labels spelled like the enum members. The default gives an empty string rather
        /// than "Unknown", so (InterfaceType)99 yields "" while InterfaceType.Unknown yields
        /// "Unknown".
        /// </summary>
        internal static string GetInterfaceName(this InterfaceType interfaceType)
        {
            switch (interfaceType)
            {
                case InterfaceType.Unknown:
                    return "Unknown";

                case InterfaceType.Lan:
                    return "Lan";

                case InterfaceType.Bluetooth:
                    return "Bluetooth";

                case InterfaceType.BluetoothLE:
                    return "BluetoothLE";

                case InterfaceType.Usb:
                    return "Usb";

                // An undefined value maps to an empty string, so callers that build text from this
                // label get nothing in its place.
                default:
                    return "";
            }
        }
    }
}
