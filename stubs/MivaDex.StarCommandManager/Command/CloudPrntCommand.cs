// Stand-in for the maker's MivaDex.StarCommandManager.Command.CloudPrntCommand.
namespace MivaDex.StarCommandManager.Command
{
    /// <summary>Login, login-password and save commands (setting frame functions 0x01, 0x02, 0x03).</summary>
    public static class CloudPrntCommand
    {
        public static byte[] CreateLogin(string password)
        {
            return SettingFrame.Build(0x01, password);
        }

        public static byte[] CreateSetLoginPassword(string newPassword)
        {
            return SettingFrame.Build(0x02, newPassword);
        }

        /// <summary>Stores the network settings; the printer resets afterwards.</summary>
        public static byte[] CreateSaveNetworkParameter()
        {
            return SettingFrame.Build(0x03, new byte[0]);
        }
    }
}
