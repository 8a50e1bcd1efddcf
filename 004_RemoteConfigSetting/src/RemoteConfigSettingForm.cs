/*
 * Reads and switches one on/off remote-setting on a printer whose port name, port settings and
 * timeout come from the command line. The constructor parses those arguments and builds a
 * StarIOWrapper and a Communication object over them. OnLoad then calls CheckSupportVersion, which
 * reads the model and firmware and sets the IsUse flags, and then Login, which reads the current
 * value through one of two worker routines: a password state machine over Communication, or the
 * StarConfigType use cases. The store button sends the radio-button choice back through the
 * matching path. Workers reach the UI only through Invoke, and they share State, LogInPassword,
 * DeviceName and the IsUse flags with the form.
 */
using MivaDex.Helpers.MsgBox;
using MivaDex.Helpers.ProgressDisplay;
using MivaDex.Helpers.Threading;
using static MivaDex.StarConfigurationFormatHelpers.StarConfigurationFormatData.PasswordProtectedSettings;
using MivaDex.StarIO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using static RemoteConfigSetting.Properties.Resources;

namespace RemoteConfigSetting
{
    public partial class RemoteConfigSettingForm : Form
    {
        private IPort port;
        private string portName = string.Empty;
        private string portSettings = string.Empty;
        /// <summary>
        /// The constructor overwrites this with the integer at command-line index 6 before the
        /// wrapper is built.
        /// </summary>
        private int timeout = 5000;
        /// <summary>
        /// Holds the password last typed or set during login. It survives a reload, so
        /// LoginStarConfig reuses it without asking again until the printer rejects it, and
        /// StoreSettingsStarConfig sends it with the new setting.
        /// </summary>
        private string LogInPassword { get; set; }
        private StarIOWrapper StarIOWrapper { get; }
        private Communication Communication { get; }
        /// <summary>
        /// Set by IsSupportedFwVersion. DoLoginProcessAsync can also force it to true when the SMCS
        /// read fails. It decides whether the state machine skips login, which read gives the
        /// enabled flag, and what CreateApplyCommands builds.
        /// </summary>
        private bool IsUseRemoteConfigCommand { get; set; }
        /// <summary>
        /// Only IsSupportedFwVersion sets this, to true and only for mC-Label2, and nothing resets
        /// it. When true, Login and the store button use the StarConfigType use cases instead of
        /// Communication.
        /// </summary>
        private bool IsUseStarConfiguration { get; set; }

        private IMsgBoxProvider msgBoxProvider;
        /// <summary>
        /// The worker in StoreSettings fills this inside an Invoke delegate and reads it right
        /// after. Invoke waits for the delegate to finish, so the worker sees the new array.
        /// </summary>
        private byte[] commadns;
        /// <summary>
        /// DoLoginProcessAsync walks through these states. LoginStarConfig sets only COMPLETED,
        /// CANCEL or FAILURE, so OnLoad can judge both login paths by the same final value.
        /// </summary>
        private enum LOGIN_PROCEES_STATE
        {
            NOT_OPENED,
            NOT_LONGINED,
            DO_LOGIN,
            CHECK_FW_VER,
            CHECK_LOGIN_INFO,
            CHECK_PASSWORD_INFO,
            UPDATE_LOGIN_PASSWORD,
            CHECK_LOGIN_INPUT_BOX,
            COMPLETED,
            NOT_SUPPORTED_FW_VER,
            FAILURE,
            CANCEL,
        }

