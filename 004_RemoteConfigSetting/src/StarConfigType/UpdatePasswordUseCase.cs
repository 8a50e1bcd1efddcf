/*
 * Sends the printer a one-entry configuration holding only the device name and the current and new
 * web configuration passwords, leaving Smcs unset, unlike SetSmcsSettingUseCase. After the JSON is
 * sent, the calling thread is held for 2 seconds. The method then waits up to 60000 for the
 * printer to reconnect. Failures are printed to the console and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MivaDex.StarConfigurationFormatHelpers;
using MivaDex.VelvoRiaHelpers.StarPrinterWrapper;
using StarPrinterWrapper = MivaDex.VelvoRiaHelpers.StarPrinterWrapper;

namespace RemoteConfigSetting.StarConfigType
{
    public class UpdatePasswordUseCase
    {
        public async Task Execute(string portName, SmcsParameter smcsParameter)
        {
            try
            {
                StarConfigurationFormat sscf = new StarConfigurationFormat();
                sscf.Configurations = new List<Configurations>();

                PasswordProtectedSettings passwordProtectedSettings = new PasswordProtectedSettings();
                // Both passwords come straight from the parameter object; null values are handed
                // to the serializer as they are.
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

                Thread.Sleep(2000);
                // Reuses the wrapper instance that sent the configuration.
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
