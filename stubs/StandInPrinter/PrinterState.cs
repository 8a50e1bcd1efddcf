// Part of the stand-in printer (stubs/StandInPrinter): the printer's state, kept in memory.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// What the stand-in printer knows. Partial: a handler that needs more state adds its fields
    /// in a partial class of its own file. Every access from a handler runs under the printer's lock.
    /// </summary>
    public partial class PrinterState
    {
        public string ModelName = "mC-Print3";
        public string FirmwareVersion = "5.0";
        public string SerialNumber = "";
        /// <summary>Memory switches by bank.</summary>
        public Dictionary<int, ushort> MemorySwitches = new Dictionary<int, ushort>();
        /// <summary>The configuration document (JSON) a configuration-document client reads and writes.</summary>
        public string ConfigurationDocument = "";
        public bool Offline;

        public string Password = "public";
        /// <summary>False until a new password has been set and saved (first login forces it).</summary>
        public bool PasswordChanged;
        public bool LoggedIn;
        /// <summary>Set by a set-password command, made the password by save-network-parameter.</summary>
        public string PendingPassword;

        public bool SmcsEnabled;
        /// <summary>False: the printer ignores SMCS commands (older firmware), so a query times out.</summary>
        public bool SmcsSupported = true;
        public bool RemoteConfigEnabled;
    }
}
