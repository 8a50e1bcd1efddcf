/*
 * Carries the device name, Smcs enable flag, current and new web configuration passwords, and the
 * read's communication result between the use cases.
 */
using static MivaDex.StarConfigurationFormatHelpers.StarConfigurationFormatData.PasswordProtectedSettings;

namespace RemoteConfigSetting.StarConfigType
{
    public class SmcsParameter
    {

        public string DeviceName { get; set; }

        public bool? IsSmcsEnabled { get; set; }

        public string? webConfigurationPassword { get; set; }

        public string? newWebConfigurationPassword { get; set; }

        public CommunicationResult? CommunicationResult { get; set; }

    }

}
