using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Documents;
using WirelessLANUnitUtility.Properties;
using Newtonsoft.Json.Linq;

namespace WirelessLANUnitUtility
{
    class McwConfigurationManager
    {
        /// <summary>
        /// EasySetup accepts only a target access point whose SSID starts with this prefix, and
        /// rejects a destination SSID that starts with it; both checks are case-sensitive prefix
        /// tests.
        /// </summary>
        private const string STARWLAN_SSID_PREFIX = @"StarWLAN-";

        /// <summary>
        /// EasySetupWithProgressBar fills the first five of these. TargetIPAddress must be set by
        /// the caller before the login-check, apply, reset or status methods run, because each of
        /// those builds its McwWebApiExecutor from it.
        /// </summary>
        private string connectedSSID = "";
        private string destinationSSID = "";
        private string destinationSSIDPassword = "";
        private string targetAccessPoint = "";
        private string networkAdapterName = "";
        private string targetIPAddress = "";

        /// <summary>
        /// Replaced on every *WithProgressBar call, so it only ever refers to the most recent
        /// window.
        /// </summary>
        private ProgressBarWindow progressBarWindow;

        /// <summary>
        /// A shared step-result flag, written by the easy setup steps and by GetStatusProc;
        /// EasySetup reads it right after each step, so its value only describes the step that last
        /// wrote it.
        /// </summary>
        private bool isProccessSuccessful;
        /// <summary>
        /// Set only by GetMcwPortInfoProc when exactly one unit is found; SearchInitialNetworkProc
        /// compares against it, so discovery must succeed before rediscovery runs.
        /// </summary>
        private PhysicalAddress mcwMacAddress;
        /// <summary>
        /// Input to ApplySettingsProc, output of GetStatusProc, and replaced by SetDefault; all
        /// three share this one reference.
        /// </summary>
        private McwInfo mcwInfo;

        public McwConfigurationManager()
        {
            // Do nothing.
        }

        public string ConnectedSSID
        {
            get
            {
                return connectedSSID;
            }
            set
            {
                connectedSSID = value;
            }
        }

        public string DestinationSSID
        {
            get
            {
                return destinationSSID;
            }
            set
            {
                destinationSSID = value;
            }
        }

        public string DestinationSSIDPassword
        {
            get
            {
                return destinationSSIDPassword;
            }
            set
            {
                destinationSSIDPassword = value;
            }
        }

        public string TargetAccessPoint
        {
            get
            {
                return targetAccessPoint;
            }
            set
            {
                targetAccessPoint = value;
            }
        }

        public string NetworkAdapterName
        {
            get
            {
                return networkAdapterName;
            }
            set
            {
                networkAdapterName = value;
            }
        }

        public string TargetIPAddress
        {
            get
            {
                return targetIPAddress;
            }
            set
            {
                targetIPAddress = value;
            }
        }

        /// <summary>
        /// These flags are written by the workers and read by the caller after ShowDialog returns;
        /// IsCompletedFactoryReset turns true only after SetDefault succeeded and the 5-second wait
        /// ended.
        /// </summary>
        public bool IsCompletedFactoryReset
        {
            get;
            set;
        }

        /// <summary>
        /// On any easy setup error both IsCompleteEasySetup and IsBackTopPage are set false; on
        /// success IsBackTopPage is true only when the user declines to start the printer utility.
        /// </summary>
        public bool IsCompleteEasySetup
        {
            get;
            set;
        }

        public bool IsCompleteApply
        {
            get;
            set;
        }

        public bool IsBackTopPage
        {
            get;
            set;
        }

        /// <summary>
        /// True only when both the login and the logout that follows returned Success in the last
        /// CanLogin run.
        /// </summary>
        public bool CanLoninged
        {
            get;
            set;
        }

        public void CanLoginWithProgressBar()
        {
            progressBarWindow = new ProgressBarWindow(Resources.String_ProgressBar_Communication_Title,
                                                      CanLogin);
            progressBarWindow.ShowDialog();
        }

