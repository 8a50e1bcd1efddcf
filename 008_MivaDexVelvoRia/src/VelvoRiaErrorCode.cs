namespace MivaDex.VelvoRia
{
    /// <summary>
    /// Values of VelvoRiaException.ErrorCode: 0 when a failure has no code of its own, else the
    /// codes the library sets (grouped by thousands: printer, device state, spooler, password,
    /// document format, configuration, server).
    /// </summary>
    public enum VelvoRiaErrorCode
    {
        Unknown = 0,
        DeviceHasError = 1000,
        PrinterIsHoldingPaper = 1001,
        PrintTimedOut = 1002,
        BluetoothUnavailable = 2000,
        NetworkUnavailable = 2001,
        BluetoothLeDeviceIsNotPaired = 2003,
        SpoolerIsDisabled = 3000,
        SpoolerBufferIsNotEnough = 3001,
        JobIdNotExist = 3002,
        InvalidPassword = 4000,
        NeedToChangePassword = 4001,
        JsonFormatError = 5000,
        StarConfigFormatError = 6000,
        StarConfigParameterError = 6001,
        StarConfigSpecifiedFileError = 6002,
        CouldNotConnectToServer = 8000,
        ServerUrlError = 8001,
        ServerRequestParameterError = 8002,
        ServerAuthenticationError = 8003
    }
}
