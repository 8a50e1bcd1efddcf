/*
 * Defines constants for registering OPOS control and service objects in the Windows registry. It
 * covers the COM class key paths under Software\Classes with their description, CLSID and CurVer
 * strings, and the ServiceOPOS device key paths under OLEforRetail. It also holds the value names
 * for printer and cash-drawer settings together with the values allowed for each. The class holds
 * no state and no methods. REGKEY names are key paths relative to a hive, KEY names a value inside
 * a key, and VAL holds what is written or compared. Most numeric settings are kept as strings
 * rather than integers.
 */
using System;
using Microsoft.Win32;

namespace MigrationAssistant
{
    class OPOSValues
    {
        // OPOS
        public const string REGKEY_POSPRINTER_CO = @"Software\Classes\OPOS.POSPrinter";
        public const string REGKEY_POSPRINTER_CO_CLSID = @"Software\Classes\OPOS.POSPrinter\CLSID";
        /// <summary>
        /// The plain and 1.13 keys carry the same CLSID string, and the CurVer value equals the
        /// 1.13 key's last segment. A version change therefore has to update the key path, the
        /// CurVer value and both descriptions together.
        /// </summary>
        public const string REGKEY_POSPRINTER_CO_CURVER = @"Software\Classes\OPOS.POSPrinter\CurVer";
        public const string REGKEY_POSPRINTER_CO_1_13 = @"Software\Classes\OPOS.POSPrinter.1.13";
        public const string REGKEY_POSPRINTER_CO_1_13_CLSID = @"Software\Classes\OPOS.POSPrinter.1.13\CLSID";
        /// <summary>
        /// Both full description strings below begin with this prefix, so a starts-with comparison
        /// against it also accepts descriptions of other versions.
        /// </summary>
        public const string VAL_POSPRINTER_CO_PREFIX = "OPOS POSPrinter Control";
        public const string VAL_POSPRINTER_CO = "OPOS POSPrinter Control 1.13.000 [Public, by CRM/RCS-Dayton]";
        public const string VAL_POSPRINTER_CO_CLSID = "{CCB90152-B81E-11D2-AB74-0040054C3719}";
        public const string VAL_POSPRINTER_CO_CURVER = @"OPOS.POSPrinter.1.13";
        public const string VAL_POSPRINTER_CO_1_13 = "OPOS POSPrinter Control 1.13.000 [Public, by CRM/RCS-Dayton]";
        public const string VAL_POSPRINTER_CO_1_13_CLSID = "{CCB90152-B81E-11D2-AB74-0040054C3719}";
        /// <summary>
        /// Integer version codes of the control and service objects, kept apart from the string
        /// version "1.13" defined for the device key's Version value.
        /// </summary>
        public const int VAL_POSPRINTER_CCO_VERSION = 1013000;
        public const string VAL_POSPRINTER_SO = "DALTEREL OPOS POSPrinter Service Object 2009";
        /// <summary>
        /// The mobile service object has its own name and class id, but no version or service DLL
        /// constant of its own.
        /// </summary>
        public const string VAL_POSPRINTER_SO_MOBILE = "DALTEREL OPOS POSPrinter Service Object Mobile";
        public const int VAL_POSPRINTER_SO_VERSION = 1013009;
        public const string REGKEY_CASHDRAWER_CO = @"Software\Classes\OPOS.CashDrawer";
        public const string REGKEY_CASHDRAWER_CO_CLSID = @"Software\Classes\OPOS.CashDrawer\CLSID";
        public const string REGKEY_CASHDRAWER_CO_CURVER = @"Software\Classes\OPOS.CashDrawer\CurVer";
        public const string REGKEY_CASHDRAWER_CO_1_13 = @"Software\Classes\OPOS.CashDrawer.1.13";
        public const string REGKEY_CASHDRAWER_CO_1_13_CLSID = @"Software\Classes\OPOS.CashDrawer.1.13\CLSID";
        public const string VAL_CASHDRAWER_CO_PREFIX = "OPOS CashDrawer Control";
        public const string VAL_CASHDRAWER_CO = "OPOS CashDrawer Control 1.13.000 [Public, by CRM/RCS-Dayton]";
        public const string VAL_CASHDRAWER_CO_CLSID = "{CCB90042-B81E-11D2-AB74-0040054C3719}";
        public const string VAL_CASHDRAWER_CO_CURVER = @"OPOS.CashDrawer.1.13";
        public const string VAL_CASHDRAWER_CO_1_13 = "OPOS CashDrawer Control 1.13.000 [Public, by CRM/RCS-Dayton]";
        public const string VAL_CASHDRAWER_CO_1_13_CLSID = "{CCB90042-B81E-11D2-AB74-0040054C3719}";
        public const int VAL_CASHDRAWER_CCO_VERSION = 1013000;
        public const string VAL_CASHDRAWER_SO = "DALTEREL OPOS CashDrawer ServiceObject 2009";
        public const int VAL_CASHDRAWER_SO_VERSION = 1013008;
        /// <summary>
        /// The printer and cash-drawer keys repeat this base text in full instead of being built
        /// from it, so a change to the base must be copied into both.
        /// </summary>
        public const string REGKEY_OPOS_BASE = @"SOFTWARE\OLEforRetail\ServiceOPOS";
        public const string REGKEY_POSPRINTER = @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter";
        public const string REGKEY_CASHDRAWER = @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer";
        public const string KEY_DEFAULT = "";
        public const string VAL_POSPRINTER_CLASSID = "DALTEREL.OPOSPOSPrinter.Service.2009";
        public const string VAL_POSPRINTER_MOBILE_CLASSID = "DALTEREL.OPOSPOSPrinter.Service.Mobile";
        public const string VAL_CASHDRAWER_CLASSID = "DALTEREL.OPOSCashDrawer.Service.2009";
        public const string KEY_SERVICE = "Service";
        public const string VAL_POSPRINTER_SERVICE = "POSPrinterSO.dll";
        public const string VAL_CASHDRAWER_SERVICE = "CashDrawerSO.dll";
        public const string KEY_VERSION = "Version";
        public const string VAL_POSPRINTER_VERSION = "1.13";
        public const string VAL_CASHDRAWER_VERSION = "1.13";
        public const string KEY_DESCRIPTION = "Description";
        /// <summary>
        /// Each description part carries its own space at the joining edge: the prefix ends with
        /// one and the suffix starts with one. Text placed between them therefore needs no extra
        /// padding.
        /// </summary>
        public const string VAL_POSPRINTER_DESCRIPTION_PREFIX = "DALTEREL ";
        public const string VAL_POSPRINTER_DESCRIPTION_SUFFIX = " OPOS POSPrinter";
        public const string VAL_CASHDRAWER_DESCRIPTION_PREFIX = "DALTEREL ";
        public const string VAL_CASHDRAWER_DESCRIPTION_SUFFIX = " OPOS CashDrawer";
        public const string VAL_USB_INTERFACE_DESIGNATION = "U";
        public const string VAL_ETHERNET_INTERFACE_DESIGNATION = "E";
        public const string VAL_BLUETOOTH_INTERFACE_DESIGNATION = "B";
        public const string VAL_JAPAN_CHARACTER_REGION_DESIGNATION = "-J";
        // POSPRINTER
        public const string KEY_INTERFACE = "Interface";
        public const string VAL_USBPRN_TYPE1_INTERFACE = "64";
        public const string VAL_USBVEN_TYPE1_INTERFACE = "256";
        public const string VAL_ETHERNET_TYPE1_INTERFACE = "1024";
        public const string VAL_BLUETOOTH_TYPE1_INTERFACE = "65536";
        public const string KEY_PORT = "Port";
        public const string KEY_BAUD = "Baud";
        /// <summary>
        /// Apart from the baud rate, serial settings store codes rather than literal values. Parity
        /// none, odd and even are "0", "1" and "2". Seven and eight data bits are "0" and "1", and
        /// one and two stop bits are also "0" and "1".
        /// </summary>
        public const string VAL_SERIALBAUDRATE_9600 = "9600";
        public const string KEY_PARITY = "Parity";
        public const string VAL_SERIALPARITY_NONE = "0";
        public const string VAL_SERIALPARITY_ODD = "1";
        public const string VAL_SERIALPARITY_EVEN = "2";
        public const string KEY_DATA = "Data";
        public const string VAL_SERIALDATABITS_7 = "0";
        public const string VAL_SERIALDATABITS_8 = "1";
        public const string KEY_STOP = "Stop";
        public const string VAL_SERIALSTOPBITS_1 = "0";
        public const string VAL_SERIALSTOPBITS_2 = "1";
        public const string KEY_TIMEOUT = "Timeout";
        public const string VAL_TIMEOUT_DEFAULT = "10000";
        /// <summary>
        /// Capability flags use "0" for not capable and "1" for capable, for both the receipt NV
        /// bit image and the paper cut.
        /// </summary>
        public const string KEY_CAP_POSPRINTER_RECNVBITIMAGE = "CapRecNvBitImage";
        public const string VAL_NOTCAP_POSPRINTER_RECNVBITIMAGE = "0";
        public const string VAL_CAP_POSPRINTER_RECNVBITIMAGE = "1";
        public const string KEY_CAP_POSPRINTER_RECPAPERCUT = "CapRecPaperCut";
        public const string VAL_NOTCAP_POSPRINTER_RECPAPERCUT = "0";
        public const string VAL_CAP_POSPRINTER_RECPAPERCUT = "1";
        // CashDrawer
        public const string KEY_CASHDRAWER_CHANNEL1 = "Channel1";
        /// <summary>
        /// Both channel values belong to the single Channel1 value name: "1" for the first channel
        /// and "0" for the second.
        /// </summary>
        public const string VAL_CASHDRAWER_CHANNEL1 = "1";
        public const string VAL_CASHDRAWER_CHANNEL2 = "0";
        public const string KEY_CAP_CASHDRAWER_STATUS = "CapStatus";
        public const string VAL_NOTCAP_CASHDRAWER_STATUS = "0";
        public const string VAL_CAP_CASHDRAWER_STATUS = "1";
        /// <summary>
        /// The value name stored is Active, whatever the constant is called; "0" selects active low
        /// and "1" active high.
        /// </summary>
        public const string KEY_CASHDRAWER_ACTIVEHIGH = "Active";
        public const string VAL_CASHDRAWER_ACTIVE_LOW = "0";
        public const string VAL_CASHDRAWER_ACTIVE_HIGH = "1";
        public const string KEY_CASHDRAWER_OFFPULSE = "OffPulse";
        /// <summary>
        /// The on and off pulse defaults are both "200", held as strings.
        /// </summary>
        public const string VAL_CASHDRAWER_OFFPULSE_DEFAULT = "200";
        public const string KEY_CASHDRAWER_ONPULSE = "OnPulse";
        public const string VAL_CASHDRAWER_ONPULSE_DEFAULT = "200";
        public const string VAL_SECONDDRAWER_MODEL_INDICATOR = "(2)";
        // Printer
        public const string KEY_RECDOTSTO_PAPERCUT = "RecDotsToPaperCut";
        /// <summary>
        /// The receipt distances to the cutter and to the tear bar share the same "120" default,
        /// and the line width offers "576" or "408". All of these are dot counts held as strings.
        /// </summary>
        public const string VAL_RECDOTSTO_PAPERCUT_120DOT = "120";
        public const string KEY_RECDOTSTO_TEARBAR = "RecDotsToTearBar";
        public const string VAL_RECDOTSTO_TEARBAR_120DOT = "120";
        public const string KEY_RECLINEWIDTH = "RecLineWidth";
        public const string VAL_RECLINEWIDTH_576DOT = "576";
        public const string VAL_RECLINEWIDTH_408DOT = "408";
        public const string KEY_EMULATION = "Emulation";
        /// <summary>
        /// Emulation and flow-control codes are small index strings: "1" and "2" for the two
        /// emulations, and "0" to "2" for no, DSR and CTS flow control.
        /// </summary>
        public const string VAL_EMULATION_STARLINE = "1";
        public const string VAL_EMULATION_ESCPOS = "2";
        public const string KEY_FLOWCONTROL = "FlowControl";
        public const string VAL_FLOWCONTROL_NON = "0";
        public const string VAL_FLOWCONTROL_DSR = "1";
        public const string VAL_FLOWCONTROL_CTS = "2";
        /// <summary>
        /// Value names with no VAL constants defined beside them.
        /// </summary>
        public const string KEY_MODELNAME_FOR_PRINTERUTILITY = "ModelNameForPrinterUtility";
        public const string KEY_PORTNAME_FOR_PRINTERUTILITY = "PortNameForPrinterUtility";
        public const string KEY_DEVICECLASS = "DeviceClass";
        public const string VAL_TSP100IV_DEVICECLASS = "15";
        public const string VAL_TSP100IVJ_DEVICECLASS = "16";
        public const string KEY_MODEL = "Model";
        public const string VAL_TSP100IV_MODEL = "TSP100IV";
    }
}
