/*
 * Holds what is needed to reach a printer: the interface type, a device identifier, whether the
 * interface may switch automatically, and a Bluetooth LE pass key. The properties are plain
 * get/set wrappers over fields, and ToString hands the whole object to a shared formatter.
 */
using System;
using MivaDex.VelvoRia.Internal.Util;

namespace MivaDex.VelvoRia
{
    public class StarConnectionSettings
    {
        /// <summary>
        /// Sentinel identifier. Both the constructor default and the backing field's initial value
        /// use it when no specific device is named.
        /// </summary>
        public const string FirstFoundDevice = "FirstFoundDevice__DefinedByStar";

        public StarConnectionSettings(InterfaceType interfaceType, string identifier = FirstFoundDevice,
            bool autoSwitchInterface = true)
        {
            InterfaceType = interfaceType;
            Identifier = identifier;
            AutoSwitchInterface = autoSwitchInterface;
            // The pass key starts as an empty string rather than null. Callers replace it through
            // the property after construction.
            PassKeyForBluetoothLE = "";
        }

        public InterfaceType InterfaceType { get; set; }

        private string _identifier = FirstFoundDevice;

        public string Identifier
        {
            get => _identifier;
            set => _identifier = value;
        }

        private bool _autoSwitchInterface;

        public bool AutoSwitchInterface
        {
            get => _autoSwitchInterface;
            set => _autoSwitchInterface = value;
        }

        private String _passKeyForBluetoothLE;

        public String PassKeyForBluetoothLE
        {
            get => _passKeyForBluetoothLE;
            set => _passKeyForBluetoothLE = value;
        }

        public override string ToString()
        {
            return ObjectFormatter.ObjectToString(this);
        }
    }
}
