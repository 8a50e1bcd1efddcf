// Part of the stand-in printer (stubs/StandInPrinter): login, password and save-network-parameter commands.
using System.Collections.Generic;
using System.Text;

namespace StandInPrinter
{
    /// <summary>
    /// Setting frames (SettingFrame): 0x01 login (data: password), 0x02 set login password
    /// (data: new password; only while logged in), 0x03 save network parameters (makes a set
    /// password the password, then reboots the printer), 0x10 login state query (reply 0/1),
    /// 0x11 password-changed query (reply 0/1). Settings: password (default "public"),
    /// password-changed (default false).
    /// </summary>
    public class CloudPrntHandler : Handler
    {
        private static readonly byte[] Functions = { 0x01, 0x02, 0x03, 0x10, 0x11 };

        public override void Configure(Options options, PrinterState state)
        {
            state.Password = options.Get("password", state.Password);
            state.PasswordChanged = options.GetBool("password-changed", state.PasswordChanged);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int used = SettingFrame.Parse(buf, offset, count, Functions, out byte fn, out byte[] data);
            if (used <= 0) { return used; }
            PrinterState s = printer.State;
            string text = Encoding.ASCII.GetString(data);
            switch (fn)
            {
                case 0x01:
                    s.LoggedIn = text == s.Password;
                    printer.Log("CMD login " + (s.LoggedIn ? "accepted" : "refused"));
                    break;
                case 0x02:
                    if (s.LoggedIn) { s.PendingPassword = text; }
                    printer.Log("CMD set-login-password " + (s.LoggedIn ? text : "refused: not logged in"));
                    break;
                case 0x03:
                    if (s.PendingPassword != null)
                    {
                        s.Password = s.PendingPassword;
                        s.PasswordChanged = true;
                        s.PendingPassword = null;
                    }
                    printer.Log("CMD save-network-parameter password=" + s.Password);
                    printer.Reboot();
                    break;
                case 0x10:
                    SettingFrame.Reply(reply, fn, (byte)(s.LoggedIn ? 1 : 0));
                    printer.Log("CMD login-state " + s.LoggedIn);
                    break;
                case 0x11:
                    SettingFrame.Reply(reply, fn, (byte)(s.PasswordChanged ? 1 : 0));
                    printer.Log("CMD password-changed-state " + s.PasswordChanged);
                    break;
            }
            return used;
        }
    }
}
