using System.Windows;
using Bluetooth_Utility_WPF;
using MivaDex.StarIO.StarBluetoothManager;

namespace BluetoothUtilityHost
{
    /// <summary>
    /// Example host: shows the Bluetooth settings window for the device named on the command line
    /// (device name, MAC address) and handles the window's four events.
    /// Usage: BluetoothUtilityHost.exe "mC-Print3" 00:11:62:00:00:01
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new BluetoothSettingWindow
            {
                TargetDeviceInformation = new BluetoothDeviceInformation
                {
                    DeviceName = e.Args.Length > 0 ? e.Args[0] : "mC-Print3",
                    MacAddress = e.Args.Length > 1 ? e.Args[1] : "00:11:62:00:00:01",
                },
            };
            // Exit comes from the menu and again from the window closing.
            window.ExitEvent += (s, a) => Shutdown();
            // This host has no port selection step to go back to.
            window.BackEvent += (s, a) => window.Close();
            window.SelectPortSettingEvent += (s, a) => MessageBox.Show(window, "Port: " + window.TargetDeviceInformation.DeviceName, Util.GetApplicationTitle());
            window.SelectVersionEvent += (s, a) => MessageBox.Show(window, Util.GetApplicationTitle() + " " + typeof(BluetoothSettingWindow).Assembly.GetName().Version, Util.GetApplicationTitle());
            // Shown first: the window owns the progress dialogs that loading opens.
            window.Show();
            window.StartLoadingBluetoothSettings();
        }
    }
}
