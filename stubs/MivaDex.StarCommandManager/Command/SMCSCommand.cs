// Stand-in for the maker's MivaDex.StarCommandManager.Command.SMCSCommand.
namespace MivaDex.StarCommandManager.Command
{
    public static class SMCSCommand
    {
        /// <summary>Setting frame function 0x20, data 1 (on) or 0 (off).</summary>
        public static byte[] CreateSetSMCSIsEnabled(bool isEnabled)
        {
            return SettingFrame.Build(0x20, new byte[] { (byte)(isEnabled ? 1 : 0) });
        }
    }
}
