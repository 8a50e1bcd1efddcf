namespace USBSerialNumberSettingUtility
{
    /// <summary>
    /// Reads and writes a USB printer's serial number setting. The implementation is picked by the
    /// queue's driver (USBSerialNumberFactory).
    /// </summary>
    public interface IUSBSerialNumber
    {
        /// <summary>Shows its own message and returns false when the printer cannot be reached or is offline.</summary>
        bool CheckPrinterConnection(string printerQueueName, string portName);

        /// <summary>Throws when the setting cannot be read.</summary>
        bool IsSerialNumberEnabled(string printerQueueName, string portName);

        /// <summary>Throws when the setting cannot be read.</summary>
        string GetSerialNumberData(string printerQueueName, string portName);

        /// <summary>Writes the setting and shows the result in a message.</summary>
        void WriteSerialNumberSettings(string printerQueueName, string portName, string usbSerialNumberData, bool isUsbSerialNumberEnabled, bool isSnReadablePrinter, string printerDriverName);
    }
}
