namespace MivaDex.VelvoRia.Setting.Firmware
{
    /// <summary>
    /// Progress step reported through FirmwareUpdateDelegate.OnFirmwareUpdateProgress.
    /// </summary>
    public enum FirmwareUpdateStep
    {
        Downloading,
        Transmitting
    }
}
