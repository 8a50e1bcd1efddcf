/*
 * Builds a one-entry configuration document that sets the Smcs enable flag and carries the current
 * and new web configuration passwords. It serializes the document to JSON and sends it to the
 * printer on the given port. After sending, it pauses 2 seconds and then waits up to 60000 for the
 * printer to reconnect, so the caller resumes only once the device is back. Any exception is
 * written to the console and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaDex.StarConfigurationFormatHelpers;
using MivaDex.VelvoRiaHelpers.StarPrinterWrapper;
using StarPrinterWrapper = MivaDex.VelvoRiaHelpers.StarPrinterWrapper;

namespace RemoteConfigSetting.StarConfigType
{
    class SetSmcsSettingUseCase
    {
        public async Task Execute(string portName, SmcsParameter smcsParameter)
        {
            try
            {
                StarConfigurationFormat sscf = new StarConfigurationFormat();
                sscf.Configurations = new List<Configurations>();

                Smcs smcs = new Smcs();
                // A null IsSmcsEnabled fails the == true test and so sends Disable, the same as
                // false.
                smcs.Control = smcsParameter.IsSmcsEnabled == true ? StarConfigurationFormatData.SimpleSelection.Enable : StarConfigurationFormatData.SimpleSelection.Disable;

                PasswordProtectedSettings passwordProtectedSettings = new PasswordProtectedSettings();
                passwordProtectedSettings.Smcs = smcs;
                passwordProtectedSettings.PasswordProtectedSettingsCurrentPassword = smcsParameter.webConfigurationPassword;
                passwordProtectedSettings.PasswordProtectedSettingsNewPassword = smcsParameter.newWebConfigurationPassword;

                Configurations configurations = new Configurations
                {
                    DeviceName = smcsParameter.DeviceName,
                    PasswordProtectedSettings = passwordProtectedSettings
                };

                sscf.Configurations.Add(configurations);

                JsonUtil jsonUtil = new JsonUtil();
                string json = jsonUtil.SerializeStarConfigurationFormat(sscf);

                IStarPrinterWrapper printerWrapper = StarPrinterWrapper.Factory.I.New_StarPrinterWrapper(portName);
                await printerWrapper.SetStarConfigurationAsync(json, 60000);

                // The delay comes before the reconnection wait, and both use the same wrapper
                // instance that sent the JSON.
                await Task.Delay(2000);
                await printerWrapper.WaitForReconnection(60000);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }
    }
}
