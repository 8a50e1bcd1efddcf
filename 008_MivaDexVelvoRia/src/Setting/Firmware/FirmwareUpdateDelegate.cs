namespace MivaDex.VelvoRia.Setting.Firmware
{
    /// <summary>
    /// Base for firmware-update callbacks; every method is an empty virtual, so subclasses override
    /// only the events they need.
    /// </summary>
    public abstract class FirmwareUpdateDelegate
    {
        protected FirmwareUpdateDelegate()
        {
        }

        public virtual void OnFirmwareUpdateProgress(object sender, FirmwareUpdateStep firmwareUpdateProgress)
        {
            // Callback reporting the progress status of the firmware updating.
        }

        /// <summary>
        /// Default does nothing when transmission completes.
        /// </summary>
        public virtual void OnFirmwareUpdateTransmitCompleted(object sender)
        {
        }

        public virtual void OnFirmwareUpdateError(object sender, VelvoRiaException exception)
        {
            // Callback when an error has occurred at the time of FW update.
        }
    }
}
