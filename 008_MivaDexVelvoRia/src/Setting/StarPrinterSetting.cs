/*
 * Holds the firmware settings for a printer. The constructor passes the port connection, printer
 * information, control channel and delegate handler into a StarPrinterSettingFirmware. HasFirmware
 * later reports whether that object was created.
 */
using System;
using MivaDex.VelvoRia.Internal.PrinterControl;
using MivaDex.VelvoRia.Internal.PrinterPort;
using MivaDex.VelvoRia.Setting.Firmware;

namespace MivaDex.VelvoRia.Setting
{
    public class StarPrinterSetting
    {
        private StarPrinterSettingFirmware firmware;

        public StarPrinterSettingFirmware Firmware
        {
            get
            {
                return this.firmware;
            }

            internal set
            {
                this.firmware = value;
            }
        }

        internal StarPrinterSetting(PrinterPortConnection printerPortConnection, StarPrinterInformation starPrinterInformation, PrinterControlChannel printerControlChannel, object firmwareUpdaterDelegateHandler)
        {
            // Any exception while building the firmware object is discarded. Firmware then stays
            // null instead of the constructor failing, so callers check HasFirmware before using
            // it.
            try
            {
                Firmware = new StarPrinterSettingFirmware(printerPortConnection, starPrinterInformation, printerControlChannel, firmwareUpdaterDelegateHandler);
            }
            catch (System.Exception)
            {
            }
        }

        internal bool HasFirmware()
        {
            if (Firmware == null)
            {
                // Setting the object failed.
                return false;
            }

            return true;
        }
    }
}
