namespace USBSerialNumberSettingUtility
{
    /// <summary>How a driver's printer takes the serial number setting.</summary>
    public enum USBSerialNumberType
    {
        /// <summary>Setting commands on the StarIO port (USBSerialNumberByLegacy).</summary>
        Legacy,
        /// <summary>The configuration document (USBSerialNumberByStarConfiguration).</summary>
        StarConfiguration,
    }
}