        //ログイン処理はボタン操作のときと初期化時に行う。
        //けれどボタン操作ときの処理も初期化時の処理も同じ。
        //状態の保持がないと不要な処理を実施する。
        private LOGIN_PROCEES_STATE State { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so this holds the UI culture from
        /// before SelectUILanguage changes it.
        /// </summary>
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        /// <summary>
        /// These three use cases serve only the star-configuration path: reading in
        /// LoginStarConfig, writing in StoreSettingsStarConfig, and the password change in
        /// LoginStarConfig.
        /// </summary>
        RemoteConfigSetting.StarConfigType.GetSmcsSettingUseCase getSmcsSettingUseCase = new RemoteConfigSetting.StarConfigType.GetSmcsSettingUseCase();
        RemoteConfigSetting.StarConfigType.SetSmcsSettingUseCase setSmcsSettingUseCase = new RemoteConfigSetting.StarConfigType.SetSmcsSettingUseCase();
        RemoteConfigSetting.StarConfigType.UpdatePasswordUseCase updatePasswordUseCase = new RemoteConfigSetting.StarConfigType.UpdatePasswordUseCase();
        /// <summary>
        /// LoginStarConfig copies this from the printer's settings, and StoreSettingsStarConfig
        /// sends it back.
        /// </summary>
        string DeviceName = "";
        public RemoteConfigSettingForm()
        {
            // This must run before InitializeComponent. ApplyResources there picks the localized
            // text and layout by the UI culture in effect at that moment.
            SelectUILanguage();
            InitializeComponent();
            string[] CommandLine = new string[] { };
            CommandLine = System.Environment.GetCommandLineArgs();
            msgBoxProvider = MivaDex.Helpers.MsgBox.Factory.I.New_MsgBoxProvider();
            IntPtr MainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            Control MainWindowControl = Control.FromHandle(MainWindowHandle);
            try
            {
                // GetCommandLineArgs puts the program path at index 0, so exactly seven entries
                // are needed. Only indices 2, 4 and 6 are read. A non-numeric timeout makes
                // int.Parse throw, which lands in the general catch and shows that exception's own
                // message.
                if (CommandLine.Length != 7) { throw new Exception("Invalid parameter"); }
                portName = CommandLine[2];
                portSettings = CommandLine[4];
                timeout = int.Parse(CommandLine[6]);
                CurrentConnectionName.Text = portName;

                // Every later port use opens through this wrapper and closes it in a finally or on
                // a final state. Communication sends its traffic through the same wrapper.
                StarIOWrapper = new StarIOWrapper(portName, portSettings, timeout);
                Communication = new Communication(StarIOWrapper);
            }
            catch (MivaDex.StarIO.PortException)
            {
                msgBoxProvider.Show(MainWindowControl, Properties.Resources.String_PortException, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
            }
            catch (Exception ex)
            {
                // On any failure here StarIOWrapper and Communication stay null and the form asks
                // to close itself.
                msgBoxProvider.Show(MainWindowControl, ex.Message, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                Close();
            }
        }
        /// <summary>
        /// The order matters: CheckSupportVersion sets the IsUse flags that Login reads to choose
        /// its worker. State keeps its default NOT_OPENED until a login routine changes it, so any
        /// result other than COMPLETED, including CANCEL and FAILURE, closes the form.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                CheckSupportVersion();
                Login();
                if (State != LOGIN_PROCEES_STATE.COMPLETED) { Close(); }
            }
            catch (Exception ex)
            {
                msgBoxProvider.Show(this, ex.Message, String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Close();
            }
        }
        private void Login()
        {
            // A marquee display is used because login takes an unknown number of round trips and
            // prompts.
            IProgressDisplay progressDisplay = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
            progressDisplay.Title = Msg_SendingData_Message;
            progressDisplay.Size = new Size(200, 60);
            progressDisplay.Style = ProgressBarStyle.Marquee;
            progressDisplay.MarqueeAnimationSpeed = 20;
            if (IsUseStarConfiguration)
            {
                try
                {
                    // The worker gets the progress display as its thread argument and closes it
                    // itself when it finishes. Any exception from starting the thread is ignored
                    // here.
                    MivaDex.Helpers.Threading.Factory.I.New_Thread(LoginStarConfig).Start(progressDisplay);
                    progressDisplay.Show(this);
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    MivaDex.Helpers.Threading.Factory.I.New_Thread(DoLoginProcessAsync).Start(progressDisplay);
                    progressDisplay.Show(this);
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Returns true when the model is in both tables and its firmware reaches the low
        /// threshold. Along the way it sets the IsUse flags. Example: mC-Print3 with "3.1" passes
        /// 2.3 but not 3.5, so IsUseRemoteConfigCommand becomes true. With "3.5" it becomes false.
        /// With "2.0" the method returns false and leaves the flags unchanged.
        /// </summary>
        private bool IsSupportedFwVersion(Dictionary<string, string> firmware)
        {
            bool isSupprtedFwVersion = false;
            // low depoendency fw version
            Dictionary<string, float> lowDependencyFws = new Dictionary<string, float>() { { "TSP100IV", 1.0F }, { "TSP100IVSK", 1.0F }, { "mC-Print3", 2.3F }, { "mC-Print2", 2.3F }, { "mC-Label3", 1.0F }, {"mC-Label2",1.0F } };
            // Used only for models that are neither TSP100 nor mC-Label. It marks the version from
            // which the remote config command is no longer needed.
            Dictionary<string, float> highDependencyFws = new Dictionary<string, float>() { { "TSP100IV", 1.0F }, { "TSP100IVSK", 2.0F }, { "mC-Print3", 3.5F }, { "mC-Print2", 3.5F }, { "mC-Label3", 1.0F }, { "mC-Label2", 1.0F } };
            try
            {
                // A missing key, either in the firmware data or in the tables, throws
                // KeyNotFoundException. The outer catch turns that into false, so unknown models
                // count as unsupported.
                string ModelName = firmware["ModelName"];
                float lowFws = lowDependencyFws[ModelName];
                float highFws = highDependencyFws[ModelName];
                string FirmwareVersion = firmware["FirmwareVersion"];
                float currentFws = 0;
                try
                {
                    // InvariantCulture makes "." the decimal separator whatever the user's locale
                    // is.
                    currentFws = float.Parse(FirmwareVersion, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // A version that can't be parsed is treated as exactly the low threshold, so
                    // it passes the check below.
                    currentFws = lowFws;
                }
                // Support older versions
                if (currentFws >= lowFws)
                {
                    // ModelName is TSP100IV: Support older versions
                    if(ModelName.Contains("mC-Label2"))
                    {
                        IsUseStarConfiguration = true;
                        IsUseRemoteConfigCommand = false;
                    }
                    else if (ModelName.Contains("TSP100") || ModelName.Contains("mC-Label3"))
                    {
                        IsUseRemoteConfigCommand = false;
                    }
                    else
                    {
                        // ModelName is not TSP100IV: Not supprted older versions
                        if (currentFws >= highFws)
                        {
                            IsUseRemoteConfigCommand = false;
                        }
                        else
                        {
                            IsUseRemoteConfigCommand = true;
                        }
                    }
                    isSupprtedFwVersion = true;
                }
            }
            catch (Exception) { }
            return isSupprtedFwVersion;
        }
        private void CheckSupportVersion()
        {
            try
            {
                // GetPort returning false becomes a PortException, which the catch below turns
                // into the port error message.
                if (!StarIOWrapper.GetPort()) { throw new PortException(Properties.Resources.String_PortException); }
                Dictionary<string, string> data = new Dictionary<string, string>();
                data = StarIOWrapper.GetFirmwareVersion();
                if (!IsSupportedFwVersion(data)) { throw new Exception(Properties.Resources.String_FirmwareDependency_Warning); }
            }
            // プリンタポートを開けなかった
            catch (PortException)
            {
                // Both catches rethrow a plain Exception that carries only the message, and OnLoad
                // shows that message. The finally closes the port on success and on failure.
                throw new Exception(Properties.Resources.String_PortException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                StarIOWrapper.Close();
            }
        }
        /// <summary>
        /// Setting Checked on one radio button clears the other one in the same group box, so only
        /// the chosen button is set. Callers on a worker thread go through Invoke.
        /// </summary>
        private void UpdateUI(bool isEnable)
        {
            if (Enable_radioButton.InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {
                    if (isEnable) { Enable_radioButton.Checked = true; } else { Disable_radioButton.Checked = true; }
                }));
            }
            else
            {
                if (isEnable) { Enable_radioButton.Checked = true; } else { Disable_radioButton.Checked = true; }
            }
        }
        private void ReloadSettings_btn_Click(object sender, EventArgs e)
        {
            // A reload runs the same login routine as OnLoad. The DoLoginProcessAsync path starts
            // again from NOT_OPENED, and the star-configuration path reuses the stored password.
            ReloadSettings();
        }
        private void StoreSettings_btn_Click(object sender, EventArgs e)
        {
            IProgressDisplay progressDisplay = MivaDex.Helpers.ProgressDisplay.Factory.I.New_ProgressDisplay();
            progressDisplay.Title = Msg_SendingData_Message;
            progressDisplay.Size = new Size(200, 60);
            progressDisplay.Style = ProgressBarStyle.Marquee;
            progressDisplay.MarqueeAnimationSpeed = 20;
            // The path chosen at load decides the worker, the same way Login chooses.
            if (IsUseStarConfiguration)
            {
                MivaDex.Helpers.Threading.Factory.I.New_Thread(StoreSettingsStarConfig).Start(progressDisplay);
                progressDisplay.Show();
            }
            else
            {
                MivaDex.Helpers.Threading.Factory.I.New_Thread(StoreSettings).Start(progressDisplay);
                progressDisplay.Show();
            }
        }
        private void ReloadSettings()
        {
            IntPtr MainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            Control MainWindowControl = Control.FromHandle(MainWindowHandle);
            try
            {
                // Login only starts the worker and returns. The catch shows the port error, on the
                // UI thread if this runs elsewhere.
                Login();
            }
            catch (Exception )
            {
                if (this.InvokeRequired)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        msgBoxProvider.Show(MainWindowControl, Properties.Resources.String_PortException, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }));
                }
                else
                {
                    msgBoxProvider.Show(MainWindowControl, Properties.Resources.String_PortException, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            finally
            {
                StarIOWrapper.Close();
            }
        }
        /// <summary>
        /// Opens the port, builds the apply commands from the radio choice, writes them, and awaits
        /// WaitHardwareRest with 30000 before reporting success. Every outcome closes the progress
        /// display, and the finally closes the port.
        /// </summary>
        private async void StoreSettings(object parameter)
        {
            IProgressDisplay progressDisplay = (IProgressDisplay)parameter;
            IntPtr MainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            Control MainWindowControl = Control.FromHandle(MainWindowHandle);
            try
            {
                if (!StarIOWrapper.GetPort()) { throw new Exception(Properties.Resources.String_PortException); }
                // The radio button is read through Invoke because this method runs on the worker
                // thread. IsUseRemoteConfigCommand, as last set by load or login, picks the
                // command form.
                Invoke(new MethodInvoker(() =>
                {
                    commadns = Communication.CreateApplyCommands(IsUseRemoteConfigCommand, Enable_radioButton.Checked);
                }));
                uint SendSize = 0;
                // WritePort reports through SendSize how many bytes went out. A short write, for
                // example 10 of 12, counts as a send failure.
                StarIOWrapper.WritePort(commadns, ref SendSize);
                if (SendSize != commadns.Length) { throw new Exception(Properties.Resources.String_PrinterDataSend_Failed); }

                // Success is shown only after this wait finishes, and the progress display closes
                // first so the message isn't behind it.
                await Communication.WaitHardwareRest(30000);
                progressDisplay.Close();
                Invoke(new MethodInvoker(() =>
                {
                    msgBoxProvider.Show(MainWindowControl, Properties.Resources.Msg_StoreResult_Success_Message, Properties.Resources.Msg_StoreResult_Success_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }));
            }
            catch (PortException)
            {
                Invoke(new MethodInvoker(() =>
                {
                    msgBoxProvider.Show(MainWindowControl, Properties.Resources.String_PortException, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }));
                progressDisplay.Close();
            }
            catch (Exception ex)
            {
                Invoke(new MethodInvoker(() =>
                {
                    msgBoxProvider.Show(MainWindowControl, ex.Message, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }));
                progressDisplay.Close();
            }
            finally
            {
                StarIOWrapper.Close();
            }
        }
        /// <summary>
        /// Sends the radio choice through SetSmcsSettingUseCase, together with the DeviceName and
        /// LogInPassword captured by LoginStarConfig, so that login must have completed first. Any
        /// failure shows the port error message.
        /// </summary>
        private async void StoreSettingsStarConfig(object parameter)
        {
            IntPtr MainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            Control MainWindowControl = Control.FromHandle(MainWindowHandle);
            IProgressDisplay progressDisplay = (IProgressDisplay)parameter;
            bool IsSmcsEnabled = false;
            // The radio button is read on the UI thread because this runs as a worker.
            Invoke(new MethodInvoker(() =>
            {
                IsSmcsEnabled = Enable_radioButton.Checked;
            }));

            RemoteConfigSetting.StarConfigType.SmcsParameter smcsParameter = new RemoteConfigSetting.StarConfigType.SmcsParameter();
            smcsParameter.DeviceName = DeviceName;
            smcsParameter.IsSmcsEnabled = IsSmcsEnabled;
            smcsParameter.webConfigurationPassword = LogInPassword;
            try
            {
                await setSmcsSettingUseCase.Execute(portName, smcsParameter);
                progressDisplay.Close();
                Invoke(new MethodInvoker(() =>
                {
                    msgBoxProvider.Show(MainWindowControl, Properties.Resources.Msg_StoreResult_Success_Message, Properties.Resources.Msg_StoreResult_Success_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }));
            }
            catch
            {
                Invoke(new MethodInvoker(() =>
                {
                    msgBoxProvider.Show(MainWindowControl, Properties.Resources.String_PortException, Properties.Resources.String_MessageBoxCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }));
                progressDisplay.Close();
            }
        }
        /// <summary>
        /// Reads PrimaryLanguageId from HKEY_CURRENT_USER and applies it both to the thread's UI
        /// culture and to Resources.Culture. The second makes the resource properties use that
        /// language whatever thread reads them.
        /// </summary>
        private void SelectUILanguage()
        {
            try
            {
                string RegistryLocalPath;
                // Get the current executable file name without extension because Windows Registry path is depends on the executable file name. <brand name>.Handler generated the registry <brand name>HandlerLocalHandler.
                if (Definitions.IsLegacy)
                {
                    RegistryLocalPath = @"SOFTWARE\MivaDex\PrinterUtility\LocalHandler";
                }
                else
                {
                    RegistryLocalPath = @"SOFTWARE\MivaDex\" + Definitions.PathBrandName + @"\PrinterUtility\LocalHandler";
                }
                string RegistryKeyValue = "PrimaryLanguageId";
                // OpenSubKey returns null when the key is missing. The next line then throws, and
                // the empty catch keeps the current culture. An invalid language id is handled the
                // same way.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryLocalPath);
                string primaryLanguageId = (string)rk.GetValue(RegistryKeyValue);
                rk.Close();
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(primaryLanguageId, true);

                Properties.Resources.Culture = new CultureInfo(primaryLanguageId, true);
            }
            catch
            { }
        }
        /// <summary>
        /// A state machine that runs until COMPLETED, FAILURE or CANCEL. Normal trace: NOT_OPENED,
        /// NOT_LONGINED, CHECK_FW_VER, CHECK_LOGIN_INFO. If the printer is logged in, it goes to
        /// CHECK_PASSWORD_INFO and then COMPLETED, or to UPDATE_LOGIN_PASSWORD. If not, it asks for
        /// the password and goes to DO_LOGIN and back to CHECK_FW_VER. It may run off the UI
        /// thread, so dialogs and UpdateUI marshal through Invoke.
        /// </summary>
        private async void DoLoginProcessAsync(object parameter)
        {
            // These defaults apply to threads created afterwards. They use the culture captured
            // before SelectUILanguage ran.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(culture.Name);
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CreateSpecificCulture(culture.Name);

            IProgressDisplay progressDisplay = (IProgressDisplay)parameter;

            // Resetting State here makes every call, including a reload, start from opening the
            // port.
            State = LOGIN_PROCEES_STATE.NOT_OPENED;
            while (true)
            {
                try
                {
                    switch (State)
                    {
                        case LOGIN_PROCEES_STATE.NOT_OPENED:
                            StarIOWrapper.GetPort();
                            State = LOGIN_PROCEES_STATE.NOT_LONGINED;
                            // The remote config command path needs no login and jumps straight to
                            // reading the setting.
                            if (IsUseRemoteConfigCommand)
                            {
                                State = LOGIN_PROCEES_STATE.COMPLETED;
                            }
                            break;
                        case LOGIN_PROCEES_STATE.NOT_LONGINED:
                            State = LOGIN_PROCEES_STATE.CHECK_FW_VER;
                            break;
                        case LOGIN_PROCEES_STATE.CHECK_FW_VER:
                                // This step does no check. It only moves on to CHECK_LOGIN_INFO.
                                State = LOGIN_PROCEES_STATE.CHECK_LOGIN_INFO;
                            break;
                        case LOGIN_PROCEES_STATE.CHECK_LOGIN_INFO:
                            if (await Communication.IsLoggedInToPrinterAsync())
                            {
                                State = LOGIN_PROCEES_STATE.CHECK_PASSWORD_INFO;
                            }
                            else
                            {
                                State = LOGIN_PROCEES_STATE.CHECK_LOGIN_INPUT_BOX;
                            }
                            break;
                        case LOGIN_PROCEES_STATE.CHECK_LOGIN_INPUT_BOX:
                            string InputPassword;
                            // Cancel ends the loop with CANCEL. OK keeps the typed text for
                            // DO_LOGIN and later use.
                            if (ShowInputMessageBox(this, Properties.Resources.String_Input_login_password, Properties.Resources.String_Information_Title, MessageBoxButtons.OKCancel, out InputPassword) == DialogResult.OK)
                            {
                                LogInPassword = InputPassword;
                                State = LOGIN_PROCEES_STATE.DO_LOGIN;
                            }
                            else
                            {
                                State = LOGIN_PROCEES_STATE.CANCEL;
                            }
                            break;
                        case LOGIN_PROCEES_STATE.DO_LOGIN:
                            // After the login attempt the machine goes back through CHECK_FW_VER
                            // to CHECK_LOGIN_INFO. A wrong password therefore leads to the prompt
                            // again, until the user enters one that works or cancels.
                            Communication.LongInToPrinter(LogInPassword);
                            State = LOGIN_PROCEES_STATE.CHECK_FW_VER;
                            break;
                        case LOGIN_PROCEES_STATE.CHECK_PASSWORD_INFO:
                            // If the login password has already been changed, login is complete.
                            // If not, the user must set a new one first.
                            if (await Communication.IsChanedLogInPasswordAsync())
                            {
                                State = LOGIN_PROCEES_STATE.COMPLETED;
                            }
                            else
                            {
                                State = LOGIN_PROCEES_STATE.UPDATE_LOGIN_PASSWORD;
                            }
                            break;
                        case LOGIN_PROCEES_STATE.UPDATE_LOGIN_PASSWORD:
                            string NewPassword;
                            if (ShowInputPasswordMessageBox(this, out NewPassword) == DialogResult.OK)
                            {
                                LogInPassword = NewPassword;
                                Communication.SetNewLogInPassword(LogInPassword);
                                Communication.SaveNetworkParameter();
                                // After the new password is saved, the routine awaits
                                // WaitHardwareRest with 30000 and restarts at NOT_OPENED to log in
                                // again.
                                await Communication.WaitHardwareRest(30000);
                                State = LOGIN_PROCEES_STATE.NOT_OPENED;
                            }
                            else
                            {
                                State = LOGIN_PROCEES_STATE.CANCEL;
                            }
                            break;
                    }
                    // In the COMPLETED state the routine reads the current flag, shows it, closes
                    // the port and leaves the loop. If a read here throws, the catch below turns
                    // it into FAILURE.
                    if (State == LOGIN_PROCEES_STATE.COMPLETED)
                    {
                        bool isSMCSEnable = false;
                        if (IsUseRemoteConfigCommand)
                        {
                            isSMCSEnable = await Communication.IsRemoteConfigEnablAsync();
                        }
                        else
                        {
                            try
                            {
                                isSMCSEnable = await Communication.IsSMCSEnablAsync();
                            }
                            catch (Exception )
                            {
                                // If the SMCS read fails, the routine falls back to the remote
                                // config command. The flag stays true, so later stores also build
                                // remote config commands.
                                IsUseRemoteConfigCommand = true;
                                isSMCSEnable = await Communication.IsRemoteConfigEnablAsync();
                            }
                        }
                        UpdateUI(isSMCSEnable);
                        StarIOWrapper.Close();
                        break;
                    }
                    if (State == LOGIN_PROCEES_STATE.FAILURE)
                    {
                        StarIOWrapper.Close();
                        // The port is closed before the message, so the printer is free while the
                        // box is open.
                        ShowMessageBox(this, Properties.Resources.String_PortException, Properties.Resources.String_Failure_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    }
                    if (State == LOGIN_PROCEES_STATE.CANCEL)
                    {
                        StarIOWrapper.Close();
                        break;
                    }
                }
                catch (Exception)
                {
                    // Any exception sets FAILURE. The next pass has no case for it in the switch,
                    // so the FAILURE block shows the error and ends the loop.
                    State = LOGIN_PROCEES_STATE.FAILURE;
                }
            }
            // All three exits from the loop end here, so the progress display closes once.
            progressDisplay.Close();
        }
        /// <summary>
        /// Gets the settings through GetSmcsSettingUseCase with the stored password, and asks for a
        /// password only when none is stored. It acts on CommunicationResult, and a continue causes
        /// another read. A completed read, a failure or a cancel ends the loop.
        /// </summary>
        private async void LoginStarConfig(object parameter)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CreateSpecificCulture(culture.Name);
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CreateSpecificCulture(culture.Name);

            IProgressDisplay progressDisplay = (IProgressDisplay)parameter;
            while (true)
            {
                string InputPassword;
                try
                {
                    if (string.IsNullOrEmpty(LogInPassword))
                    {
                        if (ShowInputMessageBox(this, Properties.Resources.String_Input_login_password, Properties.Resources.String_Information_Title, MessageBoxButtons.OKCancel, out InputPassword) == DialogResult.OK)
                        {
                            LogInPassword = InputPassword;
                        }
                        else
                        {
                            progressDisplay.Close();
                            State = LOGIN_PROCEES_STATE.CANCEL;
                            break;
                        }
                    }
                    // The device name is taken from every read, including failed ones, so a later
                    // store or password update has the latest value.
                    RemoteConfigSetting.StarConfigType.SmcsParameter smcsParameter = await getSmcsSettingUseCase.Execute(portName, LogInPassword);
                    DeviceName = smcsParameter.DeviceName;
                    switch(smcsParameter.CommunicationResult)
                    {
                        case CommunicationResult.EchoFailure:
                            // Clearing the password makes the next pass ask for it again.
                            LogInPassword = "";
                            continue;
                        // The user must set a new password. After the update the loop reads again
                        // with the new password. If the update throws, the loop reads again with
                        // the old password, which ends up back here.
                        case CommunicationResult.LoginRequired:
                            string newPassword;
                            if (ShowInputPasswordMessageBox(this, out newPassword) == DialogResult.OK)
                            {
                                RemoteConfigSetting.StarConfigType.SmcsParameter param = new RemoteConfigSetting.StarConfigType.SmcsParameter();
                                param.DeviceName = smcsParameter.DeviceName;
                                param.webConfigurationPassword = LogInPassword;
                                param.newWebConfigurationPassword = newPassword;
                                try
                                {
                                    await updatePasswordUseCase.Execute(portName, param);
                                    LogInPassword = newPassword;
                                    // The next pass reads the settings again with the new password.
                                    continue;
                                }
                                catch
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                State = LOGIN_PROCEES_STATE.CANCEL;
                                progressDisplay.Close();
                                return;
                            }
                        // Failure ends the routine with the error message. Any result not listed
                        // falls through to COMPLETED.
                        case CommunicationResult.Failure:
                            progressDisplay.Close();
                            State = LOGIN_PROCEES_STATE.FAILURE;
                            ShowMessageBox(this, Properties.Resources.String_PortException, Properties.Resources.String_Failure_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                    }
                    State = LOGIN_PROCEES_STATE.COMPLETED;
                    progressDisplay.Close();
                    // The comparison with true means only a true value checks the Enable button.
                    UpdateUI(smcsParameter.IsSmcsEnabled == true); 
                }
                catch
                {
                    progressDisplay.Close();
                    State = LOGIN_PROCEES_STATE.FAILURE;
                    ShowMessageBox(this, Properties.Resources.String_PortException, Properties.Resources.String_Failure_Title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                // This loop runs again only through a continue in the switch.
                break;
            }
        }   
        /// <summary>
        /// Shows the password input box on the UI thread, through Invoke when needed. The result
        /// and the text come back through captured locals. If the delegate never set them, the
        /// defaults would be OK and an empty string.
        /// </summary>
        private DialogResult ShowInputMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, out string response)
        {
            DialogResult result = DialogResult.OK;
            string inputContent = string.Empty;

            MethodInvoker messageBoxShow = new MethodInvoker(() =>
            {
                IInputBoxProvider inputBoxProvider = Factory.I.New_InputBoxProvider();
                result = inputBoxProvider.ShowInputBox(owner, text, caption, "public", false, buttons, out inputContent);
            });

            if (this.InvokeRequired) { Invoke(messageBoxShow); }
            else { messageBoxShow(); }
            response = inputContent;
            return result;
        }
        /// <summary>
        /// Works like ShowInputMessageBox but shows the provider's new-password box.
        /// </summary>
        private DialogResult ShowInputPasswordMessageBox(IWin32Window owner, out string newPassword)
        {
            DialogResult result = DialogResult.OK;
            string inputContent = string.Empty;

            MethodInvoker messageBoxShow = new MethodInvoker(() =>
            {
                IInputBoxProvider inputBoxProvider = Factory.I.New_InputBoxProvider();
                result = inputBoxProvider.ShowInputPasswordBox(owner, out inputContent);
            });

            if (this.InvokeRequired) { Invoke(messageBoxShow); }
            else { messageBoxShow(); }
            newPassword = inputContent;
            return result;
        }
        /// <summary>
        /// Shows a message box on the UI thread through Invoke when needed and returns the button
        /// the user chose.
        /// </summary>
        private DialogResult ShowMessageBox(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            DialogResult result = DialogResult.OK;

            MethodInvoker messageBoxShow = new MethodInvoker(() =>
            {
                result = MivaDex.Helpers.MsgBox.Factory.I.New_MsgBoxProvider().Show(text, caption, buttons, icon);
            });

            if (this.InvokeRequired) { Invoke(messageBoxShow); }
            else { messageBoxShow(); }
            return result;
        }
    }
}
