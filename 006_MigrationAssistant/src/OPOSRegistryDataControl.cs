/*
 * Prepares OPOS drivers for one printer queue. It re-registers the COM control and service object
 * files with regsvr32, then writes one registry key per cash drawer and per POS printer under HKLM
 * SOFTWARE\OLEforRetail\ServiceOPOS, plus a logical-name value for each device that points at that
 * key. SetOPOSDriver drives the work: it derives port, model and interface strings from the
 * queue's port name, then for each device copies that device's settings into the private
 * properties and calls the matching registration and logical-name methods. Those properties are
 * state shared between the calls. Common parameters must therefore be set before a device is
 * registered, and a device must be registered before its logical names are added.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using MivaDex.Helpers.CommandBuilders;
using MivaDex.Helpers.Registry;
using RegFact = MivaDex.Helpers.Registry.Factory;
using Win32Reg = Microsoft.Win32.Registry;

namespace MigrationAssistant
{
    class OPOSRegistryDataControl
    {
        private string PrinterQueueName { get; set; }
        /// <summary>
        /// Defaults that hold until SetOPOSDriver overwrites them; the 576 line width is the same
        /// value ConvertPaperWidth returns for a 72 mm width.
        /// </summary>
        private string POSPrinterCapRecNvBitImage { get; set; } = "0";
        private string POSPrinterCapRecPaperCut { get; set; } = "1";
        private string POSPrinterDeviceClass { get; set; } = "15";
        private string POSPrinterModelNameForPrinterUtility { get; set; } = "TSP100IV";
        private string POSPrinterRecLineWidth { get; set; } = "576";
        private string POSPrinterTimeout { get; set; } = "10000";
        private string CashDrawerActive { get; set; } = "0";
        private string CashDrawerCapStatus { get; set; } = "1";
        private string CashDrawerChannel1 { get; set; } = "1";
        private string CashDrawerOffPulse { get; set; } = "200";
        private string CashDrawerOnPulse { get; set; } = "200";
        private string CashDrawerTimeout { get; set; } = "10000";

        public OPOSRegistryDataControl(string printerQueueName)
        {
            PrinterQueueName = printerQueueName;
        }

        /// <summary>
        /// Per-device values with no default; SetOPOSCommonParameter fills all of them except the
        /// two device names, which the device loops in SetOPOSDriver set.
        /// </summary>
        private string POSPrinterDeviceName { get; set; }
        private string POSPrinterDescription { get; set; }
        private string POSPrinterInterface { get; set; }
        private string POSPrinterModel { get; set; }
        private string POSPrinterPort { get; set; }
        private string POSPrinterPortNameForPrinterUtility { get; set; }
        private string CashDrawerDeviceName { get; set; }
        private string CashDrawerDescription { get; set; }
        private string CashDrawerInterface { get; set; }
        private string CashDrawerModel { get; set; }
        private string CashDrawerPort { get; set; }

        /// <summary>
        /// True when the string contains double byte anywhere in it; SetOPOSDriver only reaches
        /// this through a non-null encoding.
        /// </summary>
        private bool IsDBCS(string characterEncoding)
        {
            bool rt = false;
            if (characterEncoding.Contains("double byte"))
            {
                rt = true;
            }
            return rt;
        }

        /// <summary>
        /// Picks one of three port kinds from the queue's port name, tested in this order: a name
        /// containing USB, then a name containing COM, handled as Bluetooth, and anything else,
        /// parsed as a dotted IPv4 address for Ethernet. Each branch sets the same properties for
        /// both devices, and only the printer model gets the -J suffix.
        /// </summary>
        private void SetOPOSCommonParameter(string characterEncoding)
        {
            // Printer Port
            PrinterControl printerControl = new PrinterControl();
            string portName = printerControl.GetPortName(PrinterQueueName);
            string dbcsStr = string.Empty;

            // Printer Emulation
            POSPrinterDeviceClass = "15";

            // DBCS
            if (IsDBCS(characterEncoding))
            {
                // A double-byte encoding moves the device class from 15 to 16; the reset to 15
                // above keeps the value from one call from carrying into the next.
                dbcsStr = "-J";
                POSPrinterDeviceClass = "16";
            }

            // USB
            if (portName.Contains("USB"))
            {
                POSPrinterPortNameForPrinterUtility = "USBPRN:" + PrinterQueueName;

                // Both devices share one port value, so a port name of USB001 gives 0 for each.
                CashDrawerPort = MapUSBPrnPort(portName);
                POSPrinterPort = MapUSBPrnPort(portName);

                CashDrawerModel = "TSP100IVU";
                CashDrawerInterface = "64";
                POSPrinterModel = $"TSP100IVU{dbcsStr}";
                POSPrinterInterface = "64";

                CashDrawerDescription = $"SMJ {CashDrawerModel} OPOS CashDrawer";
                POSPrinterDescription = $"SMJ {POSPrinterModel} OPOS POSPrinter";
                return;
            }

            // Bluetooth
            if (portName.Contains("COM"))
            {
                // The last character of the port name is dropped, both here and in
                // MapBluetoothPort, so BT: is followed by the COM name alone.
                POSPrinterPortNameForPrinterUtility = "BT:" + portName.Substring(0, portName.Length - 1);

                CashDrawerPort = MapBluetoothPort(portName);
                POSPrinterPort = MapBluetoothPort(portName);

                CashDrawerModel = "TSP100IVB";
                CashDrawerInterface = "65536";
                POSPrinterModel = $"TSP100IVB{dbcsStr}";
                POSPrinterInterface = "65536";

                CashDrawerDescription = $"SMJ {CashDrawerModel} OPOS CashDrawer";
                POSPrinterDescription = $"SMJ {POSPrinterModel} OPOS POSPrinter";
                return;
            }

            // Ethenet
            POSPrinterPortNameForPrinterUtility = "TCP:" + portName;

            // A port name that is not four dot-separated byte values throws inside MapIPAddress.
            CashDrawerPort = MapIPAddress(portName);
            POSPrinterPort = MapIPAddress(portName);

            CashDrawerModel = "TSP100IVE";
            CashDrawerInterface = "1024";
            POSPrinterModel = $"TSP100IVE{dbcsStr}";
            POSPrinterInterface = "1024";

            CashDrawerDescription = $"SMJ {CashDrawerModel} OPOS CashDrawer";
            POSPrinterDescription = $"SMJ {POSPrinterModel} OPOS POSPrinter";

        }

        /// <summary>
        /// Reverses the four parts, writes each as two hex digits and parses the result as a signed
        /// 32-bit int, returned as a decimal string. Parts 1, 2, 3 and 4 give hex 04030201 and the
        /// string 67305985. HexNumber parsing keeps the sign bit, so a last part of 128 or more
        /// gives a negative number. A part over 255, or fewer than four parts, throws.
        /// </summary>
        private string MapIPAddress(string portName)
        {
            var splitIpAddr = portName.Split('.');
            var ipField30 = byte.Parse(splitIpAddr[3]);
            var ipField20 = byte.Parse(splitIpAddr[2]);
            var ipField10 = byte.Parse(splitIpAddr[1]);
            var ipField00 = byte.Parse(splitIpAddr[0]);

            return int.Parse($"{ipField30:X2}{ipField20:X2}{ipField10:X2}{ipField00:X2}",
                NumberStyles.HexNumber).ToString();
        }
        /// <summary>
        /// Drops the first three characters, parses the rest as an integer and subtracts one, so
        /// USB001 gives 0 and USB003 gives 2; a remainder that is not numeric throws.
        /// </summary>
        public static string MapUSBPrnPort(string portName)
        {
            return (int.Parse(portName.Substring(3)) - 1).ToString();
        }
        /// <summary>
        /// Numbers ports like MapUSBPrnPort after first dropping the last character, so COM5
        /// followed by one more character gives 4.
        /// </summary>
        private string MapBluetoothPort(string portName)
        {
            portName = portName.Substring(0, portName.Length - 1);
            return (int.Parse(portName.Substring(3)) - 1).ToString();
        }

        /// <summary>
        /// Any width containing 72 maps to 576 and every other width, 51mm included, maps to 408; a
        /// null width throws.
        /// </summary>
        private string ConvertPaperWidth(string paperWidth)
        {
            string rt = "408";
            if (paperWidth.Contains("72"))
            {
                rt = "576";
            }
            return rt;
        }

        /// <summary>
        /// Reads InstallPath from HKLM and appends the file names with no separator, so the stored
        /// path must already end in one; this method handles the .ocx controls.
        /// </summary>
        private void OPOSCORegistry()
        {
            // OLE for Retail POS COM Control registry
            string installPathRegkey = @"SOFTWARE\MivaDex\PSAInstaller\mPOP";
            string installPathRegName = "InstallPath";
            object installPath = RegFact.I.New_RegistryPlumber().ReadKeyValue(Win32Reg.LocalMachine, installPathRegkey, installPathRegName, Microsoft.Win32.RegistryValueKind.String);

            string posPrinterPath = (string)installPath + "OPOSPOSPrinter.ocx";
            string cashDrawerPath = (string)installPath + "OPOSCashDrawer.ocx";

            RegisterOLEControl(posPrinterPath);
            RegisterOLEControl(cashDrawerPath);
        }

        /// <summary>
        /// Same install path lookup as OPOSCORegistry, here for the service object DLLs.
        /// </summary>
        private void OPOSSORegistry()
        {
            // OLE for Retail POS COM Service Object registry
            string installPathRegkey = @"SOFTWARE\MivaDex\PSAInstaller\mPOP";
            string installPathRegName = "InstallPath";
            object installPath = RegFact.I.New_RegistryPlumber().ReadKeyValue(Win32Reg.LocalMachine, installPathRegkey, installPathRegName, Microsoft.Win32.RegistryValueKind.String);

            string posPrinterPath = (string)installPath + "POSPrinterSO.dll";
            string cashDrawerPath = (string)installPath + "CashDrawerSO.dll";

            RegisterOLEControl(posPrinterPath);
            RegisterOLEControl(cashDrawerPath);
        }

        /// <summary>
        /// Unregisters and then registers, both silently through /s, and waits for each regsvr32
        /// run to finish before the next one starts.
        /// </summary>
        private void RegisterOLEControl(string path)
        {
            // Unregister OLE control
            Process unregisterProcess = Process.Start("regsvr32", $"/u /s \"{path}\"");
            unregisterProcess.WaitForExit();

            // Register OLE control
            Process registerProcess = Process.Start("regsvr32", $"/s \"{path}\"");
            registerProcess.WaitForExit();

            if (registerProcess == null)
            {
                throw new Exception("Couldn't start process.");
            }
        }

        internal void SetOPOSDriver(OPOS oposSettings, string characterEncoding)
        {
            // Both COM registrations run on every call, before any device key is written.
            OPOSCORegistry();

            OPOSSORegistry();

            // Common paramaters
            if (characterEncoding != null)
            {
                // When characterEncoding is null this step is skipped, and port, model, interface
                // and description keep whatever values they already hold.
                SetOPOSCommonParameter(characterEncoding);
            }

            // CashDrawer Paramaters
            if (oposSettings.cash_drawer_list.Count != 0)
            {
                // Set CashDrawer Environment
                foreach (var cashDrawerSetting in oposSettings.cash_drawer_list)
                {
                    // Paramater
                    CashDrawerActive = cashDrawerSetting.active;
                    CashDrawerCapStatus = cashDrawerSetting.cap_status;
                    CashDrawerChannel1 = cashDrawerSetting.channel1;
                    CashDrawerOffPulse = cashDrawerSetting.off_pulse;
                    CashDrawerOnPulse = cashDrawerSetting.on_pulse;
                    // The timeout is always written as 10000, whatever the settings hold.
                    CashDrawerTimeout = "10000";
                    CashDrawerDeviceName = cashDrawerSetting.name;

                    // Registration runs with overwrite on, which also deletes the logical names
                    // already mapped to this device name, so adding the same names again passes
                    // the duplicate check. A logical name held by a different device still throws
                    // ArgumentException and stops the remaining devices.
                    CreateCashDrawerPrinterRegistration(true);
                    foreach (string logicalName in cashDrawerSetting.logical_device_list)
                    {
                        AddCashDrawerLogicalName(logicalName);
                    }
                }
            }

            // POSPrinter Paramaters
            if (oposSettings.pos_printer_list.Count != 0)
            {
                // Same sequence as for cash drawers: only the name and line width come from each
                // entry, and the timeout is set to 10000.
                foreach (var printerSetting in oposSettings.pos_printer_list)
                {
                    // Paramater
                    POSPrinterRecLineWidth = ConvertPaperWidth(printerSetting.rec_line_width);
                    POSPrinterTimeout = "10000";
                    POSPrinterDeviceName = printerSetting.name;

                    CreatePOSPrinterRegistration(true);
                    foreach (string logicalName in printerSetting.logical_device_list)
                    {
                        AddPOSPrinterLogicalName(logicalName);
                    }
                }
            }
        }

        /// <summary>
        /// When the device key exists and overwriteExisting is true, the key is deleted along with
        /// every value under the POSPrinter key whose data equals the device name, which are its
        /// logical names. The key is then recreated, and all values from the current properties are
        /// written as strings in one call.
        /// </summary>
        private void CreatePOSPrinterRegistration(bool overwriteExisting)
        {
            // Get Registry
            IRegistryPlumber registryManage = RegFact.I.New_RegistryPlumber();

            // Compare DeviceName in Registry
            if (registryManage.DoesKeyExist(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter\" + POSPrinterDeviceName))
            {
                if (overwriteExisting)
                {
                    // Delete DeviceName in Registry
                    registryManage.DeleteKey(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter\" + POSPrinterDeviceName);
                    // Delete LogicalName in Registry
                    foreach (DictionaryEntry item in registryManage.ReadKeyValues(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter",
                        Microsoft.Win32.RegistryValueKind.String))
                    {
                        if (POSPrinterDeviceName == (string)item.Value)
                        {
                            registryManage.DeleteKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter", (string)item.Key);
                        }
                    }
                }
                else
                {
                    // Get DeviceName in Registry
                    registryManage.GetSubKeyNames(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter");
                }
            }

            // Create Key
            registryManage.CreateKey(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter\" + POSPrinterDeviceName);

            // Make KeyValues
            Hashtable keyValuesTable = new Hashtable();
            keyValuesTable["ModelNameForPrinterUtility"] = POSPrinterModelNameForPrinterUtility;
            keyValuesTable["PortNameForPrinterUtility"] = POSPrinterPortNameForPrinterUtility;
            // An empty name writes the key's default value.
            keyValuesTable[""] = "SMJ.OPOSPOSPrinter.Service.Mobile";
            keyValuesTable["Service"] = "POSPrinterSO.dll";
            keyValuesTable["Version"] = "1.13";
            keyValuesTable["DeviceClass"] = POSPrinterDeviceClass;
            keyValuesTable["Emulation"] = "1";
            keyValuesTable["Model"] = POSPrinterModel;
            keyValuesTable["Description"] = POSPrinterDescription;
            keyValuesTable["Interface"] = POSPrinterInterface;
            keyValuesTable["Port"] = POSPrinterPort;
            keyValuesTable["Baud"] = "9600";
            keyValuesTable["Parity"] = "0";
            keyValuesTable["Data"] = "1";
            keyValuesTable["Stop"] = "0";
            keyValuesTable["FlowControl"] = "1";
            keyValuesTable["Timeout"] = POSPrinterTimeout;
            keyValuesTable["CapRecNvBitImage"] = POSPrinterCapRecNvBitImage;
            keyValuesTable["CapRecPaperCut"] = POSPrinterCapRecPaperCut;
            keyValuesTable["RecDotsToPaperCut"] = "120";
            keyValuesTable["RecDotsToTearBar"] = "120";
            keyValuesTable["RecLineWidth"] = POSPrinterRecLineWidth;

            // Write Values
            registryManage.WriteKeyValues(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter\" + POSPrinterDeviceName, keyValuesTable, Microsoft.Win32.RegistryValueKind.String);
        }

        /// <summary>
        /// Mirrors CreatePOSPrinterRegistration under the CashDrawer key, using the cash drawer
        /// properties.
        /// </summary>
        private void CreateCashDrawerPrinterRegistration(bool overwriteExisting)
        {
            // Get Registry
            IRegistryPlumber registryManage = RegFact.I.New_RegistryPlumber();

            // Compare DeviceName in Registry
            if (registryManage.DoesKeyExist(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\" + CashDrawerDeviceName))
            {
                if (overwriteExisting)
                {
                    // Delete DeviceName in Registry
                    registryManage.DeleteKey(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\" + CashDrawerDeviceName);
                    // Delete LogicalName in Registry
                    foreach (DictionaryEntry item in registryManage.ReadKeyValues(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer",
                        Microsoft.Win32.RegistryValueKind.String))
                    {
                        if (CashDrawerDeviceName == (string)item.Value)
                        {
                            registryManage.DeleteKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer", (string)item.Key);
                        }
                    }
                }
                else
                {
                    // Get DeviceName in Registry
                    registryManage.GetSubKeyNames(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer");
                }
            }

            // Create Key
            registryManage.CreateKey(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\" + CashDrawerDeviceName);

            // Make KeyValues
            Hashtable keyValuesTable = new Hashtable();
            string cashDrawerModel = CashDrawerModel;
            string cashDrawerDescription = CashDrawerDescription;
            // A Channel1 of 0 appends (2) to the model and description, so model M is written as
            // M(2); the local copies keep the suffix out of CashDrawerModel, so the next drawer
            // starts from the plain model.
            if (CashDrawerChannel1 == "0")
            {
                cashDrawerDescription = $"SMJ {CashDrawerModel}(2) OPOS CashDrawer";
                cashDrawerModel += "(2)";
            }
            keyValuesTable[""] = "SMJ.OPOSCashDrawer.Service.2009";
            keyValuesTable["Service"] = "CashDrawerSO.dll";
            keyValuesTable["Version"] = "1.13";
            keyValuesTable["Model"] = cashDrawerModel;
            keyValuesTable["Description"] = cashDrawerDescription;
            keyValuesTable["Emulation"] = "1";
            keyValuesTable["Interface"] = CashDrawerInterface;
            keyValuesTable["Port"] = CashDrawerPort;
            keyValuesTable["Baud"] = "9600";
            keyValuesTable["Parity"] = "0";
            keyValuesTable["Data"] = "1";
            keyValuesTable["Stop"] = "0";
            keyValuesTable["FlowControl"] = "1";
            keyValuesTable["Timeout"] = CashDrawerTimeout;
            keyValuesTable["Channel1"] = CashDrawerChannel1;
            keyValuesTable["OffPulse"] = CashDrawerOffPulse;
            keyValuesTable["OnPulse"] = CashDrawerOnPulse;
            keyValuesTable["CapStatus"] = CashDrawerCapStatus;
            keyValuesTable["Active"] = CashDrawerActive;

            // Write Values
            registryManage.WriteKeyValues(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer\" + CashDrawerDeviceName, keyValuesTable, Microsoft.Win32.RegistryValueKind.String);
        }

        /// <summary>
        /// A successful read means the name already exists, and the method throws
        /// ArgumentException; an IOException from the read is taken to mean the name is absent. The
        /// value written maps the logical name to POSPrinterDeviceName, the same pairing that
        /// CreatePOSPrinterRegistration deletes by matching value data.
        /// </summary>
        private void AddPOSPrinterLogicalName(string logicalName)
        {
            // Get Registry
            IRegistryPlumber registryManage = RegFact.I.New_RegistryPlumber();

            // Compare LogicalName in Registry
            bool isExistLogicalName = false;
            try
            {
                registryManage.ReadKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter", logicalName, Microsoft.Win32.RegistryValueKind.String);
                isExistLogicalName = true;
            }
            catch (IOException)
            {

            }
            if (isExistLogicalName)
            {
                throw new ArgumentException();
            }

            // Create LogicalName in Registry
            registryManage.WriteKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\POSPrinter", logicalName, POSPrinterDeviceName,
                Microsoft.Win32.RegistryValueKind.String);
        }
        /// <summary>
        /// Same check and write as AddPOSPrinterLogicalName, under the CashDrawer key and pointing
        /// at CashDrawerDeviceName; exception types from the read other than IOException are not
        /// caught.
        /// </summary>
        private void AddCashDrawerLogicalName(string logicalName)
        {
            // Get Registry
            IRegistryPlumber registryManage = RegFact.I.New_RegistryPlumber();

            // Compare LogicalName in Registry
            bool isExistLogicalName = false;
            try
            {
                registryManage.ReadKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer", logicalName, Microsoft.Win32.RegistryValueKind.String);
                isExistLogicalName = true;
            }
            catch (IOException)
            {

            }
            if (isExistLogicalName)
            {
                throw new ArgumentException();
            }

            // Create LogicalName in Registry
            registryManage.WriteKeyValue(Win32Reg.LocalMachine, @"SOFTWARE\OLEforRetail\ServiceOPOS\CashDrawer", logicalName, CashDrawerDeviceName,
                Microsoft.Win32.RegistryValueKind.String);
        }
    }
}
