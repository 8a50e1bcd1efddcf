/*
 * Lists the error messages the library can show. Members take implicit values in declaration
 * order. Several share a name with a VelvoRiaErrorCode member but not its number: DeviceHasError
 * is 7 here and 1000 there, so casting one enum to the other by value gives a different member.
 */
namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Error messages of the library; the text of each is in ErrorMessages.GetMessage.
    /// </summary>
    public enum VelvoRiaErrorMessage
    {
        /// <summary>
        /// UnknownError is 0 and PairingFailed is 44. Inserting, removing or moving a member
        /// renumbers every member after it.
        /// </summary>
        UnknownError,
        Reserved,
        NotSupportedModel,
        InvalidIdentifier,
        AlreadyStarted,
        SpecifiedArgumentValueIsOutOfSpecification,
        ArchitectureNotSupported,
        DeviceHasError,
        PrinterIsHoldingPaper,
        PrintTimedOut,
        DeviceNotFound,
        AlreadyOpened,
        OpenFailed,
        TheDeviceIsInUseByAnotherProcess,
        TheDeviceIsInUseByAnotherHost,
        BadResponseFromDevice,
        RequestTimedOut,
        NotOpened,
        InitializeFailed,
        WriteFailed,
        DeviceIoControlFailed,
        MethodNotAvailableDuringMonitoringPrinter,
        BluetoothUnavailable,
        NetworkUnavailable,
        InterfaceIsNotSpecified,
        NotSupportedInterface,
        BluetoothLeDeviceIsNotPaired,
        SpoolerIsDisabled,
        SpoolerBufferIsNotEnough,
        jobIdNotExist,
        InvalidPassword,
        NeedToChangePassword,
        JsonFormatError,
        StarConfigFormatError,
        StarConfigParameterError,
        StarConfigSpecifiedFileError,
        TemplatePrintInvalidJsonFormat,
        TemplatePrintInvalidNumberFormatSpecifier,
        TemplatePrintDifferentArrayReplacingSpecifier,
        TemplatePrintNonAsciiReplacingSpecifier,
        CouldNotConnectToServer,
        ServerUrlError,
        ServerRequestParameterError,
        ServerAuthenticationError,
        PairingFailed
    }
}
