// Part of the stand-in printer (stubs/StandInPrinter): the printer's Bluetooth settings, as read
// and written by the MivaDex.StarIO.StarBluetoothManager stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StandInPrinter
{
    /// <summary>
    /// Setting frames (SettingFrame), text data as UTF-8 "name=value" lines:
    /// 0x40 Bluetooth settings query (reply: every setting), 0x41 write settings (reply 1 taken,
    /// 0 refused: an unknown name, a bad new value, or a new BLE pass key while not logged in),
    /// 0x42 BLE pass-key check (data: the key a BLE host connects with; reply 1 when the printer
    /// has none or it matches, else 0). Setting: ble-passkey (default none).
    /// </summary>
    public class BluetoothSettingsHandler : Handler
    {
        private static readonly byte[] Functions = { 0x40, 0x41, 0x42 };

        public override void Configure(Options options, PrinterState state)
        {
            state.Bluetooth["ble-passkey"] = options.Get("ble-passkey", "");
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            int used = SettingFrame.Parse(buf, offset, count, Functions, out byte fn, out byte[] data);
            if (used <= 0) { return used; }
            PrinterState s = printer.State;
            string text = Encoding.UTF8.GetString(data);
            switch (fn)
            {
                case 0x40:
                    SettingFrame.Reply(reply, fn, Encoding.UTF8.GetBytes(string.Join("\n", s.Bluetooth.Select(kv => kv.Key + "=" + kv.Value))));
                    printer.Log("CMD bluetooth-settings");
                    break;
                case 0x41:
                    var values = text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(line => line.Split(new[] { '=' }, 2)).ToList();
                    bool ok = values.All(v => v.Length == 2 && s.Bluetooth.ContainsKey(v[0]) && (v[1] == s.Bluetooth[v[0]]
                        || Valid(v[0], v[1]) && (v[0] != "ble-passkey" || s.LoggedIn)));
                    if (ok) { foreach (string[] v in values) { s.Bluetooth[v[0]] = v[1]; } }
                    SettingFrame.Reply(reply, fn, (byte)(ok ? 1 : 0));
                    printer.Log("CMD set-bluetooth-settings " + (ok ? text.Replace('\n', ' ') : "refused"));
                    break;
                case 0x42:
                    bool match = s.Bluetooth["ble-passkey"] == "" || s.Bluetooth["ble-passkey"] == text;
                    SettingFrame.Reply(reply, fn, (byte)(match ? 1 : 0));
                    printer.Log("CMD ble-passkey " + (match ? "accepted" : "refused"));
                    break;
            }
            return used;
        }

        private static bool Valid(string name, string value)
        {
            switch (name)
            {
                case "security": return value == "Disable" || value == "PINCode" || value == "SSP";
                case "auto-connect":
                case "pairing":
                case "discovery":
                case "ble-control": return value == "True" || value == "False";
                case "ble-passkey": return value.Length == 6 && value.All(char.IsDigit);
                default: return value.Length > 0;
            }
        }
    }

    public partial class PrinterState
    {
        /// <summary>The Bluetooth settings by name (see BluetoothSettingsHandler), in reply order.</summary>
        public Dictionary<string, string> Bluetooth = new Dictionary<string, string>
        {
            { "device-name", "StandIn-BT" },
            { "ios-port-name", "StandIn-BT" },
            { "security", "SSP" },
            { "pin-code", "1234" },
            { "auto-connect", "False" },
            { "pairing", "True" },
            { "discovery", "True" },
            { "ble-control", "False" },
            { "ble-passkey", "" },
        };
    }
}
