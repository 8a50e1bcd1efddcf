/*
 * Shows and edits a Bluetooth device's settings in a WPF window. After the caller sets
 * TargetDeviceInformation and calls StartLoadingBluetoothSettings, the window checks the firmware,
 * loads the settings inside a modal progress window and fills the form, disabling controls for
 * capabilities the device does not support. Every change handler is gated on SetResult and re-runs
 * validation and change detection to decide whether Apply is enabled. Apply copies the form into
 * the loaded settings object, writes it to the device and puts the earlier values back if the
 * write fails. Ticking the pass-key box first logs in to the device and then reloads all settings.
 */
using MivaDex.StarIO.StarBluetoothManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Bluetooth_Utility_WPF
{
    public partial class BluetoothSettingWindow : Window
    {
        /// <summary>
        /// Raised with null sender and arguments from the Exit menu item and from Window_Closing;
        /// the window only notifies here.
        /// </summary>
        public event EventHandler ExitEvent;
        /// <summary>
        /// Raised when the settings cannot be used: an unsupported model, or a failed load that the
        /// user chose not to retry.
        /// </summary>
        public event EventHandler BackEvent;
        /// <summary>
        /// Raised by the port-setting menu item, with null sender and arguments.
        /// </summary>
        public event EventHandler SelectPortSettingEvent;
        /// <summary>
        /// Raised by the version menu item, with null sender and arguments.
        /// </summary>
        public event EventHandler SelectVersionEvent;
        /// <summary>
        /// Must be set before StartLoadingBluetoothSettings, which does nothing while it is null.
        /// LoadBluetoothSettings writes a pass key entered by the user into this object, so later
        /// firmware checks on it reuse that key.
        /// </summary>
        public BluetoothDeviceInformation TargetDeviceInformation { get; set; }
        /// <summary>
        /// Created anew by each successful LoadBluetoothSettings from the checked firmware
        /// information; apply and the login calls use whichever object the last load created.
        /// </summary>
        private IBluetoothSetting BluetoothSetting { get; set; }
        /// <summary>
        /// Result of the latest load. Its BluetoothSettings object is both the baseline that
        /// IsSettingChanged compares the form against and the object that apply mutates and sends;
        /// it is null until a load succeeds.
        /// </summary>
        private LoadBluetoothSettingResult CurrentResult { get; set; }
        /// <summary>
        /// True only after ShowBlueoothSettings has filled the form. Every change handler returns
        /// early while it is false, so control changes made during reset and loading trigger no
        /// validation, warning or pass-key login.
        /// </summary>
        private bool SetResult { get; set; }

        /// <summary>
        /// Password passed to the device's login calls; LoadPasskeySettings resets it and updates
        /// it from the login dialogs, and LoadBluetoothSettings copies it onto each new settings
        /// object.
        /// </summary>
        private string LoginPassword { get; set; } = string.Empty;


        public BluetoothSettingWindow()
        {
            this.InitializeComponent();
            this.Title = Util.GetApplicationTitle();
            CreateMenu();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            TargetDeviceInformation = null;
            // Placeholder with Unknown status and no firmware data or settings, kept until the
            // first load completes.
            CurrentResult = new LoadBluetoothSettingResult(null, CheckFirmwareInformationResult.Unknown, null);
            SetResult = false;

            // Attached once per window; each handler only shows an error message, chosen to match
            // the filter the load steps give that box.
            SetInputRegectedEvent();
        }

        private void OnExit() {
            ExitEvent?.Invoke(null, null);
        }

        private void OnBack()
        {
            BackEvent?.Invoke(null, null);
        }

        private void SetInputRegectedEvent() {
            DeviceNameTextBlock.InputRejectedEvent += DeviceNameTextBlock_InputRejectedEvent;
            iOSPortNameTextBlock.InputRejectedEvent += iOSPortNameTextBlock_InputRejectedEvent;
            PinCodeTextBlock.InputRejectedEvent += PinCodeTextBlock_InputRejectedEvent;
            PassKeyTextBlock.InputRejectedEvent += PasskeyTextBlock_InputRejectedEvent;
        }

        private void CreateMenu()
        {
            VersionMenuItem.Header = CreateMenuItemVersionDescription();
        }


        private String CreateMenuItemVersionDescription()
        {
            string description;
            // Only the exact ja-JP UI culture gets the Japanese label; every other culture name
            // gets the English one built from the application title.
            if (System.Globalization.CultureInfo.CurrentUICulture.Name.Equals("ja-JP"))
            {
                description = "バージョン情報(A)";
            }
            else
            {
                description = "About " + Util.GetApplicationTitle() + " (A)";
            }
            return description;
        }

        public void StartLoadingBluetoothSettings()
        {
            // Without a target there is nothing to connect to, so the form is left as it is.
            if (TargetDeviceInformation == null) {
                return;
            }

            ShowTargetPortInfo();
            LoadBluetoothSettingsWithProgressBar();
        }

        private void ShowTargetPortInfo()
        {
            // Each label is cleared first and filled only when the value is non-empty, so a name
            // or address from an earlier target does not remain.
            TargetComPortTextBlock.Text = "";
            if (!string.IsNullOrEmpty(TargetDeviceInformation.DeviceName))
            {
                TargetComPortTextBlock.Text = (string)Application.Current.FindResource("ConnectedMessage") + " : " + TargetDeviceInformation.DeviceName;
            }

            TargetMacAddressTextBlock.Text = "";
            if (!string.IsNullOrEmpty(TargetDeviceInformation.MacAddress))
            {
                TargetMacAddressTextBlock.Text = (string)Application.Current.FindResource("MacAddressMessage") + " : " + TargetDeviceInformation.MacAddress;
            }
        }

        /// <summary>
        /// Resets the opt-in check boxes, their text boxes and the Apply button before a full
        /// reload, and clears SetResult so the Checked, Unchecked and TextChanged events these
        /// resets raise are ignored.
        /// </summary>
        private void InitializeComponentsState()
        {
            ChangeiOSPortNameCheckBox.IsChecked = false;
            iOSPortNameTextBlock.IsEnabled = false;
            ChangePinCodeCheckBox.IsChecked = false;
            PinCodeTextBlock.Text = "";
            PinCodeTextBlock.IsEnabled = false;
            ChangePassKeyCheckBox.IsChecked = false;
            PassKeyTextBlock.IsEnabled = false;
            ApplyButton.IsEnabled = false;
            SetResult = false;
        }

        #region Events


        private void PortSettingMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SelectPortSettingEvent?.Invoke(null, null);
        }

        private void ExitMenuItem_Click(object sender, RoutedEventArgs e)
        {
            OnExit();
        }

        private void VersionMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SelectVersionEvent?.Invoke(null, null);
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyBluetoothSettingsWithProgressBar();
        }

        private void ApplyBluetoothSettingsWithProgressBar()
        {
            // Nothing has been loaded into the form, so there are no settings to write.
            if (!SetResult)
            {
                return;
            }

            bool result = false;
            // A copy taken before the form values are copied in, so a failed write can restore the
            // loaded values through SetSettingsToBluetoothManager.
            var previousSettings = CurrentResult.BluetoothSettings.Clone();
            // Mutates CurrentResult.BluetoothSettings in place before the write, which is why the
            // clone above has to be taken first.
            SetInputSettingsToBluetoothManager();
            // ApplyBluetoothSettings runs as the progress window's action; the lambda writes the
            // captured result, which is read after ShowDialog returns.
            ProgressBarWindow progressWindow = new ProgressBarWindow(this, (string)Application.Current.FindResource("CommunicatingMessage"), () => { result = ApplyBluetoothSettings(); });
            progressWindow.ShowDialog();
            OnApplyBluetoothSettings(result, previousSettings);

        }

        /// <summary>
        /// Copies form values into the loaded settings object field by field, only where the device
        /// reports Support for that capability. Fields behind a Change check box (iOS port name,
        /// PIN code, pass key) are copied only while the box is ticked, so an unticked box leaves
        /// the loaded value to be sent unchanged.
        /// </summary>
        private void SetInputSettingsToBluetoothManager()
        {
            if (CurrentResult.BluetoothSettings.BluetoothDeviceNameCapability == StarBluetoothSettingCapability.Support)
            {
                CurrentResult.BluetoothSettings.BluetoothDeviceName = DeviceNameTextBlock.Text;
            }

            if (CurrentResult.BluetoothSettings.iOSPortNameCapability == StarBluetoothSettingCapability.Support) {
                if (ChangeiOSPortNameCheckBox.IsChecked.Value)
                {
                    CurrentResult.BluetoothSettings.iOSPortName = iOSPortNameTextBlock.Text;
                }
            }

            if (CurrentResult.BluetoothSettings.SecurityTypeCapability == StarBluetoothSettingCapability.Support)
            {
                CurrentResult.BluetoothSettings.SecurityType = GetSelectedSecurityMode();
            }


            if (CurrentResult.BluetoothSettings.AutoConnectCapability == StarBluetoothSettingCapability.Support)
            {
                CurrentResult.BluetoothSettings.IsAutoConnectionPermission = GetSelectedAutoConnection();
            }

            // The PIN code is copied only when PINCode is the security type just taken from the
            // combo box, so this block must stay after the security-type block above.
            if (CurrentResult.BluetoothSettings.SecurityTypeCapability == StarBluetoothSettingCapability.Support)
            {
                if (CurrentResult.BluetoothSettings.SecurityType == StarBluetoothSecurity.PINCode)
                {
                    if (ChangePinCodeCheckBox.IsChecked.Value) {
                        CurrentResult.BluetoothSettings.PinCode = PinCodeTextBlock.Text;
                    }
                }
            }

            // Pairing and discovery permission both read the single new-pairing radio pair;
            // ShowBlueoothSettings fills that pair from only one of the two per model, as chosen
            // by GetNewPairingPermissionType.
            if (CurrentResult.BluetoothSettings.PairingPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                CurrentResult.BluetoothSettings.IsPairingPermission = GetSelectedNewPairingPermission();
            }

            if (CurrentResult.BluetoothSettings.DiscoveryPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                CurrentResult.BluetoothSettings.IsDiscoveryPermission = GetSelectedNewPairingPermission();
            }

            if (CurrentResult.BluetoothSettings.BleControlPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                // The On button alone decides the value: with On unchecked the setting is written
                // as false.
                CurrentResult.BluetoothSettings.IsBleControl = BLEControlRagioButtonOn.IsChecked.Value;
            }

            if (CurrentResult.BluetoothSettings.BlePassKeyCapability == StarBluetoothSettingCapability.Support) {
                if (ChangePassKeyCheckBox.IsChecked.Value) {
                    CurrentResult.BluetoothSettings.BlePassKey = PassKeyTextBlock.Text;
                }
            }

        }

        /// <summary>
        /// Copies the saved values back. The BLE pass key is not copied back.
        /// </summary>
        private void SetSettingsToBluetoothManager(BluetoothSettings bluetoothSettings)
        {
            // Writes into the same object CurrentResult refers to, so after a failed apply
            // IsSettingChanged again compares the form against the values that were loaded from
            // the device.
            CurrentResult.BluetoothSettings.BluetoothDeviceName = bluetoothSettings.BluetoothDeviceName;
            CurrentResult.BluetoothSettings.iOSPortName = bluetoothSettings.iOSPortName;
            CurrentResult.BluetoothSettings.SecurityType = bluetoothSettings.SecurityType;
            CurrentResult.BluetoothSettings.IsAutoConnectionPermission = bluetoothSettings.IsAutoConnectionPermission;
            CurrentResult.BluetoothSettings.PinCode = bluetoothSettings.PinCode;
            CurrentResult.BluetoothSettings.IsPairingPermission = bluetoothSettings.IsPairingPermission;
            CurrentResult.BluetoothSettings.IsDiscoveryPermission = bluetoothSettings.IsDiscoveryPermission;
            CurrentResult.BluetoothSettings.IsBleControl = bluetoothSettings.IsBleControl;
        }


        private bool ApplyBluetoothSettings()
        {
            // Returns ApplySettings' success flag, which OnApplyBluetoothSettings uses to choose
            // between the success message and restore-and-retry.
            return BluetoothSetting.ApplySettings(CurrentResult.BluetoothSettings);
        }

        private void OnApplyBluetoothSettings(bool result, BluetoothSettings previousSettings)
        {
            if (result)
            {
                // Firmware that supports BLE communication gets its own success message resource.
                if (Communication.IsSupportedBleCommunication(CurrentResult.FirmwareInformation))
                {
                    MessageBox.Show((string)Application.Current.FindResource("ApplySuccessMessageForBleDevice"), (string)Application.Current.FindResource("SuccessTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show((string)Application.Current.FindResource("ApplySuccessMessage"), (string)Application.Current.FindResource("SuccessTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                //Operation is restored.
                SetSettingsToBluetoothManager(previousSettings);
                // Yes starts the whole apply again: a fresh clone of the restored settings is
                // taken, and the form values, still on screen, are copied in once more.
                var retry = MessageBox.Show((string)Application.Current.FindResource("ApplyFailureMessage") + "\n" + (string)Application.Current.FindResource("RetryMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.YesNo, MessageBoxImage.Error);
                if (retry == MessageBoxResult.Yes)
                {
                    ApplyBluetoothSettingsWithProgressBar();
                    // The nested call ends with its own Apply-button check, so this call returns
                    // without repeating it.
                    return;
                }
            }
            // After a successful write the settings object already holds the form values, so
            // IsSettingChanged returns false and Apply stays disabled until the user edits
            // something.
            CheckApplyButtonIsEnabled();
        }

        private void LoadBluetoothSettingsWithProgressBar()
        {
            // Clears SetResult and resets the form before loading, so the control updates made by
            // ShowBlueoothSettings do not run the change handlers.
            InitializeComponentsState();
            LoadBluetoothSettingResult result = new LoadBluetoothSettingResult(null, CheckFirmwareInformationResult.Unknown, null);
            ProgressBarWindow progressWindow = new ProgressBarWindow(this, (string)Application.Current.FindResource("CommunicatingMessage"), () => { result = LoadBluetoothSettings(); });
            progressWindow.ShowDialog();
            // CurrentResult is replaced before the filter setup and the display step, both of
            // which read it.
            CurrentResult = result;
            SetDeviceNameAndiOSNameAndPassKeyTextBoxFilter();
            OnLoadBluetoothSettings(result);
        }

        private LoadBluetoothSettingResult LoadBluetoothSettings()
        {
            // The same timeout value is passed to the firmware check and to the settings object
            // created below.
            var timeout = 30000;
            Dictionary<string, string> firmwareInformation = null;
            var checkFirmwareInformationResult = Communication.CheckFirmwareInformation(TargetDeviceInformation, timeout, ref firmwareInformation);
            // Example: a device that needs a BLE pass key returns NeedBlePassKeyError; the key is
            // asked for and the whole load runs again with it. If the user cancels, the error
            // status falls through to the check below and a result with null settings is returned,
            // which OnLoadBluetoothSettings treats as a communication failure and offers a retry.
            if (checkFirmwareInformationResult == CheckFirmwareInformationResult.NeedBlePassKeyError)
            {
                bool? dialogResult = false;
                // The dialog is shown through the window's Dispatcher, since this method runs as
                // the progress window's action.
                this.Dispatcher.Invoke(new Action(() => {
                    // Ask BlePassKey
                    LoginWindow loginWindow = new LoginWindow();
                    loginWindow.DialogTitle = (string)Application.Current.FindResource("InputBlePassKeyTitle");
                    loginWindow.PlaceHolder = (string)Application.Current.FindResource("InputBlePassKeyPlaceHolder");
                    // Pass keys are limited to six digits, the same limits the pass-key box gets
                    // in SetDeviceNameAndiOSNameAndPassKeyTextBoxFilter.
                    loginWindow.MaxLength = 6;
                    loginWindow.FilterPattern = "^[0-9]+$";
                    loginWindow.InputRejectedEventErrorMessage = "NotSupportedCharacterOnlyNumberMessage";
                    dialogResult = loginWindow.ShowDialog();
                    if (dialogResult == true)
                    {
                        TargetDeviceInformation.BlePassKey = loginWindow.LogingPassword;
                    }
                }));

                if (dialogResult == true)
                {
                    // Repeats the firmware check with the new key; each further
                    // NeedBlePassKeyError leads to another prompt until the check returns
                    // something else or the user cancels.
                    return LoadBluetoothSettings();
                }
            }

            // Any status other than Support, including Unknown and a cancelled pass-key prompt,
            // returns without settings.
            if (checkFirmwareInformationResult != CheckFirmwareInformationResult.Support)
            {
                return new LoadBluetoothSettingResult(firmwareInformation, checkFirmwareInformationResult, null);
            }

            // A new settings object replaces the previous one on every successful check, so the
            // stored login password must be copied onto it before LoadSettings.
            BluetoothSetting = BluetoothSettingsFactory.CreateBluetoothSettings(TargetDeviceInformation, timeout, firmwareInformation);
            BluetoothSetting.LoginPassword = LoginPassword;
            var bluetoothSettings = BluetoothSetting.LoadSettings();
            return new LoadBluetoothSettingResult(firmwareInformation, checkFirmwareInformationResult, bluetoothSettings);
        }

        /// <summary>
        /// Chooses between going back, offering a retry and filling the form, in that order of
        /// checks.
        /// </summary>
        private void OnLoadBluetoothSettings(LoadBluetoothSettingResult result)
        {
            // NotSupport is final: no retry is offered.
            if (result.CheckFirmwareInformationResult == CheckFirmwareInformationResult.NotSupport)
            {
                MessageBox.Show((string)Application.Current.FindResource("NotSupportModelMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                OnBack();
                return;
            }

            // A null settings object also covers every other non-Support status, such as Unknown
            // or a cancelled pass-key prompt, so all of these end in the retry prompt.
            if (result.CheckFirmwareInformationResult == CheckFirmwareInformationResult.CommunicationError || result.BluetoothSettings == null)
            {
                var retry = MessageBox.Show((string)Application.Current.FindResource("CommunicationFailedMessage") + "\n" + (string)Application.Current.FindResource("RetryMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.YesNo, MessageBoxImage.Error);
                if (retry == MessageBoxResult.Yes)
                {
                    // Retrying reloads from scratch and resets the form again; the return keeps
                    // this call from going back after the nested load finishes.
                    LoadBluetoothSettingsWithProgressBar();
                    return;
                }
                OnBack();
                return;
            }

            // Past the checks above the firmware check returned Support, so both entries are read
            // from the firmware information by indexer.
            var modelName = result.FirmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY];
            var firmwareVersion = result.FirmwareInformation[Constants.FIRMWARE_INFORMATION_FIRMWARE_VERSION_KEY];
            // Any model name containing drawer, in any letter case, is replaced by a fixed display
            // name, and that replaced name is also what ShowBlueoothSettings tests for the POP10
            // prefix.
            if (modelName.ToLower().Contains("drawer"))
            {
                modelName = "mC-Connect Drawer";
            }
            ModuleInformationTextBlock.Text = modelName + " Ver." + firmwareVersion;

            // Chosen from the firmware's model name rather than the display name, so the drawer
            // rename does not affect it.
            var newPairingPermissionType = GetNewPairingPermissionType(result.FirmwareInformation);

            SetPinCodeFilter(result.FirmwareInformation);
            ShowBlueoothSettings(result.BluetoothSettings, newPairingPermissionType, modelName);
        }

        /// <summary>
        /// Which of the two device settings the single new-pairing radio pair stands for on the
        /// current model.
        /// </summary>
        private enum NewPairingPermissionType
        {
            PairingPermission,
            DiscoveryPermission
        }

        /// <summary>
        /// Fills each control from the loaded value where the capability is Support and disables it
        /// otherwise. Models whose display name starts with the POP10 prefix have the security
        /// combo and PIN-code box disabled even when supported. SetResult is set only at the end,
        /// after all controls hold loaded values.
        /// </summary>
        private void ShowBlueoothSettings(BluetoothSettings bluetoothSettings, NewPairingPermissionType newPairingPermissionType, string modelName)
        {
            bool isPop10 = false;
            if (modelName.StartsWith(Constants.MODEL_NAME_PREFIX_POP10)) {
                isPop10 = true;
            }

            if (bluetoothSettings.BluetoothDeviceNameCapability == StarBluetoothSettingCapability.Support)
            {
                DeviceNameTextBlock.Text = bluetoothSettings.BluetoothDeviceName;
            }
            else
            {
                DeviceNameTextBlock.IsEnabled = false;
            }

            if (bluetoothSettings.iOSPortNameCapability == StarBluetoothSettingCapability.Support)
            {
                iOSPortNameTextBlock.Text = bluetoothSettings.iOSPortName;
            }
            else
            {
                ChangeiOSPortNameCheckBox.IsEnabled = false;
            }

            if (bluetoothSettings.AutoConnectCapability == StarBluetoothSettingCapability.Support)
            {
                AutoConnectionRagioButtonOn.IsChecked = bluetoothSettings.IsAutoConnectionPermission;
                AutoConnectionRagioButtonOff.IsChecked = !bluetoothSettings.IsAutoConnectionPermission;
            }
            else
            {
                AutoConnectionRagioButtonOn.IsEnabled = false;
                AutoConnectionRagioButtonOff.IsEnabled = false;
            }


            if (bluetoothSettings.SecurityTypeCapability == StarBluetoothSettingCapability.Support && !isPop10)
            {
                // Combo order is Disable, PINCode, SSP at indexes 0, 1, 2; GetSelectedSecurityMode
                // maps back with the same indexes, so both must change together with the combo
                // items. Any other security value leaves the selection untouched.
                switch (bluetoothSettings.SecurityType)
                {
                    case StarBluetoothSecurity.Disable:
                        SecurityModeComboBox.SelectedIndex = 0;
                        break;
                    case StarBluetoothSecurity.SSP:
                        SecurityModeComboBox.SelectedIndex = 2;
                        break;
                    case StarBluetoothSecurity.PINCode:
                        SecurityModeComboBox.SelectedIndex = 1;
                        break;
                }
            }
            else
            {
                SecurityModeComboBox.IsEnabled = false;
            }


            if (bluetoothSettings.PinCodeCapability == StarBluetoothSettingCapability.Support && !isPop10)
            {
                // Explicitly re-enabled, unlike the other controls, because this may run again
                // after a pass-key reload.
                ChangePinCodeCheckBox.IsEnabled = true;
            }
            else
            {
                ChangePinCodeCheckBox.IsEnabled = false;
            }

            var newPairingPermissionCapability = StarBluetoothSettingCapability.Unsupport;
            var newPairingPermssion = false;
            // Example: a model matched to DiscoveryPermission shows IsDiscoveryPermission and
            // enables the radio pair only if DiscoveryPermissionCapability is Support; its
            // pairing-permission values are not shown.
            switch (newPairingPermissionType)
            {
                case NewPairingPermissionType.PairingPermission:
                    newPairingPermissionCapability = bluetoothSettings.PairingPermissionCapability;
                    newPairingPermssion = bluetoothSettings.IsPairingPermission;
                    break;
                case NewPairingPermissionType.DiscoveryPermission:
                    newPairingPermissionCapability = bluetoothSettings.DiscoveryPermissionCapability;
                    newPairingPermssion = bluetoothSettings.IsDiscoveryPermission;
                    break;
            }

            if (newPairingPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                NewParingPermissionRagioButtonOn.IsChecked = newPairingPermssion;
                NewParingPermissionRagioButtonOff.IsChecked = !newPairingPermssion;
            }
            else
            {
                NewParingPermissionRagioButtonOn.IsEnabled = false;
                NewParingPermissionRagioButtonOff.IsEnabled = false;
            }

            // Unlike the other radio pairs, both branches set checked and enabled state
            // explicitly, so a reload after login fully replaces what an earlier load showed.
            if (bluetoothSettings.BleControlPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                BLEControlRagioButtonOn.IsChecked = bluetoothSettings.IsBleControl;
                BLEControlRagioButtonOff.IsChecked = !bluetoothSettings.IsBleControl;
                BLEControlRagioButtonOn.IsEnabled = true;
                BLEControlRagioButtonOff.IsEnabled = true;
            }
            else
            {
                BLEControlRagioButtonOn.IsChecked = false;
                BLEControlRagioButtonOff.IsChecked = false;
                BLEControlRagioButtonOn.IsEnabled = false;
                BLEControlRagioButtonOff.IsEnabled = false;
            }

            // The loaded pass key fills the text box, which stays disabled until its Change box is
            // ticked.
            if (bluetoothSettings.BlePassKeyCapability == StarBluetoothSettingCapability.Support)
            {
                PassKeyTextBlock.Text = bluetoothSettings.BlePassKey;
            }
            else
            {
                ChangePassKeyCheckBox.IsEnabled = false;
            }

            SetResult = true;
        }

        private StarDeviceType GetStarDeviceType(Dictionary<string, string> firmwareInformation)
        {
            var starDeviceType = StarDeviceType.Printer;
            var modelName = firmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY];
            if (modelName.StartsWith(Constants.MODEL_NAME_PREFIX_MCPRINT) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_MCLABEL) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_TSP100IV) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_TSP100IVSK) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_POP10CBI))
            {
                starDeviceType = StarDeviceType.BluetoothAccessory;
            }
            else if (modelName.StartsWith(Constants.MODEL_NAME_PREFIX_POP10))
            {
                starDeviceType = StarDeviceType.Printer;
            }
            return starDeviceType;
        }

        /// <summary>
        /// Models matching any listed prefix use discovery permission; every other name, the POP10
        /// prefix included, uses pairing permission. The POP10CBI prefix is tested in the first
        /// condition, so it takes the discovery branch even if its name also starts with the POP10
        /// prefix.
        /// </summary>
        private NewPairingPermissionType GetNewPairingPermissionType(Dictionary<string, string> firmwareInformation) {
            var newPairingPermission = NewPairingPermissionType.PairingPermission;
            var modelName = firmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY];
            if (modelName.StartsWith(Constants.MODEL_NAME_PREFIX_MCPRINT) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_MCLABEL) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_TSP100IV) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_TSP100IVSK) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_POP10CBI) ||
                modelName.StartsWith(Constants.MODEL_NAME_PREFIX_MCCONNECT))
            {
                newPairingPermission = NewPairingPermissionType.DiscoveryPermission;
            }
            else if (modelName.StartsWith(Constants.MODEL_NAME_PREFIX_POP10))
            {
                newPairingPermission = NewPairingPermissionType.PairingPermission;
            }
            return newPairingPermission;
        }

        private StarBluetoothSecurity GetSelectedSecurityMode()
        {
            var securityMode = StarBluetoothSecurity.Disable;
            // Index -1 (no selection) or any index other than 0, 1 or 2 falls back to Disable.
            switch (SecurityModeComboBox.SelectedIndex)
            {
                case 0:
                    securityMode = StarBluetoothSecurity.Disable;
                    break;
                case 1:
                    securityMode = StarBluetoothSecurity.PINCode;
                    break;
                case 2:
                    securityMode = StarBluetoothSecurity.SSP;
                    break;
            }
            return securityMode;
        }

        private bool GetSelectedAutoConnection()
        {
            var autoConnectino = false;
            if (AutoConnectionRagioButtonOn.IsChecked.Value)
            {
                autoConnectino = true;
            }
            return autoConnectino;
        }

        /// <summary>
        /// Used when applying for both pairing and discovery permission; only the On button is
        /// read.
        /// </summary>
        private bool GetSelectedNewPairingPermission()
        {
            var newPairingPermission = false;
            if (NewParingPermissionRagioButtonOn.IsChecked.Value)
            {
                newPairingPermission = true;
            }
            return newPairingPermission;
        }

        /// <summary>
        /// Called after CurrentResult is set, since the device-name limit depends on the model: 16
        /// characters normally, 20 when the firmware model name starts with the MCCONNECT prefix.
        /// Firmware information is null when the firmware check produced none, and then the limit
        /// stays 16.
        /// </summary>
        private void SetDeviceNameAndiOSNameAndPassKeyTextBoxFilter()
        {
            DeviceNameTextBlock.MaxLength = 16;
            // Allows letters, digits, space and a fixed set of punctuation; the iOS port name
            // below uses the same pattern.
            DeviceNameTextBlock.FilterPattern = "^[0-9a-zA-Z;:!?#$%&,.@_\\-= \\\\/\\*\\+~\\^\\[\\{\\(\\]\\}\\)\\|]+$";
            if (CurrentResult.FirmwareInformation != null)
            {
                if (CurrentResult.FirmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY].StartsWith(Constants.MODEL_NAME_PREFIX_MCCONNECT))
                {
                    DeviceNameTextBlock.MaxLength = 20;
                }
            }

            iOSPortNameTextBlock.MaxLength = 16;
            iOSPortNameTextBlock.FilterPattern = "^[0-9a-zA-Z;:!?#$%&,.@_\\-= \\\\/\\*\\+~\\^\\[\\{\\(\\]\\}\\)\\|]+$";

            // With six as the maximum and IsValidPassKey requiring at least six, a changed pass
            // key must be exactly six digits.
            PassKeyTextBlock.MaxLength = 6;
            PassKeyTextBlock.FilterPattern = "^[0-9]+$";
        }

        private void SetPinCodeFilter(Dictionary<string, string> firmwareInformation)
        {
            // Example: an SML-prefixed model accepts digits only, at most 4, and IsValidNewPinCode
            // demands at least 4, so its PIN is exactly four digits; other models accept 4 to 16
            // letters or digits.
            if (firmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY].StartsWith(Constants.MODEL_NAME_PREFIX_SML))
            {
                PinCodeTextBlock.FilterPattern = "^[0-9]+$";
                PinCodeTextBlock.MaxLength = 4;
            }
            else {
                PinCodeTextBlock.FilterPattern = "^[0-9a-zA-Z]+$";
                PinCodeTextBlock.MaxLength = 16;
            }
        }

        /// <summary>
        /// Models with the MCCONNECT prefix validate the pass key and device name; all others
        /// validate device name, iOS port name and PIN code. The iOS port name must be non-empty
        /// here even while its Change box is unticked, since the box then holds the loaded name.
        /// </summary>
        private bool IsValidSettings()
        {            
            if (CurrentResult.FirmwareInformation[Constants.FIRMWARE_INFORMATION_MODEL_NAME_KEY].StartsWith(Constants.MODEL_NAME_PREFIX_MCCONNECT))
            {
                return IsValidPassKey() && IsValidDeviceName();
            }
            return IsValidDeviceName() && IsValidiOSPortName() && IsValidNewPinCode();
        }

        private bool IsValidDeviceName()
        {
            if (DeviceNameTextBlock.Text == null || DeviceNameTextBlock.Text.Length == 0)
            {
                return false;
            }
            return true;
        }

        private bool IsValidiOSPortName() {
            if (iOSPortNameTextBlock.Text == null || iOSPortNameTextBlock.Text.Length == 0)
            {
                return false;
            }
            return true;
        }

        private bool IsValidPassKey()
        {
            // An unticked box means the pass key is not being changed, so its text is not checked.
            if (ChangePassKeyCheckBox.IsChecked.Value)
            {
                // Pass key only supports 6 digits.
                if (PassKeyTextBlock.Text == null || PassKeyTextBlock.Text.Length < 6)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsValidNewPinCode()
        {
            if (ChangePinCodeCheckBox.IsChecked.Value)
            {
                // Only a minimum is enforced here; the maximum comes from the MaxLength set by
                // SetPinCodeFilter.
                if (PinCodeTextBlock.Text == null || PinCodeTextBlock.Text.Length < 4)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Apply is enabled only when the form is valid and differs from the loaded settings; this
        /// runs after every change handled while SetResult is true and after each apply.
        /// </summary>
        private void CheckApplyButtonIsEnabled()
        {
            if (!IsValidSettings())
            {
                ApplyButton.IsEnabled = false;
                return;
            }
            ApplyButton.IsEnabled = IsSettingChanged();
        }

        /// <summary>
        /// Compares each supported field with CurrentResult.BluetoothSettings and returns true at
        /// the first difference. Text fields behind a Change box count only while the box is
        /// ticked, so unticking a box drops its edit from this check. A radio pair counts as
        /// unchanged only when the button matching the loaded value is checked; any other state,
        /// including neither being checked, is a change.
        /// </summary>
        private bool IsSettingChanged()
        {
            var prevBluetoothSetting = CurrentResult.BluetoothSettings;
            if (prevBluetoothSetting.BluetoothDeviceNameCapability == StarBluetoothSettingCapability.Support)
            {
                if (!prevBluetoothSetting.BluetoothDeviceName.Equals(DeviceNameTextBlock.Text))
                {
                    return true;
                }
            }

            if (ChangeiOSPortNameCheckBox.IsChecked.Value && prevBluetoothSetting.iOSPortNameCapability == StarBluetoothSettingCapability.Support)
            {
                if (!prevBluetoothSetting.iOSPortName.Equals(iOSPortNameTextBlock.Text))
                {
                    return true;
                }
            }

            if (prevBluetoothSetting.AutoConnectCapability == StarBluetoothSettingCapability.Support)
            {
                if ((prevBluetoothSetting.IsAutoConnectionPermission && AutoConnectionRagioButtonOn.IsChecked.Value) ||
                    (!prevBluetoothSetting.IsAutoConnectionPermission && AutoConnectionRagioButtonOff.IsChecked.Value))
                {
                    //この場合は何もしない
                }
                else
                {
                    return true;
                }
            }

            if (prevBluetoothSetting.SecurityTypeCapability == StarBluetoothSettingCapability.Support)
            {
                if (prevBluetoothSetting.SecurityType != GetSelectedSecurityMode())
                {
                    return true;
                }
            }

            if (ChangePinCodeCheckBox.IsChecked.Value && prevBluetoothSetting.PinCodeCapability == StarBluetoothSettingCapability.Support) {
                if (!prevBluetoothSetting.PinCode.Equals(PinCodeTextBlock.Text))
                {
                    return true;
                }
            }

            // Uses the same model mapping as ShowBlueoothSettings, so the radio pair is compared
            // with the same loaded field it was filled from.
            var newPairingPermissionType = GetNewPairingPermissionType(CurrentResult.FirmwareInformation);

            var newPairingPermissionCapability = StarBluetoothSettingCapability.Unsupport;
            var newPairingPermission = false;
            switch (newPairingPermissionType)
            {
                case NewPairingPermissionType.PairingPermission:
                    newPairingPermissionCapability = prevBluetoothSetting.PairingPermissionCapability;
                    newPairingPermission = prevBluetoothSetting.IsPairingPermission;
                    break;
                case NewPairingPermissionType.DiscoveryPermission:
                    newPairingPermissionCapability = prevBluetoothSetting.DiscoveryPermissionCapability;
                    newPairingPermission = prevBluetoothSetting.IsDiscoveryPermission;
                    break;
            }
            if (newPairingPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                if ((newPairingPermission && NewParingPermissionRagioButtonOn.IsChecked.Value) ||
                    (!newPairingPermission && NewParingPermissionRagioButtonOff.IsChecked.Value))
                {
                    //この場合は何もしない
                }
                else
                {
                    return true;
                }
            }

            if (prevBluetoothSetting.BleControlPermissionCapability == StarBluetoothSettingCapability.Support)
            {
                if ((prevBluetoothSetting.IsBleControl && BLEControlRagioButtonOn.IsChecked.Value) ||
                    (!prevBluetoothSetting.IsBleControl && BLEControlRagioButtonOff.IsChecked.Value))
                {
                    //この場合は何もしない
                }
                else
                {
                    return true;
                }
            }

            if (ChangePassKeyCheckBox.IsChecked.Value && prevBluetoothSetting.BlePassKeyCapability == StarBluetoothSettingCapability.Support)
            {
                if (!prevBluetoothSetting.BlePassKey.Equals(PassKeyTextBlock.Text))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs when auto connection changes, and only while both radio buttons are enabled.
        /// Choosing On while a mode other than SSP is selected asks the user: Yes switches the
        /// combo to SSP, whose SelectionChanged handler then finds SSP and shows no second warning;
        /// No sets the radios back to Off, and the handler that change fires finds On unchecked and
        /// stops.
        /// </summary>
        private void CheckCanChecngeAutoConnection()
        {
            if (AutoConnectionRagioButtonOn.IsEnabled && AutoConnectionRagioButtonOff.IsEnabled) {
                //Disable or Enableが選択可能（レンジが定義されている場合のみ）                
                if (AutoConnectionRagioButtonOn.IsChecked.Value &&
                    SecurityModeComboBox.IsEnabled &&                    
                    GetSelectedSecurityMode() != StarBluetoothSecurity.SSP)
                {
                    var result = MessageBox.Show((string)Application.Current.FindResource("WarningAutoConnectionMessage"), (string)Application.Current.FindResource("WarningTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.Yes)
                    {
                        SecurityModeComboBox.SelectedIndex = 2;
                        return;
                    }

                    AutoConnectionRagioButtonOn.IsChecked = false;
                    AutoConnectionRagioButtonOff.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Runs after the security combo changes. If auto connection is On and a non-SSP mode was
        /// picked, the user is told and the combo is forced back to SSP; that forced change fires
        /// the handler again, which now finds SSP and only re-checks the Apply button.
        /// </summary>
        private void CheckCanChecngeSecurityMode()
        {
            if (AutoConnectionRagioButtonOn.IsEnabled && AutoConnectionRagioButtonOff.IsEnabled)
            {
                //Disable or Enableが選択可能（レンジが定義されている場合のみ）                
                if (AutoConnectionRagioButtonOn.IsChecked.Value &&
                    SecurityModeComboBox.IsEnabled &&
                    GetSelectedSecurityMode() != StarBluetoothSecurity.SSP)
                {
                    MessageBox.Show((string)Application.Current.FindResource("WarningSecurityModeMessage"), (string)Application.Current.FindResource("WarningTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    SecurityModeComboBox.SelectedIndex = 2;
                }
            }
        }

        private void DeviceNameTextBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            // Mirrors before checking, so the Apply check sees the iOS port name that will be
            // sent.
            SynchronizeiOSPortNameWithDeviceNameIfNeed();
            CheckApplyButtonIsEnabled();
        }

        private void ChangeiOSPortNameCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            iOSPortNameTextBlock.IsEnabled = true;
            // Ticking the box copies the current device name into the iOS port name at once; later
            // device-name edits keep the two in step while it stays ticked.
            SynchronizeiOSPortNameWithDeviceNameIfNeed();
            CheckApplyButtonIsEnabled();
        }

        private void ChangeiOSPortNameCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            iOSPortNameTextBlock.IsEnabled = false;
            CheckApplyButtonIsEnabled();
        }

        private void iOSPortNameTextBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }

            CheckApplyButtonIsEnabled();
        }

        private void AutoConnectionRagioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            CheckCanChecngeAutoConnection();
            CheckApplyButtonIsEnabled();
        }

        private void SecurityModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            // The Apply check runs before the SSP check; if SSP is forced, the resulting
            // SelectionChanged call evaluates the button again.
            CheckApplyButtonIsEnabled();
            CheckCanChecngeSecurityMode();
        }

        private void ChangePinCodeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            PinCodeTextBlock.IsEnabled = true;
            CheckApplyButtonIsEnabled();
        }

        private void ChangePinCodeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            PinCodeTextBlock.IsEnabled = false;
            CheckApplyButtonIsEnabled();
        }

        private void PinCodeTextBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }

            CheckApplyButtonIsEnabled();
        }

        /// <summary>
        /// Ticking the box logs in and reloads the device settings first; without loaded settings
        /// (SetResult false) there is nothing to log in to.
        /// </summary>
        private void ChangePasskeyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            // Logs in and reloads every setting; this box's Checked event is what drives the
            // login.
            LoadPassKeySettingsWithProgressBar();
            // A reload that failed and was not retried has gone back, with no settings to check.
            if (CurrentResult.BluetoothSettings == null)
            {
                return;
            }
            PassKeyTextBlock.IsEnabled = true;
            CheckApplyButtonIsEnabled();
        }

        /// <summary>
        /// Unlike LoadBluetoothSettingsWithProgressBar, this neither resets the form nor clears
        /// SetResult, and does not reapply the text-box filters; the reload redraws loaded values
        /// over the existing controls while the change handlers stay active.
        /// </summary>
        private void LoadPassKeySettingsWithProgressBar() {
            LoadBluetoothSettingResult result = new LoadBluetoothSettingResult(null, CheckFirmwareInformationResult.Unknown, null);
            ProgressBarWindow progressWindow = new ProgressBarWindow(this, (string)Application.Current.FindResource("CommunicatingMessage"), () => {
                // Login runs first, in the same progress-window action, so the reload below uses
                // the password it settled on.
                LoadPasskeySettings();                
                result = LoadBluetoothSettings();
            });
            progressWindow.ShowDialog();
            CurrentResult = result;
            OnLoadBluetoothSettings(result);
        }


        private void LoadPasskeySettings() {
            bool? dialogResult = false;
            string newPassword = string.Empty;

            // Each pass-key login starts again from a fixed default password, and the loop
            // replaces it only when the device asks for another.
            LoginPassword = "public";

            // The loop repeats until login succeeds or a dialog is cancelled. An exception ends
            // it, and the reload that follows reports the communication failure.
            while (true)
            {
                try
                {
                    // Asks the device about the current LoginPassword through the settings object
                    // created by the previous load.
                    var loginState = BluetoothSetting.FetchLogInState(LoginPassword);
                    switch (loginState)
                    {
                        case LoginState.WrongPassword:
                            dialogResult = ShowInputPasswordDialog();
                            SetBlePasskeyVisibility(dialogResult);
                            break;
                        case LoginState.NeedNewPassword:
                            (dialogResult, newPassword) = ShowUpdatePasswordDialog();
                            SetBlePasskeyVisibility(dialogResult);
                            UpdateLogInPassword(dialogResult, newPassword);
                            break;
                        // Unknown and Success need no dialog; Success ends the loop, and Unknown
                        // ends it too while dialogResult is still false, as it starts.
                        case LoginState.Unknown:
                        case LoginState.Success:
                            break;
                    }
                    // Cancelling either dialog leaves dialogResult false and ends the loop; OK
                    // loops to check again. Example: WrongPassword, then the right password
                    // entered with OK, then Success on the next pass, which exits.
                    if (loginState == LoginState.Success || dialogResult == false)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Unticking from here fires the Unchecked handler, which disables the pass-key box and
        /// re-runs the Apply check. The Dispatcher is used because the login loop runs as the
        /// progress window's action.
        /// </summary>
        void SetBlePasskeyVisibility(bool? dialogResult)
        {
            if (dialogResult == false)
            {
                this.Dispatcher.Invoke(new Action(() => {
                    ChangePassKeyCheckBox.IsChecked = false;
                }));
            }
        }

        /// <summary>
        /// The device is told to change from the current password to the new one before the local
        /// copy and the settings object take the new value, so the next login check in the loop
        /// uses it.
        /// </summary>
        void UpdateLogInPassword(bool? dialogResult, string newPassword)
        {
            if (dialogResult == true)
            {
                BluetoothSetting.UpdateLogInPassword(LoginPassword, newPassword);
                LoginPassword = newPassword;
                BluetoothSetting.LoginPassword = LoginPassword;
            }
        }

        /// <summary>
        /// Returns the dialog result with the new password, which stays empty unless the dialog
        /// returned true.
        /// </summary>
        private (bool?, string) ShowUpdatePasswordDialog()
        {
            bool? dialogResult = false;
            string newPassword = string.Empty;
            this.Dispatcher.Invoke(new Action(() =>
            {
                ConfirmLoginPasswordWindow confirmLoginPasswordWindow = new ConfirmLoginPasswordWindow();
                dialogResult = confirmLoginPasswordWindow.ShowDialog();
                if (dialogResult == true)
                {
                    newPassword = confirmLoginPasswordWindow.LogingNewPassword;
                }
            }));
            return (dialogResult, newPassword);
        }

        private bool? ShowInputPasswordDialog()
        {
            bool? dialogResult = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                LoginWindow loginWindow = new LoginWindow();
                dialogResult = loginWindow.ShowDialog();
                if (dialogResult == true)
                {
                    // Stored in both places so the next FetchLogInState and the reload after login
                    // use the entered password.
                    LoginPassword = loginWindow.LogingPassword;
                    BluetoothSetting.LoginPassword = LoginPassword;
                }
            }));
            return dialogResult;
        }

        private void ChangePasskeyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            PassKeyTextBlock.IsEnabled = false;
            CheckApplyButtonIsEnabled();
        }

        private void PasskeyTextBlock_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            CheckApplyButtonIsEnabled();
        }

        private void NewParingPermissionRagioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            CheckApplyButtonIsEnabled();
        }

        private void BLEControlRagioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!SetResult)
            {
                return;
            }
            CheckApplyButtonIsEnabled();
        }

        private void SynchronizeiOSPortNameWithDeviceNameIfNeed()
        {
            // The port name is replaced only while its Change box is ticked; the replacement also
            // raises the port name's TextChanged handler.
            if (ChangeiOSPortNameCheckBox.IsChecked.Value)
            {
                iOSPortNameTextBlock.Text = DeviceNameTextBlock.Text;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window by any means raises ExitEvent; closing is not cancelled here.
            OnExit();
        }

        /// <summary>
        /// Device name and iOS port name share one message, as they share one filter pattern.
        /// </summary>
        private void DeviceNameTextBlock_InputRejectedEvent(object sender, InputRejectedEventArgs e)
        {
            MessageBox.Show((string)Application.Current.FindResource("NotSupportedCharacterMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void iOSPortNameTextBlock_InputRejectedEvent(object sender, object e)
        {
            MessageBox.Show((string)Application.Current.FindResource("NotSupportedCharacterMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void PinCodeTextBlock_InputRejectedEvent(object sender, InputRejectedEventArgs e)
        {
            string errorMessage = (string)Application.Current.FindResource("NotSupportedCharacterOnlyAlphanumericMessage");
            // The message is chosen by comparing with the exact digits-only pattern string that
            // SetPinCodeFilter assigns, so the two strings must stay identical.
            if (PinCodeTextBlock.FilterPattern == "^[0-9]+$")
            {
                errorMessage = (string)Application.Current.FindResource("NotSupportedCharacterOnlyNumberMessage");
            }
            MessageBox.Show(errorMessage, (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void PasskeyTextBlock_InputRejectedEvent(object sender, InputRejectedEventArgs e)
        {
            MessageBox.Show((string)Application.Current.FindResource("NotSupportedCharacterOnlyNumberMessage"), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion Events

        /// <summary>
        /// Result of one load, set only through the constructor: firmware information, firmware
        /// check status and settings. Settings are non-null only when the check returned Support;
        /// firmware information is null when the check produced none.
        /// </summary>
        private struct LoadBluetoothSettingResult
        {
            public Dictionary<string, string> FirmwareInformation { get; private set; }
            public BluetoothSettings BluetoothSettings { get; private set; }
            public CheckFirmwareInformationResult CheckFirmwareInformationResult { get; private set; }

            public LoadBluetoothSettingResult(Dictionary<string, string> firmwareInformation, CheckFirmwareInformationResult checkFirmwareInformationResult, BluetoothSettings bluetoothSettings) {
                this.FirmwareInformation = firmwareInformation;
                this.CheckFirmwareInformationResult = checkFirmwareInformationResult;
                this.BluetoothSettings = bluetoothSettings;
            }
        }
    }
}
