/*
 * Finds USB printers on Windows from three sources: registry entries under the USB enumeration key
 * that are linked to class-printer or HID device keys, live device interfaces enumerated through
 * SetupAPI, and USB serial (CDC) ports listed in the serial-comm registry key. GetPrinters pairs
 * each stored class printer with a live USB print interface that has the same port number and can
 * be opened. It pairs each stored HID device whose vendor ID equals ConnectionConstants.VendorId
 * with an openable HID interface that has the same product ID, copying the device path and product
 * name across. CDC entries are appended as found. GetPrinter runs that discovery and returns the
 * first entry matching an identifier. Off Windows, GetPrinters returns an empty list, while
 * CheckAvailability and GetPrinter throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MivaDex.VelvoRia.Internal.Const;
using MivaDex.VelvoRia.Internal.Enum;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.NoEncryption;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia.Internal.SystemManager
{
    /// <summary>
    /// Has only static members and keeps no state between calls, so every discovery rereads the
    /// registry and SetupAPI from scratch.
    /// </summary>
    internal class PrinterEnumerator
    {
        /// <summary>
        /// Prefixes searched for in device IDs, hardware IDs and registry key names; the four
        /// characters after each are read as the vendor, product or revision number.
        /// </summary>
        private static readonly string VID_ = "VID_";
        private static readonly string PID_ = "PID_";
        private static readonly string REV_ = "REV_";
        /// <summary>
        /// A Win32_PnPEntity device ID must start with this prefix to be taken as a USB print
        /// device in GetExistingUsbPrinters.
        /// </summary>
        private static readonly string USBPRINT = "USBPRINT";

        /// <summary>SetupAPI and the printer registry exist only on Windows.</summary>
        private static bool IsAvailable => Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Elsewhere opening a USB printer ends in NotSupportedInterface.
        /// </summary>
        public static void CheckAvailability()
        {
            // GetPrinter calls this first, so a lookup off Windows fails with an exception, where
            // a plain GetPrinters call returns an empty list instead.
            if (!IsAvailable)
            {
                throw new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.NotSupportedInterface));
            }
        }

        /// <summary>
        /// Get Available printers currently recongnized by the OS.
        /// </summary>
        /// <returns>Printers.</returns>
        public static IEnumerable<UsbPrinterInformation> GetPrinters()
        {
            List<UsbPrinterInformation> printerList = new List<UsbPrinterInformation>();
            // Elsewhere no USB printer is seen, so a discovery finds none and finishes.
            if (!IsAvailable)
            {
                return printerList;
            }

            // Get Usb/Class printer
            IEnumerable<UsbPrinterInformation> storedClassPrinters = GetStoredPrinters(PrinterConnectionType.Class);
            // Read once into a list and then walked again for every stored class printer, so the
            // SetupAPI enumeration runs only one time per discovery.
            IEnumerable<UsbPrinterInformation> win32UsbPrinterInformations = GetWin32UsbPrinterInformations();
            foreach (UsbPrinterInformation storedClassPrinter in storedClassPrinters)
            {
                foreach (UsbPrinterInformation win32UsbPrinterInformation in win32UsbPrinterInformations)
                {
                    // A stored registry entry counts as connected only if a live print interface
                    // reports the same port number. The first such interface wins, and stored
                    // entries with no match are dropped. For example, a stored printer on port 2
                    // is kept only when an interface whose registry port value is 2 was found and
                    // opened.
                    if (storedClassPrinter.PortNumber == win32UsbPrinterInformation.PortNumber)
                    {
                        storedClassPrinter.DeviceClass = PrinterConnectionType.Class;
                        storedClassPrinter.DevicePath = win32UsbPrinterInformation.DevicePath;
                        storedClassPrinter.ProductName = win32UsbPrinterInformation.ProductName;
                        printerList.Add(storedClassPrinter);
                        break;
                    }
                }
            }

            // Get UsbHid printer
            IEnumerable<UsbPrinterInformation> storedUsbHidPrinters = GetStoredPrinters(PrinterConnectionType.UsbHid);
            IEnumerable<UsbPrinterInformation> win32UsbHidPrinterInformations = GetWin32UsbHidInformations();
            foreach (UsbPrinterInformation storedUsbHidPrinter in storedUsbHidPrinters)
            {
                // Stored HID devices from other vendors are skipped. The live HID entry's own
                // vendor ID is never compared, only its product ID on the next test.
                if (storedUsbHidPrinter.VendorId == ConnectionConstants.VendorId)
                {
                    foreach (UsbPrinterInformation win32UsbHidPrinterInformation in win32UsbHidPrinterInformations)
                    {
                        if (storedUsbHidPrinter.ProductId == win32UsbHidPrinterInformation.ProductId)
                        {
                            storedUsbHidPrinter.DeviceClass = PrinterConnectionType.UsbHid;
                            storedUsbHidPrinter.DevicePath = win32UsbHidPrinterInformation.DevicePath;
                            storedUsbHidPrinter.ProductName = win32UsbHidPrinterInformation.ProductName;
                            printerList.Add(storedUsbHidPrinter);
                            break;
                        }
                    }
                }
            }

            // Get Usb(CDC) printer
            IEnumerable<UsbPrinterInformation> usbCdcPrinterInformations = GetUsbCdcInformations();
            // CDC entries need no pairing, because GetUsbCdcInformations already sets DeviceClass,
            // DevicePath, ProductName and the IDs itself.
            foreach (UsbPrinterInformation usbCdcInformation in usbCdcPrinterInformations)
            {
                printerList.Add(usbCdcInformation);
            }

            // Order is class printers, then HID, then CDC, and GetPrinter takes the first match in
            // this order.
            return printerList;
        }

        /// <summary>
        /// Get the printer specified by the Identifier.
        /// </summary>
        /// <param name="identifier">Printer identifier.</param>
        /// <returns>An instance of UsbPrinterInformation class or null.</returns>
        public static UsbPrinterInformation GetPrinter(string identifier)
        {
            // Throws off Windows before any enumeration is attempted.
            CheckAvailability();
            UsbPrinterInformation usbPrinterInformation = null;

            // Each call runs a full discovery, so the result reflects the devices present at call
            // time.
            IEnumerable<UsbPrinterInformation> availablePrinterList = GetPrinters();
            foreach (UsbPrinterInformation usbPrinterInformationTemp in availablePrinterList)
            {
                bool printerMatch = false;
                // The fixed sentinel identifier matches every entry, so the first printer in
                // discovery order is taken, unless one of the port patterns below also accepts the
                // identifier and replaces the result.
                printerMatch |= identifier.Equals("FirstFoundDevice__DefinedByStar");
                // A serial-number match counts only when the identifier fits none of the three
                // port patterns, because each of those branches assigns printerMatch outright
                // instead of adding to it.
                printerMatch |= (usbPrinterInformationTemp.UsbSerialNumber != null && usbPrinterInformationTemp.UsbSerialNumber.Equals(identifier));
                if (BluetoothPatterns.IsUsbPort(identifier))
                {
                    // The text after the UsbInterface prefix is parsed as the port number. For
                    // example, the prefix followed by "3" selects the entry with PortNumber 3.
                    printerMatch = (usbPrinterInformationTemp.PortNumber == int.Parse(identifier.Substring(ConnectionConstants.UsbInterface.Length)));
                }
                else if (BluetoothPatterns.IsVidPidPort(identifier))
                {
                    // The VID/PID form is compared to Name. CDC entries build Name as
                    // "VID_XXXX&PID_XXXX" in upper-case hex, while class and HID entries carry the
                    // registry device key name.
                    printerMatch = (usbPrinterInformationTemp.Name == identifier);
                }
                else if (BluetoothPatterns.IsComPort(identifier))
                {
                    // The COM form is rebuilt from the entry's port: ComInterface followed by "5"
                    // matches PortNumber 5. For CDC entries, that number comes from the "(COMn)"
                    // part of the friendly name.
                    printerMatch = ((ConnectionConstants.ComInterface + usbPrinterInformationTemp.PortNumber.ToString()) == identifier);
                }

                if (printerMatch)
                {
                    usbPrinterInformation = usbPrinterInformationTemp;
                    break;
                }
            }
            // Null when no entry matched, including when discovery found nothing.
            return usbPrinterInformation;
        }

        /// <summary>
        /// Get list of printers currently stored in the OS. The printer might not be connected even tho exists.
        /// </summary>
        /// <returns>List of instance of UsbPrinterInformation.</returns>
        private static IEnumerable<UsbPrinterInformation> GetStoredPrinters(PrinterConnectionType deviceClassType)
        {
            string ROOT;

            // Selects which registry branch holds the child device keys; any type other than
            // UsbHid falls back to the USB print branch.
            switch (deviceClassType)
            {
                case PrinterConnectionType.UsbHid:
                    ROOT = RegistryConstants.RegistryKeys.HidKey;
                    break;
                case PrinterConnectionType.Class:
                default:
                    ROOT = RegistryConstants.RegistryKeys.UsbPrintKey;
                    break;
            }

            List<UsbPrinterInformation> usbPrinterInformation = new List<UsbPrinterInformation>();

            // Walks every device key under the USB enumeration key; each one holds one subkey per
            // device instance.
            string[] subKeys = RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, RegistryConstants.RegistryKeys.UsbKey);
            foreach (string vidPidSubKey in subKeys)
            {
                // Keys without both VID_ and PID_ are skipped; the parsed IDs are stored on every
                // entry built from this key.
                if (!CheckVidPid(vidPidSubKey, out int VID, out int PID))
                {
                    continue;
                }

                string vidpidpath = Path.Combine(RegistryConstants.RegistryKeys.UsbKey, vidPidSubKey);

                foreach (string serialSubKey in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, vidpidpath))
                {
                    string serialPath = Path.Combine(vidpidpath, serialSubKey);

                    // deviceDesc holds the instance's ParentIdPrefix value, which is later
                    // compared with the child device keys, and driver holds its hardware ID list.
                    // Instances lacking either value are skipped.
                    object deviceDesc = RegistryExtensions.GetValue(Registry.LocalMachine, serialPath, RegistryConstants.DevicePropertyKeys.ParentIdPrefixValue);
                    object driver = RegistryExtensions.GetValue(Registry.LocalMachine, serialPath, RegistryConstants.DevicePropertyKeys.HardwareIdPropertyValue);

                    if (deviceDesc == null || driver == null)
                    {
                        continue;
                    }

                    string deviceDescStr = deviceDesc.ToString();

                    // Only the first hardware ID string is searched for the REV_ prefix.
                    int revIdx = ((string[])driver)[0].IndexOf(REV_, System.StringComparison.OrdinalIgnoreCase);
                    int hardwareRevisionInt;

                    // The four characters after REV_ are parsed as a decimal number, so "REV_0100"
                    // gives 100. A missing prefix or non-digit characters skip the instance.
                    if (revIdx == -1 || !int.TryParse(((string[])driver)[0].Substring(revIdx + REV_.Length, 4), out hardwareRevisionInt))
                    {
                        continue;
                    }

                    string validSerialNumberStr = null;
                    // An alphanumeric instance key name is used directly as the serial number.
                    // Otherwise the serial is looked up on a sibling device whose ParentIdPrefix
                    // equals this name's first three '&' parts, and it may stay null.
                    if (BluetoothPatterns.IsAlphanumeric(serialSubKey))
                    {
                        validSerialNumberStr = serialSubKey;
                    }
                    else
                    {
                        validSerialNumberStr = GetSerialNumberByDeviceID(serialSubKey);
                    }

                    // Compares this USB instance against every instance key of every device under
                    // the chosen branch.
                    foreach (string storedDeviceClassTypeKey in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, ROOT))
                    {
                        string storedDeviceClassTypePath = Path.Combine(ROOT, storedDeviceClassTypeKey);

                        foreach (string storedVidPidSerialDeviceClassTypeKey in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, storedDeviceClassTypePath))
                        {
                            // Cuts the instance key name at its last '&' to get its parent prefix:
                            // "P&Q&R&X" becomes "P&Q&R".
                            string storedVidPidSerialDeviceClassTyperPathStr = storedVidPidSerialDeviceClassTypeKey.Substring(0, storedVidPidSerialDeviceClassTypeKey.LastIndexOf("&"));

                            // An equal prefix ties the child printer or HID instance to this USB
                            // instance. Several matching children each add their own entry.
                            if (deviceDescStr.Equals(storedVidPidSerialDeviceClassTyperPathStr))
                            {
                                int portNumber = 0;

                                switch (deviceClassType)
                                {
                                    case PrinterConnectionType.UsbHid:
                                        // HID entries carry no port; GetPrinters pairs them by
                                        // product ID instead.
                                        portNumber = 0;
                                        break;
                                    case PrinterConnectionType.Class:
                                    default:
                                        // The part after the last '&' has the UsbInterface text
                                        // removed and is parsed as the port number, which
                                        // GetPrinters later matches against the live interface's
                                        // port.
                                        portNumber = int.Parse(storedVidPidSerialDeviceClassTypeKey.Substring(storedVidPidSerialDeviceClassTypeKey.LastIndexOf("&") + 1).Replace(ConnectionConstants.UsbInterface, ""));
                                        break;
                                }

                                // Name is the device key under the branch, not the instance key,
                                // and ParentIdPrefix keeps the matched prefix.
                                usbPrinterInformation.Add(new UsbPrinterInformation
                                {
                                    Name = storedDeviceClassTypeKey,
                                    PortNumber = portNumber,
                                    ProductId = PID,
                                    VendorId = VID,
                                    HardwareRevision = hardwareRevisionInt,
                                    UsbSerialNumber = validSerialNumberStr,
                                    ParentIdPrefix = deviceDescStr
                                });
                            }
                        }
                    }
                }
            }

            return usbPrinterInformation;
        }

        /// <summary>
        /// Get serial number from specified deviceID. This is for printers those doesn't have valid serial number
        /// </summary>
        private static string GetSerialNumberByDeviceID(string deviceID)
        {
            // Needs at least three '&'-separated parts, otherwise no serial can be found and null
            // is returned.
            string[] ids = deviceID.Split(new char[] { '&' });
            if (ids.Length < 3)
            {
                return null;
            }

            string serialNumber = null;
            // Rejoins the first three parts, so "a&b&c&d" becomes "a&b&c", which is compared with
            // each device's ParentIdPrefix value.
            string vidpidPath = ids[0] + '&' + ids[1] + '&' + ids[2];

            foreach (string key in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, RegistryConstants.RegistryKeys.UsbKey))
            {
                string path = Path.Combine(RegistryConstants.RegistryKeys.UsbKey, key);

                foreach (string serialKey in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, path))
                {
                    // Only instances with alphanumeric key names are considered, since their names
                    // serve as serial numbers.
                    if (BluetoothPatterns.IsAlphanumeric(serialKey))
                    {
                        string deviceSubPath = Path.Combine(path, serialKey);

                        object deviceIsPresent = RegistryExtensions.GetValue(Registry.LocalMachine, deviceSubPath, RegistryConstants.DevicePropertyKeys.ParentIdPrefixValue);

                        if (deviceIsPresent != null)
                        {
                            if (vidpidPath.Equals(deviceIsPresent.ToString()))
                            {
                                serialNumber = serialKey;
                                // This only leaves the inner loop. The scan of the remaining
                                // device keys goes on, so a later match overwrites the value and
                                // the last match wins.
                                break;
                            }
                        }
                    }
                }
            }
            return serialNumber;
        }

        /// <summary>
        /// Get UsbPrinterInformation of existing Usb printer.
        /// </summary>
        /// <returns>List of UsbPrinterInformation of installed printers.</returns>
        private static IEnumerable<UsbPrinterInformation> GetExistingUsbPrinters()
        {
            // Reads print devices through WMI instead of the registry or SetupAPI, returning name,
            // port and a lower-cased parent prefix for each.
            List<UsbPrinterInformation> printerList = new List<UsbPrinterInformation>();

            // Get USB printer
            using (ManagementClass managementClass = new ManagementClass("Win32_PnPEntity"))
            {
                foreach (ManagementObject managementObject in managementClass.GetInstances())
                {
                    // Disposes each WMI instance once it has been read.
                    using (managementObject)
                    {
                        string deviceId = ManagementExtensions.GetDeviceId(managementObject);
                        if ((deviceId == null) || !deviceId.StartsWith(USBPRINT))
                        {
                            continue;
                        }

                        // A device ID such as "USBPRINT\Model\P&Q&R&X" is split on backslashes:
                        // the second segment becomes Name, and the third is cut at its last '&'
                        // and lower-cased to "p&q&r".
                        string deviceName = deviceId.Split(new string[] { "\\" }, StringSplitOptions.None)[1];
                        // The port comes from the text after the last '&' with the UsbInterface
                        // text removed, parsed as an integer.
                        int portNumber = int.Parse(deviceId.Substring(deviceId.LastIndexOf("&") + 1).Replace(ConnectionConstants.UsbInterface, ""));
                        string parentSuffix = deviceId.Split(new string[] { "\\" }, StringSplitOptions.None)[2];
                        parentSuffix = parentSuffix.Substring(0, parentSuffix.LastIndexOf("&")).ToLower();

                        UsbPrinterInformation usbPrinterInformation = new UsbPrinterInformation
                        {
                            Name = deviceName,
                            PortNumber = portNumber,
                            ParentIdPrefix = parentSuffix
                        };

                        printerList.Add(usbPrinterInformation);
                    }
                }
            }

            return printerList;
        }

        /// <summary>
        /// Enumerates USB print class interfaces through SetupAPI. It keeps those whose interface
        /// registry key holds a DWORD port-number value, that can be opened for read and write, and
        /// whose bus-reported description can be read. Each kept interface yields its port, device
        /// path and product name.
        /// </summary>
        private static IEnumerable<UsbPrinterInformation> GetWin32UsbPrinterInformations()
        {
            List<UsbPrinterInformation> printerList = new List<UsbPrinterInformation>();

            Guid guid = Win32Api.GUID_DEVINTERFACE_USBPRINT;
            Win32Api.DEVPROPKEY devPropKey = Win32Api.DEVPKEY_Device_BusReportedDeviceDesc;
            Win32Api.DEVPROPTYPE devPropType = Win32Api.DEVPROPTYPE.DEVPROP_TYPE_EMPTY;

            // Unlike the HID search, DIGCF_PRESENT is not passed, so interfaces of absent devices
            // are listed too. The open test below is what drops entries that cannot be reached.
            IntPtr nDevInfo = Win32Api.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero,
                Win32Api.DiGetClassFlags.DIGCF_DEVICEINTERFACE);

            if (nDevInfo != Win32Api.INVALID_HANDLE_VALUE)
            {
                UInt32 devInterfaceIndex = 0;
                // The index rises by one per pass, and the loop ends at the first index
                // SetupDiEnumDeviceInterfaces rejects.
                while (true)
                {
                    // SetupAPI requires cbSize to be set to the structure size before the
                    // structure is passed in.
                    Win32Api.SP_DEVICE_INTERFACE_DATA devInterfaceData = new Win32Api.SP_DEVICE_INTERFACE_DATA
                    {
                        cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32Api.SP_DEVICE_INTERFACE_DATA))
                    };
                    bool result = Win32Api.SetupDiEnumDeviceInterfaces(nDevInfo, 0, ref guid, (int)devInterfaceIndex,
                        ref devInterfaceData);
                    if (!result)
                    {
                        break;
                    }

                    // Interfaces whose registry key cannot be opened are skipped, but the index
                    // still advances.
                    IntPtr regKey = Win32Api.SetupDiOpenDeviceInterfaceRegKey(nDevInfo, ref devInterfaceData,
                        0, (uint)Win32Api.KeyAccess.KEY_READ);
                    if (regKey != Win32Api.INVALID_HANDLE_VALUE)// INVALID_HANDLE_VALUE means regKey is wrong.
                    {
                        int regSize = 0;
                        RegistryValueKind regValueKind = RegistryValueKind.Unknown;

                        // Get size of the port number value
                        Win32Api.RegQueryValueEx(regKey, RegistryConstants.DevicePropertyKeys.PortNumberValue, 0, ref regValueKind, IntPtr.Zero, ref regSize);
                        if (regSize != 0)
                        {
                            IntPtr regPtrValue = System.Runtime.InteropServices.Marshal.AllocHGlobal(regSize);

                            // Get the port number value
                            if (Win32Api.RegQueryValueEx(regKey, RegistryConstants.DevicePropertyKeys.PortNumberValue, 0, ref regValueKind, regPtrValue, ref regSize) == 0 && regValueKind == RegistryValueKind.DWord)
                            {
                                int portNumber = System.Runtime.InteropServices.Marshal.ReadInt32(regPtrValue);

                                UInt32 nRet;
                                // Called without a buffer to learn the required detail size in
                                // nRet, then a buffer of that size is allocated.
                                Win32Api.SetupDiGetDeviceInterfaceDetail(nDevInfo, ref devInterfaceData,
                                    IntPtr.Zero, 0, out nRet, IntPtr.Zero);
                                IntPtr detailInterfaceData = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)nRet);

                                int nSize = IntPtr.Size;
                                // The detail structure's cbSize must match the platform's layout.
                                // On 32-bit it is 4 plus the character size, for example 4 + 2 = 6
                                // with two-byte characters. On 64-bit, alignment makes it 8. Other
                                // pointer sizes throw.
                                switch (nSize)
                                {
                                    case 4:
                                        System.Runtime.InteropServices.Marshal.WriteInt32(detailInterfaceData, (4 + System.Runtime.InteropServices.Marshal.SystemDefaultCharSize));
                                        break;
                                    case 8:
                                        System.Runtime.InteropServices.Marshal.WriteInt32(detailInterfaceData, 8);
                                        break;
                                    default:
                                        throw new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ArchitectureNotSupported));
                                }

                                UInt32 nLength;
                                if (Win32Api.SetupDiGetDeviceInterfaceDetail(nDevInfo, ref devInterfaceData, detailInterfaceData, nRet, out nLength, IntPtr.Zero))
                                {
                                    // Reads the DevicePath string starting at that field's offset
                                    // inside the detail buffer.
                                    string devicePath = System.Runtime.InteropServices.Marshal.PtrToStringAuto(new IntPtr(detailInterfaceData.ToInt64() + (long)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(Win32Api.SP_DEVICE_INTERFACE_DETAIL_DATA), "DevicePath")));

                                    // Opening with no sharing tests that the device can be reached
                                    // right now. The handle is closed at once, and devices that
                                    // fail to open are left out.
                                    IntPtr hPort = Win32Api.CreateFile(devicePath,
                                      Win32Api.DesiredAccess.GENERIC_READ | Win32Api.DesiredAccess.GENERIC_WRITE
                                      , 0, 0, Win32Api.CreationDisposition.OPEN_EXISTING,
                                      Win32Api.FlagsAndAttributes.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
                                    if (hPort != Win32Api.INVALID_HANDLE_VALUE)
                                    {
                                        Win32Api.CloseHandle(hPort);

                                        Win32Api.SP_DEVINFO_DATA devInfoData = new Win32Api.SP_DEVINFO_DATA();
                                        devInfoData.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(devInfoData);
                                        // Uses the interface index as the device index, so the
                                        // description comes from the device at the same position
                                        // in the set.
                                        if (Win32Api.SetupDiEnumDeviceInfo(nDevInfo, devInterfaceIndex, ref devInfoData))
                                        {
                                            UInt32 devProp_propertyBufferSize = 0;
                                            byte[] devProp_propertybuffer = Array.Empty<byte>();
                                            // This size query passes an empty buffer; only a
                                            // reported size above zero leads to the real read.
                                            Win32Api.SetupDiGetDeviceProperty(nDevInfo, ref devInfoData, ref devPropKey,
                                                ref devPropType, devProp_propertybuffer, 0, ref devProp_propertyBufferSize, 0);
                                            if (0 < devProp_propertyBufferSize)
                                            {
                                                byte[] devProp_propertybufferEx = new byte[devProp_propertyBufferSize];
                                                if (Win32Api.SetupDiGetDeviceProperty(nDevInfo, ref devInfoData, ref devPropKey,
                                                  ref devPropType, devProp_propertybufferEx, devProp_propertyBufferSize, ref devProp_propertyBufferSize, 0))
                                                {
                                                    // The buffer is decoded byte by byte as ASCII, and
                                                    // NUL bytes are removed, so the zero high bytes of
                                                    // two-byte characters in the ASCII range are
                                                    // dropped.
                                                    string productName = System.Text.Encoding.ASCII.GetString(devProp_propertybufferEx).Replace("\0", "");
                                                    printerList.Add(new UsbPrinterInformation
                                                    {
                                                        PortNumber = portNumber,
                                                        DevicePath = devicePath,
                                                        ProductName = productName
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                                // Each buffer is freed inside the branch that allocated it, and
                                // the registry key is closed after both, before the index moves
                                // on.
                                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(detailInterfaceData);
                            }
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(regPtrValue);
                        }
                        Win32Api.RegCloseKey(regKey);
                    }
                    devInterfaceIndex++;
                }
                // The device information set is destroyed only after enumeration ends.
                Win32Api.SetupDiDestroyDeviceInfoList(nDevInfo);
            }

            return printerList;
        }

        /// <summary>
        /// Get UsbHid printer informations through win32 api.
        /// </summary>
        private static IEnumerable<UsbPrinterInformation> GetWin32UsbHidInformations()
        {
            List<UsbPrinterInformation> printerList = new List<UsbPrinterInformation>();
            Guid guid = Win32Api.GUID_DEVINTERFACE_HID;
            // Reads the device description property here, whereas the print-class search reads the
            // bus-reported description.
            Win32Api.DEVPROPKEY devPropKey = Win32Api.DEVPKEY_Device_DeviceDesc;
            Win32Api.DEVPROPTYPE devPropType = Win32Api.DEVPROPTYPE.DEVPROP_TYPE_EMPTY;

            // DiGetClassFlags : 0x00000002|0X00000010 DIGCF_PRESENT(0x00000002) | DIGCF_DEVICEINTERFACE(0x00000010)
            IntPtr nDevInfo = Win32Api.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero, Win32Api.DiGetClassFlags.DIGCF_PRESENT | Win32Api.DiGetClassFlags.DIGCF_DEVICEINTERFACE);

            if (nDevInfo != Win32Api.INVALID_HANDLE_VALUE)
            {
                UInt32 devInterfaceIndex = 0;
                while (true)
                {
                    Win32Api.SP_DEVICE_INTERFACE_DATA devInterfaceData = new Win32Api.SP_DEVICE_INTERFACE_DATA
                    {
                        cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(Win32Api.SP_DEVICE_INTERFACE_DATA))
                    };
                    bool result = Win32Api.SetupDiEnumDeviceInterfaces(nDevInfo, 0, ref guid, (int)devInterfaceIndex, ref devInterfaceData);
                    if (!result)
                    {
                        break;
                    }

                    UInt32 nRet;
                    Win32Api.SetupDiGetDeviceInterfaceDetail(nDevInfo, ref devInterfaceData,
                        IntPtr.Zero, 0, out nRet, IntPtr.Zero);
                    // A new detail buffer is allocated on every pass and freed at the end of that
                    // pass, whether or not the detail call succeeds.
                    IntPtr detailInterfaceData = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int)nRet);

                    int nSize = IntPtr.Size;
                    switch (nSize)
                    {
                        case 4:
                            System.Runtime.InteropServices.Marshal.WriteInt32(detailInterfaceData, (4 + System.Runtime.InteropServices.Marshal.SystemDefaultCharSize));
                            break;
                        case 8:
                            System.Runtime.InteropServices.Marshal.WriteInt32(detailInterfaceData, 8);
                            break;
                        default:
                            throw new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.ArchitectureNotSupported));
                    }

                    if (Win32Api.SetupDiGetDeviceInterfaceDetail(nDevInfo, ref devInterfaceData, detailInterfaceData, nRet, out UInt32 nLength, IntPtr.Zero))
                    {
                        string devicePath = System.Runtime.InteropServices.Marshal.PtrToStringAuto(new IntPtr(detailInterfaceData.ToInt64() + (long)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(Win32Api.SP_DEVICE_INTERFACE_DETAIL_DATA), "DevicePath")));

                        IntPtr hPort = Win32Api.CreateFile(devicePath,
                          Win32Api.DesiredAccess.GENERIC_READ | Win32Api.DesiredAccess.GENERIC_WRITE
                          , 0, 0, Win32Api.CreationDisposition.OPEN_EXISTING,
                          Win32Api.FlagsAndAttributes.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
                        // HID interfaces that cannot be opened for read and write, for example
                        // ones already held open elsewhere, are skipped.
                        if (hPort != Win32Api.INVALID_HANDLE_VALUE)
                        {
                            Win32Api.CloseHandle(hPort);

                            string productName = null;
                            Win32Api.SP_DEVINFO_DATA devInfoData = new Win32Api.SP_DEVINFO_DATA();
                            devInfoData.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(devInfoData);
                            if (Win32Api.SetupDiEnumDeviceInfo(nDevInfo, devInterfaceIndex, ref devInfoData))
                            {
                                uint devProp_propertyBufferSize = 0;
                                byte[] devProp_propertybuffer = Array.Empty<byte>();
                                Win32Api.SetupDiGetDeviceProperty(nDevInfo, ref devInfoData, ref devPropKey,
                                    ref devPropType, devProp_propertybuffer, 0, ref devProp_propertyBufferSize, 0);
                                if (0 < devProp_propertyBufferSize)
                                {
                                    byte[] devProp_propertybufferEx = new byte[devProp_propertyBufferSize];
                                    if (Win32Api.SetupDiGetDeviceProperty(nDevInfo, ref devInfoData, ref devPropKey,
                                      ref devPropType, devProp_propertybufferEx, devProp_propertyBufferSize, ref devProp_propertyBufferSize, 0))
                                    {
                                        // Decoded as UTF-16 with NUL characters removed. If any
                                        // property step fails, productName stays null, but the
                                        // entry is still added.
                                        productName = System.Text.Encoding.Unicode.GetString(devProp_propertybufferEx).Replace("\0", "");
                                    }
                                }
                            }

                            int vendorId = 0;
                            int productId = 0;
                            // The four hex digits after VID_ in the device path give the vendor
                            // ID, so "vid_0519" yields 0x519 = 1305. A missing match leaves 0;
                            // PID_ is handled the same way.
                            Match matchVid = Regex.Match(devicePath, VID_ + "([0-9a-fA-F]{4})", RegexOptions.IgnoreCase);
                            if (matchVid.Success)
                            {
                                vendorId = Convert.ToInt32(matchVid.Groups[1].Value, 16);
                            }
                            Match matchPid = Regex.Match(devicePath, PID_ + "([0-9a-fA-F]{4})", RegexOptions.IgnoreCase);
                            if (matchPid.Success)
                            {
                                productId = Convert.ToInt32(matchPid.Groups[1].Value, 16);
                            }

                            printerList.Add(new UsbPrinterInformation
                            {
                                DevicePath = devicePath,
                                ProductName = productName,
                                PortNumber = 0,
                                VendorId = vendorId,
                                ProductId = productId
                            });
                        }
                    }
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(detailInterfaceData);
                    devInterfaceIndex++;
                }
                Win32Api.SetupDiDestroyDeviceInfoList(nDevInfo);
            }

            return printerList;
        }

        /// <summary>
        /// Get Usb(CDC) printer informations through win32 api.
        /// </summary>
        private static IEnumerable<UsbPrinterInformation> GetUsbCdcInformations()
        {
            List<UsbPrinterInformation> printerList = new List<UsbPrinterInformation>();

            List<string> driverSerial = new List<string>();

            // Collects the port names whose serial-comm value name contains "USBSER". For example,
            // such a value holding "COM3" adds "COM3", and other drivers' entries are ignored.
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryConstants.RegistryKeys.SerialCommKey))
            {
                if (registryKey != null)
                {
                    foreach (string category in registryKey.GetValueNames())
                    {
                        var value = registryKey.GetValue(category) as string;
                        if (value != null && category.Contains("USBSER"))
                        {
                            driverSerial.Add(value);
                        }
                    }
                }
            }

            // With no USB serial ports there is nothing to match, so the registry scan below is
            // skipped.
            if (driverSerial.Count == 0)
            {
                return printerList;
            }

            string[] subKeys = RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, RegistryConstants.RegistryKeys.UsbKey);

            foreach (string vidPidSubKey in subKeys)
            {
                if (!CheckVidPid(vidPidSubKey, out int vendorIdInt, out int productIdInt))
                {
                    continue;
                }

                string vidpidpath = Path.Combine(RegistryConstants.RegistryKeys.UsbKey, vidPidSubKey);

                foreach (string serialSubKey in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, vidpidpath))
                {
                    string serialPath = Path.Combine(vidpidpath, serialSubKey);

                    // Each instance's port name is read from its device-parameters subkey;
                    // instances without one are skipped.
                    object deviceDesc = RegistryExtensions.GetValue(Registry.LocalMachine, Path.Combine(serialPath, RegistryConstants.DeviceRegistryValues.DeviceParametersKey), RegistryConstants.DevicePropertyKeys.PortNameValue);
                    if (deviceDesc == null)
                    {
                        continue;
                    }

                    foreach (string driver in driverSerial)
                    {
                        // An instance is kept when its port name equals a collected one. If the
                        // same port name was collected twice, the instance is added twice.
                        if (deviceDesc.ToString().Equals(driver))
                        {
                            object locationInformation = RegistryExtensions.GetValue(Registry.LocalMachine, serialPath, RegistryConstants.DevicePropertyKeys.FriendlyNameValue);
                            if (locationInformation == null)
                            {
                                // Without a friendly name, this skips to the next collected port
                                // name rather than the next instance.
                                continue;
                            }

                            string friendlyName = locationInformation.ToString();
                            // The port number is taken from the "(COMn)" part of the friendly
                            // name, or 0 if it has none.
                            int portNumber = ParseLocationInformation(friendlyName);

                            string usbSerialNumber = null;

                            // An interface key with MI_xx in its name carries no serial number of
                            // its own, so the serial is looked for on the parent device that
                            // shares its container ID.
                            if (IsMultiInterface(vidPidSubKey))
                            {
                                string enumDeviceId = "";
                                string clObjectId = RegistryExtensions.GetValue(Registry.LocalMachine, serialPath, RegistryConstants.DevicePropertyKeys.ContainerIdValue) as string;
                                if (clObjectId != null)
                                {
                                    enumDeviceId = clObjectId;
                                }

                                if (string.IsNullOrEmpty(enumDeviceId))
                                {
                                    continue;
                                }

                                // Walks the device keys again, skipping other interface keys. The
                                // first instance under a key with the same container ID ends that
                                // key's search. Its name is taken as the serial number only if it
                                // is alphanumeric. A later key can still overwrite the value.
                                foreach (string deviceId in subKeys)
                                {
                                    string parentPath = Path.Combine(RegistryConstants.RegistryKeys.UsbKey, deviceId);
                                    if (IsMultiInterface(parentPath)
                                        ) continue;

                                    foreach (string serialNumber in RegistryExtensions.GetSubKeyNames(Registry.LocalMachine, parentPath))
                                    {
                                        string parentSerialNumberPath = Path.Combine(parentPath, serialNumber);
                                        string parentEnumDeviceId = "";
                                        string parentClObjectId = RegistryExtensions.GetValue(Registry.LocalMachine, parentSerialNumberPath, RegistryConstants.DevicePropertyKeys.ContainerIdValue) as string;
                                        if (parentClObjectId != null)
                                        {
                                            parentEnumDeviceId = parentClObjectId;
                                        }

                                        if (!string.IsNullOrEmpty(parentEnumDeviceId)
                                            && enumDeviceId == parentEnumDeviceId)
                                        {
                                            if (!BluetoothPatterns.IsAlphanumeric(serialNumber))
                                            {
                                                break;
                                            }

                                            usbSerialNumber = serialNumber;

                                            break;
                                        }
                                    }

                                }
                            }
                            else if (BluetoothPatterns.IsAlphanumeric(serialSubKey))
                            {
                                usbSerialNumber = serialSubKey;
                            }

                            // DevicePath holds the instance's registry path rather than a device
                            // interface path. Name is built from the IDs in upper-case hex, so
                            // vendor 1305 becomes "VID_0519".
                            printerList.Add(new UsbPrinterInformation
                            {
                                DeviceClass = PrinterConnectionType.UsbCommunication,
                                DevicePath = serialPath,
                                ProductName = friendlyName,
                                Name = VID_ + vendorIdInt.ToString("X4") + "&" + PID_ + productIdInt.ToString("X4"),
                                VendorId = vendorIdInt,
                                ProductId = productIdInt,
                                PortNumber = portNumber,
                                UsbSerialNumber = usbSerialNumber,
                            });
                        }
                    }
                }
            }

            return printerList;
        }

        /// <summary>
        /// Finds VID_ and PID_ anywhere in the text, ignoring case, and parses the four characters
        /// after each as hex. "VID_0519&amp;PID_0003" yields 1305 and 3. Both outputs are 0 when
        /// either prefix is missing.
        /// </summary>
        private static bool CheckVidPid(string vidPidString, out int VID, out int PID)
        {
            VID = 0;
            PID = 0;

            int idxVID = vidPidString.IndexOf(VID_, System.StringComparison.OrdinalIgnoreCase);
            int idxPID = vidPidString.IndexOf(PID_, System.StringComparison.OrdinalIgnoreCase);
            if (idxVID == -1 || idxPID == -1)
            {
                return false;
            }

            VID = Convert.ToInt32(vidPidString.Substring(idxVID + VID_.Length, 4), 16);
            PID = Convert.ToInt32(vidPidString.Substring(idxPID + PID_.Length, 4), 16);

            return true;
        }

        /// <summary>
        /// Extracts n from "(COMn)", so "USB Serial Device (COM4)" gives 4. With no match, or
        /// digits too long for an int, it returns 0.
        /// </summary>
        private static int ParseLocationInformation(string locationInformation)
        {
            Match match = Regex.Match(locationInformation, @"\(COM(\d+)\)");

            if (!match.Success || !int.TryParse(match.Groups[1].Value, out int port))
            {
                return 0;
            }

            return port;
        }

        /// <summary>
        /// True when "MI_" followed by two hex digits appears anywhere, ignoring case, as in
        /// "VID_0519&amp;PID_0003&amp;MI_00", which marks one interface of a composite device.
        /// </summary>
        private static bool IsMultiInterface(string vidPidString)
        {
            return Regex.IsMatch(vidPidString, @"MI_[0-9A-Fa-f]{2}", RegexOptions.IgnoreCase);
        }
    }

}
