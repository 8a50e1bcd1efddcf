// Part of the stand-in printer (stubs/StandInPrinter): stands in for the printer's configuration
// document as 008 (MivaDex.VelvoRia) reads and sets it over LAN.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInPrinter
{
    /// <summary>
    /// The document (JSON, the form of stubs/MivaDex.StarConfigurationFormatHelpers:
    /// {"configurations":[{"device_name":..,"password_protected_settings":{"smcs":{"control":"enable"}},
    /// "interface":{"usb":{"usb_serial_number":"enabled","usb_serial_number_data":".."}}}]}) is
    /// PrinterState.ConfigurationDocument with the values the state keeps elsewhere put in: device name =
    /// model, SMCS, USB serial number. Frames ESC GS ) fn n1..n4 data (32-bit little endian length),
    /// answered with the same frame wrapped by StatusFrame.Wrap:
    /// fn '$' '1' password → '1' document. Without the password's approval the password-protected part
    /// holds only "information": echo_failure (wrong), login_required (right, not yet changed) or
    /// correct; with no password it is left out. fn '%' '1' → '1' the document the printer started with.
    /// fn '#' '0' document → '0' 00 code: 0 applied, 1 accepted (password or SMCS changed: the printer
    /// then resets); '0' 01 code on failure: 6 not JSON, 5 no "configurations", 10 wrong current
    /// password, 11 first the password must be changed. Setting: configuration (the starting document).
    /// </summary>
    public class VelvoRiaConfigurationHandler : Handler
    {
        private static readonly byte[] Set = { 0x1b, 0x1d, 0x29, 0x23 };
        private static readonly byte[] Get = { 0x1b, 0x1d, 0x29, 0x24 };
        private static readonly byte[] GetDefault = { 0x1b, 0x1d, 0x29, 0x25 };
        private const string Protected = "password_protected_settings";
        private string defaultDocument;

        public override void Configure(Options options, PrinterState state)
        {
            state.ConfigurationDocument = options.Get("configuration", string.IsNullOrEmpty(state.ConfigurationDocument)
                ? "{\"configurations\":[{}]}" : state.ConfigurationDocument);
            defaultDocument = View(state).ToString(Formatting.None);
        }

        public override int Handle(Printer printer, byte[] buf, int offset, int count, List<byte> reply)
        {
            PrinterState s = printer.State;
            foreach (byte[] header in new[] { Set, Get, GetDefault })
            {
                int used = VelvoRiaSpoolHandler.ParseFrame(buf, offset, count, header, out byte[] body);
                if (used == 0) { continue; }
                if (used < 0) { return used; }
                string text = Encoding.UTF8.GetString(body, 1, body.Length - 1);
                var r = new List<byte> { body[0] };
                if (header == Set)
                {
                    int code = Apply(s, text);
                    printer.Log("CMD set-configuration " + code + " " + text);
                    r.AddRange(new[] { (byte)(code > 1 ? 0x01 : 0x00), (byte)code });
                    if (code == 1) { printer.Reboot(); }
                }
                else
                {
                    string password = body.Length > 1 ? text : null;
                    r.AddRange(Encoding.UTF8.GetBytes(header == Get ? Read(s, password) : defaultDocument));
                    printer.Log(header == Get ? "CMD get-configuration" : "CMD get-default-configuration");
                }
                reply.AddRange(VelvoRiaSpoolHandler.Reply(s, header, r));
                return used;
            }
            return 0;
        }

        private static JObject View(PrinterState s)
        {
            JObject doc = JObject.Parse(s.ConfigurationDocument);
            foreach (JObject conf in doc["configurations"])
            {
                conf["device_name"] = s.ModelName;
                conf[Protected] = conf[Protected] ?? new JObject();
                conf[Protected]["smcs"] = new JObject { ["control"] = s.SmcsEnabled ? "enable" : "disable" };
                conf["interface"] = conf["interface"] ?? new JObject();
                conf["interface"]["usb"] = new JObject { ["usb_serial_number"] = s.SerialNumberEnabled ? "enabled" : "disabled", ["usb_serial_number_data"] = s.SerialNumber };
            }
            return doc;
        }

        private static string Read(PrinterState s, string password)
        {
            JObject doc = View(s);
            string result = password == null ? null : password != s.Password ? "echo_failure" : !s.PasswordChanged ? "login_required" : "correct";
            foreach (JObject conf in doc["configurations"])
            {
                if (result != "correct") { conf[Protected] = new JObject(); }
                if (result != null) { conf[Protected]["information"] = result; }
                else { conf.Remove(Protected); }
            }
            return doc.ToString(Formatting.None);
        }

        private static int Apply(PrinterState s, string text)
        {
            JObject doc;
            try { doc = JObject.Parse(text); }
            catch (JsonException) { return 6; }
            if (!(doc["configurations"] is JArray confs)) { return 5; }
            foreach (JObject conf in confs.OfType<JObject>())
            {
                if (!(conf[Protected] is JObject p)) { continue; }
                if ((string)p["password_protected_settings_current_password"] != s.Password) { return 10; }
                if (!s.PasswordChanged && p["password_protected_settings_new_password"] == null) { return 11; }
            }
            JObject stored = JObject.Parse(s.ConfigurationDocument);
            bool reset = false;
            for (int i = 0; i < confs.Count; i++)
            {
                if (!(confs[i] is JObject conf)) { continue; }
                if (conf[Protected] is JObject p)
                {
                    if (p["password_protected_settings_new_password"] != null)
                    {
                        s.Password = (string)p["password_protected_settings_new_password"];
                        s.PasswordChanged = true;
                        reset = true;
                    }
                    if (p["smcs"]?["control"] != null)
                    {
                        s.SmcsEnabled = (string)p["smcs"]["control"] == "enable";
                        reset = true;
                    }
                    foreach (string key in new[] { "password_protected_settings_current_password", "password_protected_settings_new_password", "information" }) { p.Remove(key); }
                }
                JToken usb = conf["interface"]?["usb"];
                if (usb?["usb_serial_number"] != null) { s.SerialNumberEnabled = (string)usb["usb_serial_number"] == "enabled"; }
                if (usb?["usb_serial_number_data"] != null) { s.SerialNumber = (string)usb["usb_serial_number_data"]; }
                var storedConfs = (JArray)stored["configurations"];
                while (storedConfs.Count <= i) { storedConfs.Add(new JObject()); }
                ((JObject)storedConfs[i]).Merge(conf);
            }
            s.ConfigurationDocument = stored.ToString(Formatting.None);
            return reset ? 1 : 0;
        }
    }
}
