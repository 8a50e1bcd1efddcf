/*
 * Picks the serial number implementation for a USBSerialNumberType: StarConfiguration gets
 * USBSerialNumberByStarConfiguration, and every other value, Legacy included, gets
 * USBSerialNumberByLegacy.
 */
namespace USBSerialNumberSettingUtility
{
    public static class USBSerialNumberFactory
    {
        public static IUSBSerialNumber CreateUSBSerialNumber(USBSerialNumberType type)
        {
            if (type == USBSerialNumberType.StarConfiguration)
            {
                return new USBSerialNumberByStarConfiguration();
            }
            return new USBSerialNumberByLegacy();
        }
    }
}
