/*
 * Reads and writes a printer's USB serial number setting through the VelvoRia wrapper. Each public
 * method first rebuilds the wrapper from the queue and port name. It then runs an async inner
 * method on the thread pool and blocks on its Result, so callers get a plain value back. Reads
 * check the printer status, fetch the whole configuration and keep it in starconfiguration.
 * IsSerialNumberEnabled reuses that cached JSON, so after a serial number read the enabled flag
 * comes from the same fetch. Writes build a one-entry configuration and report the outcome in a
 * message box.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using MivaDex.StarConfigurationFormatHelpers;
using starconfig = MivaDex.VelvoRiaHelpers.StarPrinterWrapper;

namespace USBSerialNumberSettingUtility
{
    /// <summary>
    /// Reads and writes the USB serial number setting as VelvoRia configuration JSON. Each public
    /// call builds a new printer wrapper for the given queue before it talks to the device.
    /// </summary>
    public class USBSerialNumberByStarConfiguration : IUSBSerialNumber
    {
        /// <summary>
        /// VelvoRiaWrapper replaces this at the start of every public call, and the inner async
        /// methods read it, so they depend on that call having run first.
        /// </summary>
        public starconfig.IStarPrinterWrapper starPrinterWrapper;
        /// <summary>
        /// The same timeout value is passed to both the configuration read and the configuration
        /// write.
        /// </summary>
        private int starconfig_timeout = 10000;
        /// <summary>
        /// Configuration JSON from the last successful read, empty until then. It stays cached
        /// across calls, so IsSerialNumberEnabled may answer from an earlier read rather than from
        /// the device.
        /// </summary>
        private string starconfiguration = string.Empty;
        /// <summary>
        /// Nothing in this class assigns it, so it holds null when passed to
        /// GetStarConfigurationAsync.
        /// </summary>
        private string starconfig_password;

        public bool CheckPrinterConnection(string printerQueueName, string portName)
        {
            VelvoRiaWrapper(printerQueueName, portName);

            // Task.Run moves the async work off the calling thread before Result blocks on it. An
            // exception from inside comes out of Result wrapped in an AggregateException.
            Task<bool> result = Task.Run(() =>
            {
                return CheckPrinterConnectionInnerAsync();
            });

            return result.Result;
        }

        /// <summary>
        /// Reports failure by throwing, not by returning false, because the inner method turns
        /// every error into an exception.
        /// </summary>
        public bool IsSerialNumberEnabled(string printerQueueName, string portName)
        {
            VelvoRiaWrapper(printerQueueName, portName);

            Task<bool> result = Task.Run(() =>
            {
                return IsSerialNumberEnabledInnerAsync();
            });

            return result.Result;
        }

        /// <summary>
        /// Always fetches fresh configuration, updating the cache. It returns UsbSerialNumberData
        /// of the first entry, which can be null when the JSON has no value.
        /// </summary>
        public string GetSerialNumberData(string printerQueueName, string portName)
        {
            VelvoRiaWrapper(printerQueueName, portName);

            Task<string> result = Task.Run(() =>
            {
                return GetUSBSerialNumberDataInnerAsync();
            });

            return result.Result;
        }

        public void WriteSerialNumberSettings(string printerQueueName, string portName, string usbSerialNumberData, bool isUsbSerialNumberEnabled, bool isSnReadablePrinter, string printerDriverName)
        {
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            VelvoRiaWrapper(printerQueueName, portName);

            Task<bool> result = Task.Run(() =>
            {
                return WriteSerialNumberSettingsInnerAsync(usbSerialNumberData, isUsbSerialNumberEnabled, printerDriverName);
            });

            Cursor.Current = cur;

            // Reading Result blocks until the write finishes. False covers both a status error and
            // any exception from the device.
            if (result.Result)
            {
                MessageBox.Show(USBSerialNumberSettingUtility.Properties.Resources.String_Success_Description_New,
                        USBSerialNumberSettingUtility.Properties.Resources.String_Success, MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(USBSerialNumberSettingUtility.Properties.Resources.String_Communication_Error,
                USBSerialNumberSettingUtility.Properties.Resources.String_Error, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Queues whose name contains the mC-Connect Drawer string are opened as "USBCDC:" plus the
        /// given port. All others are opened as "USBPRN:" plus the queue name, ignoring portName;
        /// for example, queue "Desk" gives "USBPRN:Desk".
        /// </summary>
        private void VelvoRiaWrapper(string printerQueueName, string portName)
        {
            if (printerQueueName.Contains(PrinterDriverName.mC_Connect_Drawer))
            {
                portName = "USBCDC:" + portName;
            }
            else
            {
                portName = "USBPRN:" + printerQueueName;
            }

            starPrinterWrapper = starconfig.Factory.I.New_StarPrinterWrapper(portName);
        }

        private async Task<bool> CheckPrinterConnectionInnerAsync()
        {
            try
            {
                var status = await starPrinterWrapper.GetStatusAsync().ConfigureAwait(false);

                // A status error is shown as offline, while a thrown exception is shown as a
                // communication error, so the user can tell which step failed.
                if (status.HasError)
                {
                    MessageBox.Show(USBSerialNumberSettingUtility.Properties.Resources.String_Printer_Offline,
                    USBSerialNumberSettingUtility.Properties.Resources.String_Error, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return false;
                }

                return true;
            }
            catch
            {
                MessageBox.Show(USBSerialNumberSettingUtility.Properties.Resources.String_Communication_Error,
                USBSerialNumberSettingUtility.Properties.Resources.String_Error, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                return false;
            }
        }

        private async Task<bool> IsSerialNumberEnabledInnerAsync()
        {
            try
            {
                // When an earlier read has filled the cache, the enabled flag is parsed from it
                // with no status check and no device round-trip.
                if (!string.IsNullOrEmpty(starconfiguration))
                {
                    return ParseUSBSerialNumberEnabled(starconfiguration);
                }
                else
                {
                    var printerResult = await starPrinterWrapper.GetStatusAsync().ConfigureAwait(false);

                    if (printerResult.HasError)
                    {
                        // Thrown so that the catch below treats it like any other failure; the
                        // caller only ever sees a bare Exception.
                        throw new Exception();
                    }

                    string setting = await starPrinterWrapper.GetStarConfigurationAsync(starconfig_password, starconfig_timeout).ConfigureAwait(false);
                    starconfiguration = setting;

                    return ParseUSBSerialNumberEnabled(starconfiguration);
                }
            }
            catch
            {
                throw new Exception();
            }
        }

        private async Task<string> GetUSBSerialNumberDataInnerAsync()
        {
            try
            {
                var status = await starPrinterWrapper.GetStatusAsync().ConfigureAwait(false);

                if (status.HasError)
                {
                    throw new Exception();
                }

                string setting = await starPrinterWrapper.GetStarConfigurationAsync(starconfig_password, starconfig_timeout).ConfigureAwait(false);
                // Caching here lets a following IsSerialNumberEnabled call parse this same JSON.
                starconfiguration = setting;

                return ParseUSBSerialNumberData(starconfiguration);
            }
            catch
            {
                throw new Exception();
            }
        }

        private async Task<bool> WriteSerialNumberSettingsInnerAsync(string usbSerialNumber, bool isUsbSerialNumberEnabled, string printerDriverName)
        {
            bool result = false;
            try
            {
                var status = await starPrinterWrapper.GetStatusAsync().ConfigureAwait(false);

                if (status.HasError)
                {
                    // Jumps to the empty catch, so the method returns false without sending any
                    // configuration.
                    throw new Exception();
                }

                var config = CreateStarConfigForUsbSerialNumberSettings(usbSerialNumber, isUsbSerialNumberEnabled,printerDriverName);

                await starPrinterWrapper.SetStarConfigurationAsync(config, starconfig_timeout).ConfigureAwait(false);

                result = true;
            }
            catch
            {

            }

            return result;
        }

        /// <summary>
        /// Builds a configuration with a single entry. DeviceName comes from a case-insensitive
        /// driver match: MCL32 gives "mC-Label3", MCL21 gives "mC-Label2", and mC-Connect Drawer
        /// gives its own name. Any other driver leaves the device name empty.
        /// </summary>
        private string CreateStarConfigForUsbSerialNumberSettings(string usbSerialNumberData, bool isUsbSerialNumberEnabled,string printerDriverName)
        {
            JsonUtil jsonUtil = new JsonUtil();
            MivaDex.StarConfigurationFormatHelpers.StarConfigurationFormat printStarConfigration = new MivaDex.StarConfigurationFormatHelpers.StarConfigurationFormat();
            printStarConfigration.Configurations = new System.Collections.Generic.List<MivaDex.StarConfigurationFormatHelpers.Configurations>();
            string deviceName = string.Empty;
            if(printerDriverName.ToUpper() == PrinterDriverName.MCL32.ToUpper())
            {
                deviceName = "mC-Label3";
            }
            else if(printerDriverName.ToUpper() == PrinterDriverName.MCL21.ToUpper())
            {
                deviceName = "mC-Label2";
            }
            else if(printerDriverName.ToUpper() == PrinterDriverName.mC_Connect_Drawer.ToUpper())
            {
                deviceName = "mC-Connect Drawer";
            }
            // For example, enabled=true with data "ABCD1234" gives UsbSerialNumber "enabled" with
            // that data. Empty data is set to null instead of an empty string.
            MivaDex.StarConfigurationFormatHelpers.Configurations configurations = new MivaDex.StarConfigurationFormatHelpers.Configurations()
            {
                DeviceName = deviceName,
                Interface = new MivaDex.StarConfigurationFormatHelpers.Interface()
                {
                    Usb = new MivaDex.StarConfigurationFormatHelpers.Usb()
                    {
                        UsbSerialNumber = isUsbSerialNumberEnabled ? "enabled" : "disabled",
                        UsbSerialNumberData = (usbSerialNumberData.Length > 0) ? usbSerialNumberData : null
                    }
                }
            };
            printStarConfigration.Configurations.Add(configurations);

            return jsonUtil.SerializeStarConfigurationFormat(printStarConfigration);
        }

        /// <summary>
        /// Looks only at the first configuration entry. "enabled" matches, and "disabled" does not,
        /// since it lacks that substring. A missing Usb section or value makes this throw, and
        /// callers treat that as a failure.
        /// </summary>
        private bool ParseUSBSerialNumberEnabled(string starconfiguration)
        {
            bool isUsbSerialNumberEnabled = false;

            JsonUtil jsonUtil = new JsonUtil();
            var dto = jsonUtil.DeserializeStarConfigurationFormat(starconfiguration);
            if (dto.Configurations[0].Interface.Usb.UsbSerialNumber.Contains("enabled"))
            {
                isUsbSerialNumberEnabled = true;
            }

            return isUsbSerialNumberEnabled;
        }

        /// <summary>
        /// Also reads only the first entry, and returns null if the value is absent.
        /// </summary>
        private string ParseUSBSerialNumberData(string starconfiguration)
        {
            JsonUtil jsonUtil = new JsonUtil();
            var dto = jsonUtil.DeserializeStarConfigurationFormat(starconfiguration);

            return dto.Configurations[0].Interface.Usb.UsbSerialNumberData;
        }
    }
}
