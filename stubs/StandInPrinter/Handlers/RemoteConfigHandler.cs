// Part of the stand-in printer (stubs/StandInPrinter): the remote-config on/off commands.
using System.Collections.Generic;

namespace StandInPrinter
{
    /// <summary>
    /// Setting frames: 0x30 set remote config (data: 0/1), 0x31 remote-config query (reply 0/1).
    /// Older firmware knows these without a login. Setting: remote-config (default false).
    /// </summary>
    public class RemoteConfigHandler : Handler
    {
        private static readonly byte[] Functions = { 0x30, 0x31 };

        public override void Configure(Options options, PrinterState state)
        {
            state.RemoteConfigEnabled = options.GetBool("remote-config", state.RemoteConfigEnabled);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int used = SettingFrame.Parse(buf, offset, count, Functions, out byte fn, out byte[] data);
            if (used <= 0) { return used; }
            if (fn == 0x30)
            {
                if (data.Length == 1) { printer.State.RemoteConfigEnabled = data[0] != 0; }
                printer.Log("CMD set-remote-config " + printer.State.RemoteConfigEnabled);
            }
            else
            {
                SettingFrame.Reply(reply, fn, (byte)(printer.State.RemoteConfigEnabled ? 1 : 0));
                printer.Log("CMD remote-config-state " + printer.State.RemoteConfigEnabled);
            }
            return used;
        }
    }
}
