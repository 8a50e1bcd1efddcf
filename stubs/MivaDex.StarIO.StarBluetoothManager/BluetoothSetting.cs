// Stand-in for IBluetoothSetting and BluetoothSettingsFactory of the maker's
// MivaDex.StarIO.StarBluetoothManager library (not in the tree).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using MivaDex.StarCommandManager.Command;
using MivaDex.StarCommandManager.CommandParser;

namespace MivaDex.StarIO.StarBluetoothManager
{
    public interface IBluetoothSetting
    {
        /// <summary>The device's login password; needed to change the BLE pass key.</summary>
        string LoginPassword { get; set; }

        BluetoothSettings LoadSettings();

        /// <summary>Writes the supported settings; false when the device refused them or did not answer.</summary>
        bool ApplySettings(BluetoothSettings settings);

        LoginState FetchLogInState(string password);

        void UpdateLogInPassword(string oldPassword, string newPassword);
    }

    public static class BluetoothSettingsFactory
    {
        public static IBluetoothSetting CreateBluetoothSettings(BluetoothDeviceInformation device, int timeoutMs, Dictionary<string, string> firmwareInformation)
        {
            return new BluetoothSetting(device, timeoutMs);
        }
    }

    /// <summary>The device's settings as "name=value" lines (see stubs/StandInPrinter BluetoothSettingsHandler).</summary>
    internal class BluetoothSetting : IBluetoothSetting
    {
        private readonly BluetoothDeviceInformation device;
        private readonly int timeoutMs;

        internal BluetoothSetting(BluetoothDeviceInformation device, int timeoutMs)
        {
            this.device = device;
            this.timeoutMs = timeoutMs;
        }

        public string LoginPassword { get; set; } = string.Empty;

        private DeviceLink Connect()
        {
            var link = new DeviceLink(device, timeoutMs);
            if (link.Query(DeviceLink.BlePassKeyCheck, device.BlePassKey)[0] == 0)
            {
                link.Dispose();
                throw new PortException("The device refused the BLE pass key.");
            }
            return link;
        }

        public BluetoothSettings LoadSettings()
        {
            Dictionary<string, string> values;
            using (var link = Connect())
            {
                values = Encoding.UTF8.GetString(link.Query(DeviceLink.SettingsQuery, ""))
                    .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => line.Split(new[] { '=' }, 2))
                    .ToDictionary(v => v[0], v => v[1]);
            }
            var settings = new BluetoothSettings();
            const StarBluetoothSettingCapability Yes = StarBluetoothSettingCapability.Support;
            if (values.TryGetValue("device-name", out string v)) { settings.BluetoothDeviceName = v; settings.BluetoothDeviceNameCapability = Yes; }
            if (values.TryGetValue("ios-port-name", out v)) { settings.iOSPortName = v; settings.iOSPortNameCapability = Yes; }
            if (values.TryGetValue("security", out v)) { settings.SecurityType = (StarBluetoothSecurity)Enum.Parse(typeof(StarBluetoothSecurity), v); settings.SecurityTypeCapability = Yes; }
            if (values.TryGetValue("pin-code", out v)) { settings.PinCode = v; settings.PinCodeCapability = Yes; }
            if (values.TryGetValue("auto-connect", out v)) { settings.IsAutoConnectionPermission = bool.Parse(v); settings.AutoConnectCapability = Yes; }
            if (values.TryGetValue("pairing", out v)) { settings.IsPairingPermission = bool.Parse(v); settings.PairingPermissionCapability = Yes; }
            if (values.TryGetValue("discovery", out v)) { settings.IsDiscoveryPermission = bool.Parse(v); settings.DiscoveryPermissionCapability = Yes; }
            if (values.TryGetValue("ble-control", out v)) { settings.IsBleControl = bool.Parse(v); settings.BleControlPermissionCapability = Yes; }
            if (values.TryGetValue("ble-passkey", out v)) { settings.BlePassKey = v; settings.BlePassKeyCapability = Yes; }
            return settings;
        }

        public bool ApplySettings(BluetoothSettings s)
        {
            const StarBluetoothSettingCapability Yes = StarBluetoothSettingCapability.Support;
            var lines = new List<string>();
            if (s.BluetoothDeviceNameCapability == Yes) { lines.Add("device-name=" + s.BluetoothDeviceName); }
            if (s.iOSPortNameCapability == Yes) { lines.Add("ios-port-name=" + s.iOSPortName); }
            if (s.SecurityTypeCapability == Yes) { lines.Add("security=" + s.SecurityType); }
            if (s.PinCodeCapability == Yes) { lines.Add("pin-code=" + s.PinCode); }
            if (s.AutoConnectCapability == Yes) { lines.Add("auto-connect=" + s.IsAutoConnectionPermission); }
            if (s.PairingPermissionCapability == Yes) { lines.Add("pairing=" + s.IsPairingPermission); }
            if (s.DiscoveryPermissionCapability == Yes) { lines.Add("discovery=" + s.IsDiscoveryPermission); }
            if (s.BleControlPermissionCapability == Yes) { lines.Add("ble-control=" + s.IsBleControl); }
            if (s.BlePassKeyCapability == Yes) { lines.Add("ble-passkey=" + s.BlePassKey); }
            try
            {
                using (var link = Connect())
                {
                    if (!string.IsNullOrEmpty(LoginPassword)) { link.Send(CloudPrntCommand.CreateLogin(LoginPassword)); }
                    return link.Query(DeviceLink.SettingsWrite, string.Join("\n", lines))[0] == 1;
                }
            }
            catch (PortException)
            {
                return false;
            }
        }

        public LoginState FetchLogInState(string password)
        {
            using (var link = Connect())
            {
                link.Send(CloudPrntCommand.CreateLogin(password));
                var loginState = new CloudPrntLoginStateParser();
                link.Query(loginState);
                if (!loginState.IsLoggedIn)
                {
                    return LoginState.WrongPassword;
                }
                var passwordChanged = new CloudPrntLoginPasswordChangedStateParser();
                link.Query(passwordChanged);
                return passwordChanged.IsChanged ? LoginState.Success : LoginState.NeedNewPassword;
            }
        }

        /// <summary>Sets and saves the new password; the device restarts to take it, and this waits until it answers again.</summary>
        public void UpdateLogInPassword(string oldPassword, string newPassword)
        {
            using (var link = Connect())
            {
                link.Send(CloudPrntCommand.CreateLogin(oldPassword));
                link.Send(CloudPrntCommand.CreateSetLoginPassword(newPassword));
                link.Send(CloudPrntCommand.CreateSaveNetworkParameter());
            }
            var watch = Stopwatch.StartNew();
            while (true)
            {
                Thread.Sleep(500);
                try
                {
                    using (var link = new DeviceLink(device, timeoutMs)) { link.Query(new CloudPrntLoginStateParser()); return; }
                }
                catch (PortException) when (watch.ElapsedMilliseconds < timeoutMs)
                {
                }
            }
        }
    }
}