        /// <summary>
        /// The flag is cleared first so a true result from an earlier run cannot survive a failure.
        /// Every non-Success response is turned into an exception, so one catch handles both API
        /// errors and thrown errors.
        /// </summary>
        private void CanLogin()
        {
            CanLoninged = false;
            McwWebApiExecutor executor = new McwWebApiExecutor(TargetIPAddress);

            try
            {
                if (executor.Login() != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                if (executor.Logout() != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                CanLoninged = true;
            }
            catch (Exception)
            {
                CanLoninged = false;
            }
        }

        /// <summary>
        /// Stores the settings for ApplySettingsProc to read; the call blocks until the progress
        /// window closes, and IsCompleteApply then reports the outcome.
        /// </summary>
        public void ApplySettingsWithProgressBar(McwInfo _mcwInfo)
        {
            mcwInfo = _mcwInfo;
            progressBarWindow = new ProgressBarWindow(Resources.String_ProgressBar_ApplyingSetting_Title,
                                                      ApplySettingsProc);
            progressBarWindow.ShowDialog();
        }

        /// <summary>
        /// Logs in, then writes either the infrastructure-mode settings (DHCP or a static address,
        /// then optionally the uplink) or the AP-mode settings (DHCP, then downlink), calls
        /// Apply(true) and logs out. Each step turns a non-Success response into an exception
        /// carrying a resource message, and the outer catch shows the message to the user.
        /// </summary>
        private void ApplySettingsProc()
        {
            IsCompleteApply = false;
            // Records that a session exists, so the outer catch only tries to log out when login
            // has succeeded.
            bool loginResult = false;
            McwWebApiExecutor mcwWebApiExecutor = new McwWebApiExecutor(TargetIPAddress);
            McwWebApiExecutor.McwWebApiResponce result = McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultUnexpedtedError;

            try
            {
                try
                {
                    // Login
                    result = mcwWebApiExecutor.Login();

                    if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                    {
                        throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                    }
                }
                catch (Exception)
                {
                    // This catch replaces whatever was thrown, including network exceptions, with
                    // the generic failure message.
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                loginResult = true;

                if (mcwInfo.UserSelectedInfrastructureModeType)
                {
                    // With DHCP checked, the fixed literal addresses are sent. The static branch
                    // sends the user's address, mask, gateway and DNS instead, and keeps the same
                    // last two literals.
                    if (mcwInfo.EnableDHCPCheckBox)
                    {
                        try
                        {
                            // SetDHCP
                            result = mcwWebApiExecutor.SetDHCP(true, false, "192.168.10.1", "255.255.255.0", "192.168.10.1", "0.0.0.0", "192.168.10.2", "192.168.10.200");

                            if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                            {
                                throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                            }
                        }
                        catch (Exception)
                        {
                            throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                        }
                    }
                    else
                    {
                        try
                        {
                            result = mcwWebApiExecutor.SetDHCP(false, false, mcwInfo.IPAddress, mcwInfo.NetMask, mcwInfo.Gateway, mcwInfo.DNS, "192.168.10.2", "192.168.10.200");

                            if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                            {
                                if (result == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                                {
                                    throw new Exception(Resources.String_Format_Error_Static_Address, new Exception(Resources.String_Format_Error_Static_Address));
                                }
                                else
                                {
                                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Passing InnerException on is what lets a specific message reach the
                            // user. Example: SetDHCP returns
                            // WirelessBridgeApiResultRequestFormatError → the inner exception
                            // holds the static-address format text → the outer catch displays it.
                            // For any other failure InnerException is null, so the generic message
                            // is shown.
                            throw new Exception(Resources.String_Failed_To_Advenced_Settings, exception.InnerException);
                        }
                    }

                    string ssid = mcwInfo.SSID_Infrastructure;
                    string password = mcwInfo.Password_Infrastructure;

                    // The uplink SSID and password are sent only when the change-connection box is
                    // checked; otherwise Apply runs with just the address settings.
                    if (mcwInfo.EnableChangeConnectionCheckBox)
                    {
                        try
                        {
                            // SetUplink
                            result = mcwWebApiExecutor.SetUplink(ssid, password, true, 3000);

                            if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                            {
                                if (result == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                                {
                                    throw new Exception(Resources.String_Format_Error_Static_Address, new Exception(Resources.String_Format_Error_SSID_Password));
                                }
                                else
                                {
                                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Every failure in this block, including the format error built above,
                            // leaves with the generic message and no inner exception.
                            throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                        }
                    }
                }
                else
                {
                    // The AP-mode DHCP call differs from the infrastructure-mode DHCP call only in
                    // its second argument being true.
                    try
                    {
                        result = mcwWebApiExecutor.SetDHCP(true, true, "192.168.10.1", "255.255.255.0", "192.168.10.1", "0.0.0.0", "192.168.10.2", "192.168.10.200");
                        if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                        {
                            throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                    }

                    try
                    {
                        // Set Downlink
                        result = mcwWebApiExecutor.SetDownlink(mcwInfo.Band, mcwInfo.SSID_ApMode, mcwInfo.Channel, mcwInfo.Bandwidth, mcwInfo.Encrypt, mcwInfo.Wep, mcwInfo.WepKeyType, mcwInfo.Cipher, mcwInfo.Password_ApMode);

                        if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                        {
                            if (result == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                            {
                                throw new Exception(Resources.String_Format_Error_SSID_Password, new Exception(Resources.String_Format_Error_SSID_Password));
                            }
                            else
                            {
                                throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                            }
                        }
                    }
                    catch (Exception fx)
                    {
                        // Rethrows with the message only. For a format error that message is
                        // already the SSID/password text, so the user still sees it without an
                        // inner exception.
                        throw new Exception(fx.Message);
                    }
                }

                // The settings above take effect only through this Apply call. Because loginResult
                // is already true, a failure here still leads to a logout in the outer catch.
                try
                {
                    // Apply
                    result = mcwWebApiExecutor.Apply(true);
                    if (result != McwWebApiExecutor.McwWebApiResponce.Success)
                    {
                        throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                    }
                }
                catch (Exception)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                // The logout response is not checked; only an exception thrown by the call counts
                // as a failure.
                try
                {
                    // logout
                    result = mcwWebApiExecutor.Logout();
                }
                catch (Exception)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                MessageBox.Show(Resources.String_Apply_Success, Resources.String_MessageBoxCaption_Success, MessageBoxButton.OK, MessageBoxImage.Information);
                IsCompleteApply = true;
            }
            catch (Exception exception)
            {
                // Prefers the inner message, because the specific format texts travel as
                // InnerException while the outer message is usually the generic failure text.
                string message = exception.Message;

                if (exception.InnerException != null)
                {
                    message = exception.InnerException.Message;
                }

                // A logout is tried after any failure that follows a successful login, including a
                // failed Apply.
                if (loginResult)
                {
                    try
                    {
                        result = mcwWebApiExecutor.Logout();
                    }
                    catch (Exception)
                    {
                        // The error message below is shown whether or not the logout succeeds.
                    }
                }

                MessageBox.Show(message, Resources.String_MessageBoxCaption_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void SetFactoryDefaultWithProgressBar()
        {
            progressBarWindow = new ProgressBarWindow(Resources.String_ProgressBar_ApplyingSetting_Title,
                                                      SetFactoryDefaultProc);
            progressBarWindow.ShowDialog();
        }

        /// <summary>
        /// Runs Login, then GetStatus (its result must be Success), then SetDefault. Any
        /// non-Success response throws into the catch, which shows the generic failure message and
        /// leaves IsCompletedFactoryReset false. The logout result is ignored, and the 5-second
        /// sleep runs before the flag is set and the success message is shown.
        /// </summary>
        private void SetFactoryDefaultProc()
        {
            IsCompletedFactoryReset = false;
            McwWebApiExecutor mcwWebApiExecutor = new McwWebApiExecutor(TargetIPAddress);

            try
            {
                if (mcwWebApiExecutor.Login() != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                // GetStatus returns a dynamic object; its result member is cast to the response
                // enum so it can be compared.
                dynamic status = mcwWebApiExecutor.GetStatus();

                if ((McwWebApiExecutor.McwWebApiResponce)status.result != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                if (mcwWebApiExecutor.SetDefault() != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                mcwWebApiExecutor.Logout();
                Thread.Sleep(5000);
                IsCompletedFactoryReset = true;
                MessageBox.Show(Resources.String_FactoryReset_Success, Resources.String_MessageBoxCaption_Success, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.String_Failed_To_Advenced_Settings,
                        Resources.String_MessageBoxCaption_Error,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// The assignment expression returns the new object, so the caller and the manager share
        /// the same fresh McwInfo instance.
        /// </summary>
        public McwInfo SetDefault()
        {
            return mcwInfo = new McwInfo();
        }

        /// <summary>
        /// Returns mcwInfo after the window closes; if GetStatusProc failed, this is the object it
        /// created at its start, possibly partly filled.
        /// </summary>
        public McwInfo GetStatusWithProgressBar()
        {
            progressBarWindow = new ProgressBarWindow(Resources.String_ProgressBar_Communication_Title, GetStatusProc);
            progressBarWindow.ShowDialog();
            return mcwInfo;
        }

        private void GetStatusProc()
        {
            // Created before the try, so the caller gets a non-null object even when login fails.
            mcwInfo = new McwInfo();

            try
            {
                McwWebApiExecutor mcwWebApiExecutor;
                mcwWebApiExecutor = new McwWebApiExecutor(TargetIPAddress);

                if (mcwWebApiExecutor.Login() != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception();
                }

                // Each member is read with an explicit cast from the dynamic status. An exception
                // from a cast lands in the catch, and the fields set before it keep their values.
                dynamic status = mcwWebApiExecutor.GetStatus();

                if ((McwWebApiExecutor.McwWebApiResponce)status.result == McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    isProccessSuccessful = true;

                    // 固定値
                    mcwInfo.InfrastructureMode = (bool)status.infrastructure_mode;

                    // APモードのステータス情報
                    mcwInfo.Band = (bool)status.band;
                    mcwInfo.DHCP = (bool)status.dhcp_enable;
                    mcwInfo.Bandwidth = (int)status.bw;
                    mcwInfo.IPAddress = (string)status.ip;
                    mcwInfo.NetMask = (string)status.mask;
                    mcwInfo.Gateway = (string)status.gw;
                    mcwInfo.DNS = (string)status.dns;
                    mcwInfo.Channel = (int)status.channel;

                    // インフラモードのステータス情報
                    mcwInfo.CurrentBandwidth = (int)status.current_bw;
                    mcwInfo.CurrentIPAddress = (string)status.current_ip;
                    mcwInfo.CurrentSubNetMask = (string)status.current_mask;
                    mcwInfo.CurrentGateway = (string)status.current_gw;
                    mcwInfo.CurrentDNSServer = (string)status.current_dns;
                    mcwInfo.CurrentChannel = (int)status.current_channel;
                    mcwInfo.Region = (int)status.region;
                    mcwInfo.Version = (string)status.version;

                    // APモードのステータス情報
                    mcwInfo.Region = (int)status.region;

                    // dhcp_type is read only when DHCP is enabled; otherwise DHCP_Type keeps its
                    // default.
                    if (mcwInfo.DHCP)
                    {
                        mcwInfo.DHCP_Type = (bool)status.dhcp_type;
                    }

                    // The single ssid field goes to SSID_Infrastructure or to SSID_ApMode,
                    // depending on the reported mode. In infrastructure mode a null password
                    // becomes an empty string.
                    if (mcwInfo.InfrastructureMode)
                    {
                        mcwInfo.Signal = (int)status.signal;
                        mcwInfo.SSID_Infrastructure = (string)status.ssid;
                        mcwInfo.Password_Infrastructure = (status.password != null) ? (string)status.password : string.Empty;
                    }
                    else
                    {
                        mcwInfo.SSID_ApMode = (string)status.ssid;
                        mcwInfo.Encrypt = (int)status.encrypt;

                        // Encrypt picks the extra fields to read: 1 reads wep and wep_key_type, 2
                        // or 4 read cipher, and any non-zero value also reads the password.
                        // Example: encrypt 4 → Cipher and Password_ApMode are set and Wep is left
                        // alone; encrypt 0 → no key fields are read.
                        if (mcwInfo.Encrypt == 1)
                        {
                            mcwInfo.Wep = (int)status.wep;
                            mcwInfo.WepKeyType = (int)status.wep_key_type;
                        }
                        else if (mcwInfo.Encrypt == 2 || mcwInfo.Encrypt == 4)
                        {
                            mcwInfo.Cipher = (int)status.cipher;
                        }

                        if (mcwInfo.Encrypt != 0)
                        {
                            mcwInfo.Password_ApMode = (string)status.password;
                        }
                    }

                    // The logout happens only on the success path, and its response is not
                    // checked.
                    mcwWebApiExecutor.Logout();
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.String_Failed_To_Advenced_Settings,
                        Resources.String_MessageBoxCaption_Error,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// Blocks the calling thread for 10 seconds.
        /// </summary>
        public void Sleeptest()
        {
            Thread.Sleep(10000);
        }

        /// <summary>
        /// Stores the easy setup inputs and turns an empty password into null before it reaches
        /// SetUplink, then runs EasySetup under the progress window.
        /// </summary>
        public void EasySetupWithProgressBar(string _connectedSSID,
                                             string _destinationSSID,
                                             string _destinationSSIDPassword,
                                             string _targetAccessPoint,
                                             string _networkAdapterName)
        {
            ConnectedSSID = _connectedSSID;
            DestinationSSID = _destinationSSID;
            DestinationSSIDPassword = (string.IsNullOrEmpty(_destinationSSIDPassword)) ? null : _destinationSSIDPassword;
            TargetAccessPoint = _targetAccessPoint;
            NetworkAdapterName = _networkAdapterName;

            progressBarWindow = new ProgressBarWindow(Resources.String_ProgressBar_ApplyingSetting_Title, EasySetup);
            progressBarWindow.ShowDialog();
        }

        /// <summary>
        /// Runs in order: check the SSID prefixes, switch the PC's Wi-Fi to the unit, find exactly
        /// one unit and record its MAC, then send the uplink settings. When the PC's starting SSID
        /// equals the destination, it also reconnects and waits for the unit to appear there.
        /// Errors end in the catch, which clears both flags and shows the message unless it is
        /// empty.
        /// </summary>
        public void EasySetup()
        {
            try
            {
                // Both prefix checks throw the same message, so the user cannot tell which SSID
                // was rejected.
                if (!TargetAccessPoint.StartsWith(STARWLAN_SSID_PREFIX))
                {
                    throw new Exception(Resources.String_Not_Specified_StarWLANUnit);
                }

                if (DestinationSSID.StartsWith(STARWLAN_SSID_PREFIX) )
                {
                    throw new Exception(Resources.String_Not_Specified_StarWLANUnit);
                }

                // Repeats until the switch to TargetAccessPoint succeeds. OK retries; Cancel
                // throws an exception with an empty message, which the catch treats as a silent
                // abort.
                while (true)
                {
                    isProccessSuccessful = ChangeConnectionMcwProc();

                    if (!isProccessSuccessful)
                    {
                        if (MessageBox.Show(Resources.String_Not_Connect_MCW,
                                            Resources.String_MessageBoxCaption_Error,
                                            MessageBoxButton.OKCancel,
                                            MessageBoxImage.Hand) == MessageBoxResult.OK)
                        {
                            continue;
                        }
                        else
                        {
                            throw new Exception("");
                        }
                    }

                    break;
                }

                // GetMcwPortInfoProc sets isProccessSuccessful itself; -1 means no unit was found,
                // and any other failure value (-2) means more than one was found.
                int detectResult = GetMcwPortInfoProc();

                if (!isProccessSuccessful)
                {
                    if (detectResult == -1)
                    {
                        throw new Exception(Resources.String_Not_Detect_MCW);
                    }
                    else
                    {
                        throw new Exception(Resources.String_Found_MCW_Of_Two_Or_More);
                    }
                }

                try
                {
                    // Any exception from SetUplinkProc, including its format-error message, is
                    // replaced here by the apply-failed message.
                    SetUplinkProc();
                }
                catch
                {
                    throw new Exception(Resources.String_ApplySettings_Failed);
                }

                // Reconnection, rediscovery and the success dialog run only when the destination
                // equals the SSID the PC started on. Otherwise EasySetup returns after the uplink
                // is applied and leaves IsCompleteEasySetup and IsBackTopPage unchanged.
                if (ConnectedSSID.Equals(DestinationSSID))
                {
                    // If the automatic reconnect fails, Yes opens the Wi-Fi settings and waits for
                    // the user to connect by hand; No aborts with the not-complete message.
                    isProccessSuccessful = ConnectInitialSSIDProc();

                    if (!isProccessSuccessful)
                    {
                        if (MessageBox.Show(Resources.String_Not_Connect_To_Specified_SSID,
                                                Resources.String_MessageBoxCaption_Error,
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Hand) == MessageBoxResult.Yes)
                        {
                            // ネットワーク接続設定を開く
                            WifiManager.OpenWifiSetting();

                            // SSIDマッチングを判別するループ処理
                            do
                            {
                                // Checks every 5 seconds with no limit on the count, so the
                                // progress window stays open until the adapter reports
                                // DestinationSSID.
                                Thread.Sleep(5000);
                            }
                            while (!WifiManager.IsMatchSSID(DestinationSSID));
                        }
                        else
                        {
                            throw new Exception(Resources.String_Not_Complete_Setting);
                        }
                    }

                    // Runs after the reconnect so the unit, now on the destination network, can be
                    // found again by its recorded MAC.
                    SearchInitialNetworkProc();

                    SuccessDialogProc();
                }
            }
            catch (Exception exception)
            {
                IsCompleteEasySetup = false;
                IsBackTopPage = false;

                if (!string.IsNullOrEmpty(exception.Message))
                {
                    MessageBox.Show(exception.Message, Resources.String_MessageBoxCaption_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// Switches the adapter named by networkAdapterName to targetAccessPoint; EasySetup's retry
        /// loop uses the boolean result.
        /// </summary>
        private bool ChangeConnectionMcwProc()
        {
            return WifiManager.ChangeConnectionMcw(targetAccessPoint, networkAdapterName);
        }

        // Return value:
        // 0: Success
        // -1: Not found MCW-BridgeUnit
        // -2: Too many found MCW-BridgeUnit
        private int GetMcwPortInfoProc()
        {
            int returnValue = 0;
            List<McwPortInfo> mcwPortInfos = null;
            int _getPortInfoCount = 0;

            // Tries discovery at most four times, each after a 1-second sleep. The check sees
            // counts 0, 1, 2 and 3 before each try, and the fifth pass stops at 4. The first pass
            // always assigns mcwPortInfos, so Count is never read on null. Example: no unit
            // present → four empty lists, about 4 seconds of sleep, then -1.
            do
            {
                if (3 < _getPortInfoCount)
                {
                    break;
                }

                Thread.Sleep(1000);

                // Get MCW port information
                mcwPortInfos = McwDiscoverer.GetMcwPortInfo(networkAdapterName);

                _getPortInfoCount++;
            }
            while (mcwPortInfos.Count == 0);

            if (mcwPortInfos.Count == 0)
            {
                isProccessSuccessful = false;
                returnValue = -1;
            }
            else if (2 <= mcwPortInfos.Count)
            {
                // Two or more units are rejected rather than one being picked, and mcwMacAddress
                // keeps its earlier value.
                isProccessSuccessful = false;
                returnValue = -2;
            }
            else
            {
                mcwMacAddress = mcwPortInfos[0].PhysicalAddress;
                isProccessSuccessful = true;
                returnValue = 0;
            }

            return returnValue;
        }

        private byte[] getByteArray(string data, char separator)
        {
            string[] temp = data.Split(separator);
            byte[] datum = new byte[temp.Length];

            for (int i = 0; i < temp.Length; i++)
            {
                datum[i] = Convert.ToByte(temp[i]);
            }

            return datum;
        }

        private void SetUplinkProc()
        {
            McwWebApiExecutor mcwWebApiExecutor = new McwWebApiExecutor("192.168.10.1");

            try
            {
                McwWebApiExecutor.McwWebApiResponce responce;

                // Login
                responce = mcwWebApiExecutor.Login();
                if (responce == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings_Format_Error);
                }
                else if (responce != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                // SetDHCP
                responce = mcwWebApiExecutor.SetDHCP(true, false, "192.168.10.1", "255.255.255.0", "192.168.10.1", "0.0.0.0", "192.168.10.2", "192.168.10.200");
                if (responce == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings_Format_Error);
                }
                else if (responce != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                // SetUplink
                responce = mcwWebApiExecutor.SetUplink(DestinationSSID, DestinationSSIDPassword, true, 3000);
                if (responce == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings_Format_Error);
                }
                else if (responce != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                // Apply
                responce = mcwWebApiExecutor.Apply(true);
                if (responce == McwWebApiExecutor.McwWebApiResponce.WirelessBridgeApiResultRequestFormatError)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings_Format_Error);
                }
                else if (responce != McwWebApiExecutor.McwWebApiResponce.Success)
                {
                    throw new Exception(Resources.String_Failed_To_Advenced_Settings);
                }

                // logout
                responce = mcwWebApiExecutor.Logout();

                // The logout response is not checked before success is recorded.
                isProccessSuccessful = true;
            }
            catch (Exception exception)
            {
                isProccessSuccessful = false;

                throw new Exception(exception.Message);
            }
        }

        /// <summary>
        /// Switches the adapter back to the SSID the PC was on when easy setup started.
        /// </summary>
        private bool ConnectInitialSSIDProc()
        {
            return WifiManager.ChangeConnection(ConnectedSSID, NetworkAdapterName);
        }

        /// <summary>
        /// 初期設定後、再接続可能なネットワークか探索処理
        /// </summary>
        private void SearchInitialNetworkProc()
        {
            // 45 tries with a 500 ms sleep before each give at least 22.5 seconds of waiting, plus
            // discovery time, before giving up.
            bool matchResult = false;
            isProccessSuccessful = false;

            // 一致するまで実行
            for (int i = 0; i < 45; i++)
            {
                // 前回処理から500ミリ秒後に探索
                Thread.Sleep(500);

                // MCW-BridgeUnitの一覧を取得
                List<McwPortInfo> mcwPortInfos = McwDiscoverer.GetMcwPortInfo(networkAdapterName);

                // Units are matched by comparing the string forms of their PhysicalAddress values
                // against the MAC recorded by GetMcwPortInfoProc.
                foreach (McwPortInfo mcwPortInfo in mcwPortInfos)
                {
                    // MAC Address が一致するか
                    if (mcwPortInfo.PhysicalAddress.ToString().Equals(mcwMacAddress.ToString()))
                    {
                        isProccessSuccessful = true;
                        matchResult = true;
                        break;
                    }
                }

                if (matchResult)
                {
                    // 探索終了
                    break;
                }
            }

            // This not-complete message reaches EasySetup's catch, which shows it to the user.
            if (!matchResult)
            {
                throw new Exception(Resources.String_Not_Complete_Setting);
            }
        }

        /// <summary>
        /// Marks success before asking. Yes starts the printer utility, No sets IsBackTopPage. If
        /// Process.Start throws, EasySetup's catch resets both flags and shows the exception
        /// message.
        /// </summary>
        private void SuccessDialogProc()
        {
            IsCompleteEasySetup = true;
            IsBackTopPage = false;

            if (MessageBox.Show(
                    Resources.String_EasySetup_Success,
                    Resources.String_MessageBoxCaption_Success,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Process.Start(GetPrinterUtilityPath());
            }
            else
            {
                IsBackTopPage = true;
            }
        }

        /// <summary>
        /// Builds the path on the system drive, using the 32-bit Program Files folder on 64-bit
        /// Windows; nothing here checks that the file exists.
        /// </summary>
        private string GetPrinterUtilityPath()
        {
            string returnValue = string.Empty;

            if (Environment.Is64BitOperatingSystem)
            {
                returnValue = Environment.GetEnvironmentVariable("SystemDrive") + @"\Program Files (x86)\MivaDex\PrinterSoftwareformPOP\PrinterUtility.exe";
            }
            else
            {
                returnValue = Environment.GetEnvironmentVariable("SystemDrive") + @"\Program Files\MivaDex\PrinterSoftwareformPOP\PrinterUtility.exe";

            }

            return returnValue;
        }
    }
}
