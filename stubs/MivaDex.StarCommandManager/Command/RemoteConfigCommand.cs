// Stand-in for the maker's MivaDex.StarCommandManager.Command.RemoteConfigCommand.
namespace MivaDex.StarCommandManager.Command
{
    public static class RemoteConfigCommand
    {
        /// <summary>Setting frame function 0x30, data 1 (on) or 0 (off).</summary>
        public static byte[] CreateSetRemoteConfigIsEnabled(bool isEnabled)
        {
            return SettingFrame.Build(0x30, new byte[] { (byte)(isEnabled ? 1 : 0) });
        }
    }
}
