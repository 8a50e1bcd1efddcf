/*
 * Reads a printer's configuration as JSON over the given port, passing a password, and reduces it
 * to an SmcsParameter. Only the first entry of Configurations is consulted, and its
 * password-protected information field decides the path. A correct result yields the device name
 * and the enable flag. Any other result yields just the device name and that result, with null
 * mapped to none.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MivaDex.StarConfigurationFormatHelpers;
using MivaDex.VelvoRiaHelpers.StarPrinterWrapper;
using StarPrinterWrapper = MivaDex.VelvoRiaHelpers.StarPrinterWrapper;
using static MivaDex.StarConfigurationFormatHelpers.StarConfigurationFormatData.PasswordProtectedSettings;

namespace RemoteConfigSetting.StarConfigType
{
    public class GetSmcsSettingUseCase
    {
        public async Task<SmcsParameter> Execute(string portName, string password)
        {
            try
            {
                // The timeout argument is 60000, the same value that the set and password-update
                // use cases pass.
                string json = await StarPrinterWrapper.Factory.I.New_StarPrinterWrapper(portName).GetStarConfigurationAsync(password, 60000);
                JsonUtil jsonUtil = new JsonUtil();

                StarConfigurationFormat sscf = jsonUtil.DeserializeStarConfigurationFormat(json);
                // First() throws if the deserialized Configurations list is empty; information is
                // nullable, so a missing value goes to the else branch.
                CommunicationResult? communicationResult = sscf.Configurations.First().PasswordProtectedSettings.information;

                if(communicationResult == CommunicationResult.correct) {

                    return ParseToSmcsParameter(sscf);

                } else {

                    SmcsParameter smcsParameter = new SmcsParameter()
                    {
                        CommunicationResult = communicationResult ?? CommunicationResult.none,
                        DeviceName = sscf.Configurations.First().DeviceName
                    };

                    return smcsParameter;
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        private SmcsParameter ParseToSmcsParameter(StarConfigurationFormat starConfigurationFormat)
        {
            Smcs smcs = starConfigurationFormat.Configurations.First().PasswordProtectedSettings.Smcs;

            // Control equal to Enable gives true, and any other value gives false, so
            // IsSmcsEnabled is never null on this path.
            SmcsParameter smcsParameter = new SmcsParameter()
            {
                DeviceName = starConfigurationFormat.Configurations.First().DeviceName,
                IsSmcsEnabled = smcs.Control == StarConfigurationFormatData.SimpleSelection.Enable ? true : false,
                CommunicationResult = CommunicationResult.correct
            };

            return smcsParameter;
        }

    }
}
