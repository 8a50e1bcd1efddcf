/*
 * Lists paired Bluetooth devices on Windows and resolves one of them by name, address or port
 * number, keeping one static cache for classic devices and one for LE devices. GetDevices first
 * asks IsWin32ManagementObjectChanged whether that cache still agrees with what the Bluetooth API
 * (classic) or WinRT enumeration (LE) reports. Only when it does not is the cache cleared and
 * rebuilt from a WMI query of Win32_PnPEntity, taking each device's address from its PnP ID and
 * its name from the registry. GetDevice and FindDevice search a cache first and fall back to
 * GetDevices on a miss. Any other interface type gets an empty list and no query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.SerialCommunication;
using Windows.Storage.Streams;

using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.SystemManager;

namespace MivaDex.VelvoRia.Internal.SystemManager
{
    internal class BluetoothDeviceLocator
    {
        /// <summary>
        /// Value the address slot holds before a branch fills it; an entry whose address still
        /// equals it after the switch is skipped.
        /// </summary>
        private static readonly string strMacAddressInitialValue = "000000000000";
        
        /// <summary>
        /// Shared static cache of classic devices: cleared and refilled only inside GetDevices, and
        /// read elsewhere through ToList.
        /// </summary>
        private static Internal.Util.BoundedCollection<NoEncryption.BluetoothDeviceInformation> bluetoothDeviceCashe {get;} = new Internal.Util.BoundedCollection<NoEncryption.BluetoothDeviceInformation>(1024 * 1024 * 8);
        /// <summary>
        /// Same role for LE devices, kept apart so refreshing one type leaves the other cache
        /// untouched.
        /// </summary>
        private static Internal.Util.BoundedCollection<NoEncryption.BluetoothDeviceInformation> bluetoothLEDeviceCashe {get;} = new Internal.Util.BoundedCollection<NoEncryption.BluetoothDeviceInformation>(1024 * 1024 * 8);

        #region IsSupported

        /// <summary>
        /// WMI and the Windows Bluetooth APIs exist only on Windows (not under Mono on Linux).
        /// </summary>
        public static bool IsSupported
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Win32NT;
            }
        }


        #endregion [IsSupported]

        #region GetDevices

        /// <summary>
        /// Returns the devices of the given type, rebuilding that type's cache first when it is
        /// empty or disagrees with the live system list; throws with error code 2000 when not
        /// running on Windows NT.
        /// </summary>
        public static IEnumerable<Internal.NoEncryption.BluetoothDeviceInformation> GetDevices(InterfaceType interfaceType = InterfaceType.Bluetooth)
        {
            if (!IsSupported)
            {
                throw new VelvoRiaIllegalDeviceStateException(ErrorMessages.GetMessage(VelvoRiaErrorMessage.BluetoothUnavailable)) { ErrorCode = 2000 };
            }

            if(IsWin32ManagementObjectChanged(interfaceType))
            {
                switch(interfaceType)
                {
                    case InterfaceType.Bluetooth:
                        // Cleared before the scan, so devices that have disappeared are dropped
                        // and the cache holds only what this scan finds.
                        bluetoothDeviceCashe.Clear();
                        break;

                    case InterfaceType.BluetoothLE:
                        bluetoothLEDeviceCashe.Clear();
                        break;
                }

                string strClassGuid = "";
                switch(interfaceType)
                {
                    case InterfaceType.Bluetooth:
                        strClassGuid = "{4d36e978-e325-11ce-bfc1-08002be10318}";           // Bluetooth
                        break;

                    case InterfaceType.BluetoothLE:
                        strClassGuid = "{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}";           // Bluetooth LE GATT Service
                        break;
                }

                // [Note]
                // Use Win32_PnPEntity class
                // https://docs.microsoft.com/en-us/windows/desktop/CIMWin32Prov/win32-pnpentity

                string strSelect = "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = \"" + strClassGuid + "\"";

                // Addresses already added in this scan, so a device reported by more than one PnP
                // entry is listed once.
                HashSet<string> hashSet_Exist = new HashSet<string>();
                using(System.Management.ManagementObjectSearcher moSearcher = new System.Management.ManagementObjectSearcher(strSelect))
                {
                    foreach(System.Management.ManagementObject mo in moSearcher.Get())
                    {
                        using(mo)
                        {
                            string strDevid = mo.GetRegistryDeviceId();
                            string strPnpDeviceID = mo.GetRegistryPnpDeviceId();
                            // An entry lacking either registry ID cannot yield a port or an
                            // address and is skipped.
                            if(strDevid == null || strPnpDeviceID == null) { continue;}

                            // Stays -1 for LE devices, which carry no port number.
                            int intPortNumber = -1;

                            int intIndex = 0;
                            string strMacAddress = strMacAddressInitialValue;
                            try
                            {
                                switch(interfaceType)
                                {
                                    case InterfaceType.Bluetooth:
                                        {
                                            // A classic entry must name a port in its device ID;
                                            // the digits after the port-name prefix become the
                                            // port number.
                                            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(strDevid, Util.BluetoothPatterns.ComPortPattern);
                                            if(!match.Success) {continue;}

                                            intPortNumber = int.Parse(match.Value.Substring(Internal.RawPort.SerialRawPort.PortNamePrefix.Length));

                                            // The address is the 12 characters just before the
                                            // last underscore: for "ABC\112233445566_1" the
                                            // underscore is at 16, giving Substring(4, 12) =
                                            // "112233445566". An index under 12, including -1 for
                                            // no underscore, would start before the string, so the
                                            // entry is skipped.
                                            intIndex = strPnpDeviceID.LastIndexOf("_");
                                            if(intIndex < 12) {continue;}

                                            strMacAddress = strPnpDeviceID.Substring(intIndex - 12, 12);
                                        }
                                        break;

                                    case InterfaceType.BluetoothLE:
                                        {
                                            // Only PnP IDs containing BTHLEDEVICE are taken as LE
                                            // devices.
                                            if(!strPnpDeviceID.Contains("BTHLEDEVICE")) {continue;}

                                            // For LE the address is the first 12 characters after
                                            // the last underscore: for "X_112233445566" the
                                            // underscore is at 1, 14 - 2 = 12 characters remain,
                                            // and Substring(2, 12) is taken. Fewer than 12
                                            // remaining means the entry is skipped.
                                            intIndex = strPnpDeviceID.LastIndexOf("_");
                                            if(strPnpDeviceID.Length - (intIndex + 1) < 12) {continue;}

                                            strMacAddress = strPnpDeviceID.Substring(intIndex + 1, 12);
                                        }
                                        break;
                                }
                                if(strMacAddress.Equals(strMacAddressInitialValue)) {continue;}

                                // The name is looked up with the address exactly as cut from the
                                // PnP ID, before normalization; a device with no readable name is
                                // left out of the list.
                                string strDeviceName = GetBluetoothDeviceNameFromMacAddress(strMacAddress);
                                if(strDeviceName == null) {continue;}

                                // Normalized only after the name lookup, so the duplicate check
                                // and the cached Address use the same form that FindDevice and the
                                // change check compare against.
                                strMacAddress = Util.StringHelpers.NormalizeAddress(strMacAddress);
                                if(hashSet_Exist.Contains(strMacAddress)) {continue;}

                                hashSet_Exist.Add(strMacAddress);
                                NoEncryption.BluetoothDeviceInformation bluetoothDeviceInformation = new NoEncryption.BluetoothDeviceInformation {Name = strDeviceName, Address = strMacAddress, PortNumber = intPortNumber};

                                switch(interfaceType)
                                {
                                    case InterfaceType.Bluetooth:
                                        bluetoothDeviceCashe.Add(bluetoothDeviceInformation);
                                        break;

                                    case InterfaceType.BluetoothLE:
                                        bluetoothLEDeviceCashe.Add(bluetoothDeviceInformation);
                                        break;
                                }
                            }
                            catch(Exception)
                            {
                                // A failure for one entry, such as a port number int.Parse
                                // rejects, skips only that entry and the scan goes on.
                                continue;
                            }
                        }
                    }
                }
            }

            // Returns the cache contents whether or not a scan just ran.
            switch(interfaceType)
            {
                case InterfaceType.Bluetooth:
                    return bluetoothDeviceCashe.ToList();

                case InterfaceType.BluetoothLE:
                    return bluetoothLEDeviceCashe.ToList();

                default:
                    return new List<NoEncryption.BluetoothDeviceInformation>();
            }
        }

        /// <summary>
        /// Reads the Name value under the device's subkey of the Bluetooth devices key in
        /// HKEY_LOCAL_MACHINE. Only a byte array is decoded, as ASCII with trailing NUL characters
        /// removed; a missing value or one of another type gives null.
        /// </summary>
        private static string GetBluetoothDeviceNameFromMacAddress(string strMacAddress)
        {
            string strRegistryPath = System.IO.Path.Combine(RegistryConstants.RegistryKeys.BluetoothDevicesKey, strMacAddress);
            object objName = Internal.Extensions.RegistryExtensions.ReadValue(Microsoft.Win32.Registry.LocalMachine, strRegistryPath, RegistryConstants.DevicePropertyKeys.NameValue);
            if(objName == null) {return null;}

            string strDeviceName = null;
            byte[] array_NameBytes = objName as byte[];
            if(array_NameBytes != null)
            {
                strDeviceName = System.Text.Encoding.ASCII.GetString(array_NameBytes).TrimEnd('\0');
            }

            return strDeviceName;
        }

        /// <summary>
        /// Searches the cache first and only on a miss calls GetDevices, which may rescan, then
        /// searches its result; returns null if the device is still not found. An interface type
        /// outside the two cases skips the cache, and GetDevices returns an empty list, so the
        /// result is null.
        /// </summary>
        public static NoEncryption.BluetoothDeviceInformation GetDevice(string strIdentifier, InterfaceType interfaceType = InterfaceType.Bluetooth)
        {
            NoEncryption.BluetoothDeviceInformation bluetoothDeviceInformation = null;
            switch(interfaceType)
            {
                case InterfaceType.Bluetooth:
                    bluetoothDeviceInformation = FindDevice(strIdentifier, bluetoothDeviceCashe.ToList());
                    break;

                case InterfaceType.BluetoothLE:
                    bluetoothDeviceInformation = FindDevice(strIdentifier, bluetoothLEDeviceCashe.ToList());
                    break;
            }

            if(bluetoothDeviceInformation == null)
            {
                bluetoothDeviceInformation = FindDevice(strIdentifier, GetDevices(interfaceType));
            }

            return bluetoothDeviceInformation;
        }

        /// <summary>
        /// Returns the first entry in enumeration order that matches the identifier by exact name,
        /// by address, or by port number when the identifier fits the port pattern; the fixed
        /// sentinel identifier matches the very first entry. Returns null for an empty sequence or
        /// no match.
        /// </summary>
        public static NoEncryption.BluetoothDeviceInformation FindDevice(string strIdentifier, IEnumerable<Internal.NoEncryption.BluetoothDeviceInformation> enumerable_bluetoothDeviceCashes)
        {
            NoEncryption.BluetoothDeviceInformation bluetoothDeviceInformation = null;

            // The identifier is normalized once, and that same form is compared with Name, so a
            // name matches only when it equals the normalized identifier.
            string strModifiedIdentifier = Util.StringHelpers.NormalizeAddress(strIdentifier);
            foreach(NoEncryption.BluetoothDeviceInformation cachedBluetoothDeviceInformation in enumerable_bluetoothDeviceCashes)
            {
                bool isSame = false;
                isSame |= strModifiedIdentifier.Equals("FirstFoundDevice__DefinedByStar");
                isSame |= (cachedBluetoothDeviceInformation.Name != null && cachedBluetoothDeviceInformation.Name.Equals(strModifiedIdentifier));
                isSame |= (cachedBluetoothDeviceInformation.Address != null && cachedBluetoothDeviceInformation.Address.Equals(strModifiedIdentifier));
                if(Util.BluetoothPatterns.IsComPort(strModifiedIdentifier))
                {
                    // The port number is parsed from the text after the port-name prefix, the same
                    // way GetDevices derives PortNumber.
                    isSame |= (cachedBluetoothDeviceInformation.PortNumber == int.Parse(strModifiedIdentifier.Substring(Internal.RawPort.SerialRawPort.PortNamePrefix.Length)));
                }

                if(isSame)
                {
                    bluetoothDeviceInformation = cachedBluetoothDeviceInformation;
                    break;
                }
            }

            return bluetoothDeviceInformation;
        }

        /// <summary>
        /// Decides whether GetDevices must rescan. It returns true when the cache is empty, when
        /// the cache count differs from the live list, or when some live address has no equal
        /// Address in the cache, and false for other interface types. Example: cache {A, B} and
        /// live {A, C} have equal counts, but C is missing, so the result is true.
        /// </summary>
        private static bool IsWin32ManagementObjectChanged(InterfaceType interfaceType)
        {
            switch(interfaceType)
            {
                case InterfaceType.Bluetooth:
                    // An empty cache always reports a change, so while no devices are found
                    // GetDevices runs the WMI query on every call.
                    if(!bluetoothDeviceCashe.ToList().Any()) {return true;}
                    break;

                case InterfaceType.BluetoothLE:
                    if(!bluetoothLEDeviceCashe.ToList().Any()) {return true;}
                    break;

                default:
                    return false;
            }

            IEnumerable<NoEncryption.BluetoothDeviceInformation> enumerable_bluetoothDeviceCashes;
            switch(interfaceType)
            {
                case InterfaceType.Bluetooth:
                    enumerable_bluetoothDeviceCashes = bluetoothDeviceCashe.ToList();
                    break;

                case InterfaceType.BluetoothLE:
                    enumerable_bluetoothDeviceCashes = bluetoothLEDeviceCashe.ToList();
                    break;

                default:
                    return false;
            }

            // The live list comes from the Bluetooth API for classic devices and from WinRT
            // enumeration for LE devices.
            IEnumerable<NoEncryption.BluetoothDeviceInformation> enumerable_bluetoothDeviceInformations = GetWin32BluetoothDeviceInformations(interfaceType);

            if(enumerable_bluetoothDeviceCashes.Count() != enumerable_bluetoothDeviceInformations.Count()) {return true;}

            bool isChanged = false;
            foreach(NoEncryption.BluetoothDeviceInformation win32_bluetoothDeviceInformation in enumerable_bluetoothDeviceInformations)
            {
                bool isChangedPerWin32Info = true;

                foreach(NoEncryption.BluetoothDeviceInformation cachedBluetoothDeviceInformation in enumerable_bluetoothDeviceCashes)
                {
                    // A live entry whose Address is null never matches and so counts as changed.
                    if(win32_bluetoothDeviceInformation.Address?.Equals(cachedBluetoothDeviceInformation.Address) ?? false)
                    {
                        isChangedPerWin32Info = false;
                    }
                }

                if(isChangedPerWin32Info)
                {
                    isChanged = true;
                }
            }

            return isChanged;
        }

        /// <summary>
        /// Builds the live list used only for comparison: classic entries carry just an Address, LE
        /// entries also a Name, and both addresses are normalized like the cached ones.
        /// </summary>
        private static IEnumerable<NoEncryption.BluetoothDeviceInformation> GetWin32BluetoothDeviceInformations(InterfaceType interfaceType)
        {
            List<NoEncryption.BluetoothDeviceInformation> list_bluetoothDeviceInformations = new List<NoEncryption.BluetoothDeviceInformation>();

            switch(interfaceType)
            {
                case InterfaceType.Bluetooth:
                    {
                        // Both structs carry their own size in their first field, which the
                        // Bluetooth device search functions expect to be set.
                        NoEncryption.Win32Api.BLUETOOTH_DEVICE_SEARCH_PARAMS pars = new NoEncryption.Win32Api.BLUETOOTH_DEVICE_SEARCH_PARAMS((uint) Marshal.SizeOf(typeof(NoEncryption.Win32Api.BLUETOOTH_DEVICE_SEARCH_PARAMS)), false, true, false, false, true, 1, IntPtr.Zero);
                        NoEncryption.Win32Api.BLUETOOTH_DEVICE_INFO bdi = new NoEncryption.Win32Api.BLUETOOTH_DEVICE_INFO((uint) Marshal.SizeOf(typeof(NoEncryption.Win32Api.BLUETOOTH_DEVICE_INFO)), string.Empty);
                        // FindFirst fills bdi with the first device; the do-while reads it before
                        // each FindNext, and the handle is closed once FindNext reports no more
                        // devices. A zero handle means nothing was found and there is nothing to
                        // close.
                        IntPtr device = NoEncryption.Win32Api.BluetoothFindFirstDevice(ref pars, ref bdi);
                        if(device != IntPtr.Zero)
                        {
                            do
                            {
                                // Formats the address as 12 uppercase, zero-padded hex digits:
                                // 0x1A2B3C4D5E6F gives "1A2B3C4D5E6F" and 0xABC gives
                                // "000000000ABC".
                                string strMacAddress = string.Format("{0:X12}", bdi.address);
                                strMacAddress = Util.StringHelpers.NormalizeAddress(strMacAddress);

                                list_bluetoothDeviceInformations.Add(new NoEncryption.BluetoothDeviceInformation {Address = strMacAddress});
                            } while(NoEncryption.Win32Api.BluetoothFindNextDevice(device, ref bdi));
                            NoEncryption.Win32Api.BluetoothFindDeviceClose(device);
                        }
                    }
                    break;

                case InterfaceType.BluetoothLE:
                    // Enumerates devices matching the BluetoothLEDevice selector, taking the async
                    // call's result through GetResultSync before iterating; a device whose ID
                    // yields no address is dropped.
                    foreach(DeviceInformation deviceInformation in Internal.Extensions.TaskExtensions.GetResultSync<DeviceInformationCollection>(DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelector()).AsTask()))
                    {
                        string strMacAddress = GetMacAddressFromWinRTBluetoothLEDeviceId(deviceInformation.Id);
                        if(strMacAddress != null)
                        {
                            NoEncryption.BluetoothDeviceInformation bluetoothDeviceInformation = new NoEncryption.BluetoothDeviceInformation {Name = deviceInformation.Name, Address = strMacAddress};
                            list_bluetoothDeviceInformations.Add(bluetoothDeviceInformation);
                        }
                    }
                    break;
            }

            return list_bluetoothDeviceInformations;
        }

        /// <summary>
        /// Finds a hyphen followed by the address pattern in the WinRT device ID, drops the hyphen
        /// with Substring(1) and normalizes the rest; returns null when nothing matches.
        /// </summary>
        private static string GetMacAddressFromWinRTBluetoothLEDeviceId(string strId)
        {
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(strId, "-" + Util.BluetoothPatterns.MacAddressPattern);
            if(!match.Success) {return null;}

            return Util.StringHelpers.NormalizeAddress(match.Value.Substring(1));
        }
        #endregion GetDevices
    }
}
