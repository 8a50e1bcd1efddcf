// Stand-in for the maker's MivaDex.StarConfigurationFormatHelpers: the configuration-document model
// (only the parts the callers use). A null field is left out of the document, so a partial
// document changes only what it names.
using System.Collections.Generic;

namespace MivaDex.StarConfigurationFormatHelpers
{
    public class StarConfigurationFormat
    {
        public List<Configurations> Configurations { get; set; }
    }

    public class Configurations
    {
        public string DeviceName { get; set; }
        public PasswordProtectedSettings PasswordProtectedSettings { get; set; }
        public Interface Interface { get; set; }
    }

    public class PasswordProtectedSettings
    {
        public Smcs Smcs { get; set; }
        public string PasswordProtectedSettingsCurrentPassword { get; set; }
        public string PasswordProtectedSettingsNewPassword { get; set; }
        /// <summary>The printer's verdict on the current password, in a document it sends.</summary>
        public StarConfigurationFormatData.PasswordProtectedSettings.CommunicationResult? information { get; set; }
    }

    public class Smcs
    {
        public StarConfigurationFormatData.SimpleSelection? Control { get; set; }
    }

    public class Interface
    {
        public Usb Usb { get; set; }
    }

    public class Usb
    {
        /// <summary>"enabled" or "disabled".</summary>
        public string UsbSerialNumber { get; set; }
        public string UsbSerialNumberData { get; set; }
    }

    /// <summary>The value sets of the document's fields.</summary>
    public static class StarConfigurationFormatData
    {
        public enum SimpleSelection
        {
            Enable,
            Disable,
        }

        public static class PasswordProtectedSettings
        {
            public enum CommunicationResult
            {
                correct,
                none,
                EchoFailure,
                LoginRequired,
                Failure,
            }
        }
    }
}
