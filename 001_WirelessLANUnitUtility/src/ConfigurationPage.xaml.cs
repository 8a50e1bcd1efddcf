/*
 * Builds a WPF settings page for wireless LAN units found on the network. On load it runs
 * discovery inside a modal progress window and lists each unit as an "IP(MAC)" entry in a combo
 * box. It then loads the chosen unit's status through McwConfigurationManager into the form. The
 * unit being worked on is tracked only by the manager's TargetIPAddress: LoadMcwStatus sets it
 * from the selected entry, and SetDefault and a completed factory reset clear it. The field
 * mcwInfo holds the last status read; UpdateUISetting copies it into the controls, and
 * ApplyButton_Click copies the controls back into it before sending. Selection and text handlers
 * keep the dependent lists, panels and the Apply button in step with the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static WirelessLANUnitUtility.WifiManager;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// ConfigurationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ConfigurationPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Encrypt_Type
        /// </summary>
        private enum ENCRYPT_TYPE
        {
            /// <summary>
            /// Values are compared with mcwInfo.Encrypt when the form is filled and written back by
            /// GetEncryptType on Apply. Only NONE, WPA, WPA2 and WPA3_Personal map to a security
            /// list entry; WEP has none.
            /// </summary>
            NONE = 0,
            WEP = 1,
            WPA = 2,
            WPA2 = 4,
            WPA3_Personal = 8
        }

        /// <summary>
        /// WEP_KEY_FORMAT_TYPE
        /// </summary>
        private enum WEP_KEY_FORMAT_TYPE
        {
            ASCII = 1,
            HEX = 2
        }

        /// <summary>
        /// CIPHER_TYPE
        /// </summary>
        private enum CIPHER_TYPE
        {
            /// <summary>
            /// Values are compared with mcwInfo.Cipher; GetCipherType yields TKIP or AES only for
            /// WPA and WPA2, and NONE otherwise.
            /// </summary>
            NONE = 0,
            TKIP = 1,
            AES = 2
        }

        /// <summary>
        /// Units found by the last discovery. It is cleared and refilled in
        /// WhenConfigurationPageLoaded and emptied by SetDefault, and UpdateMcwComboBox turns it
        /// into combo box text.
        /// </summary>
        private HashSet<McwPortInfo> mcwList = null;

        /// <summary>
        /// Does all communication with the unit and holds TargetIPAddress, which decides whether
        /// LoadMcwStatus fetches anything.
        /// </summary>
        private McwConfigurationManager mcwConfigurationManager = null;

        /// <summary>
        /// Last status read from the unit, or the defaults from SetDefault. Apply reuses this
        /// object so the fields the form does not edit are sent back unchanged.
        /// </summary>
        private McwInfo mcwInfo = null;

        /// <summary>
        /// Items source of mcwComboBox. A new collection is built on every UpdateMcwComboBox call.
        /// </summary>
        private ObservableCollection<string> discoveredMCW = null;

        private static McwConfigurationManager activeConfigurationManager = null;

        enum REGION : int
        {
            /// <summary>
            /// mcwInfo.Region is cast to this enum to pick channel lists. Any other integer gets
            /// only the base channels in GetChannelList.
            /// </summary>
            US = 1,
            JP = 6,
            UK_AW = 3
        }

        /// <summary>
        /// Builds the dropdown contents before any status is loaded, so the combo boxes have items
        /// to select when UpdateUISetting runs.
        /// </summary>
        public ConfigurationPage()
        {
            this.InitializeComponent();

            //PreviousPageのセット
            Application.Current.Properties["PreviousPage"] = "ConfigurationPage";

            // 初期化
            SetComboBoxItems();

            mcwList = new HashSet<McwPortInfo>();
            mcwConfigurationManager = new McwConfigurationManager();

            // サーバー証明書検証問題への対応
            activeConfigurationManager = mcwConfigurationManager;
            ServicePointManager.ServerCertificateValidationCallback -= ValidateMcwServerCertificate;
            ServicePointManager.ServerCertificateValidationCallback += ValidateMcwServerCertificate;
        }

        private static bool ValidateMcwServerCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            var request = sender as HttpWebRequest;
            var manager = activeConfigurationManager;
            return request != null && manager != null &&
                   !string.IsNullOrEmpty(manager.TargetIPAddress) &&
                   string.Equals(request.RequestUri.Host, manager.TargetIPAddress, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Channel Listの取得
        /// </summary>
        /// <param name="region"></param>
        /// <param name="is5GHz"></param>
        /// <returns></returns>
        private IEnumerable<CustomComboBox> GetChannelList(REGION region = REGION.US, bool is5GHz = false)
        {
            // The Id of each entry is the channel number itself, so UpdateUISetting can match it
            // directly against mcwInfo.Channel. Example: US gives 1–11 on 2.4GHz, UK_AW gives
            // 1–13, JP gives 1–14. On 5GHz, JP gets only 36–48, while US and UK_AW add 149–165.
            var initData = new List<CustomComboBox>();
            if (is5GHz)
            {
                // 5Ghz
                initData.Add(new CustomComboBox() { Content = "36", Id = 36 });
                initData.Add(new CustomComboBox() { Content = "40", Id = 40 });
                initData.Add(new CustomComboBox() { Content = "44", Id = 44 });
                initData.Add(new CustomComboBox() { Content = "48", Id = 48 });
                if (region == REGION.US || region == REGION.UK_AW)
                {
                    initData.Add(new CustomComboBox() { Content = "149", Id = 149 });
                    initData.Add(new CustomComboBox() { Content = "153", Id = 153 });
                    initData.Add(new CustomComboBox() { Content = "157", Id = 157 });
                    initData.Add(new CustomComboBox() { Content = "161", Id = 161 });
                    initData.Add(new CustomComboBox() { Content = "165", Id = 165 });
                }
            }
            else
            {
                // 2.4Ghz
                initData.Add(new CustomComboBox() { Content = "1", Id = 1 });
                initData.Add(new CustomComboBox() { Content = "2", Id = 2 });
                initData.Add(new CustomComboBox() { Content = "3", Id = 3 });
                initData.Add(new CustomComboBox() { Content = "4", Id = 4 });
                initData.Add(new CustomComboBox() { Content = "5", Id = 5 });
                initData.Add(new CustomComboBox() { Content = "6", Id = 6 });
                initData.Add(new CustomComboBox() { Content = "7", Id = 7 });
                initData.Add(new CustomComboBox() { Content = "8", Id = 8 });
                initData.Add(new CustomComboBox() { Content = "9", Id = 9 });
                initData.Add(new CustomComboBox() { Content = "10", Id = 10 });
                initData.Add(new CustomComboBox() { Content = "11", Id = 11 });
                if (region == REGION.UK_AW || region == REGION.JP)
                {
                    initData.Add(new CustomComboBox() { Content = "12", Id = 12 });
                    initData.Add(new CustomComboBox() { Content = "13", Id = 13 });
                }
                if (region == REGION.JP)
                {
                    initData.Add(new CustomComboBox() { Content = "14", Id = 14 });
                }
            }
            return initData;
        }

        /// <summary>
        /// BandWidth Listの取得
        /// </summary>
        /// <param name="is5GHz"></param>
        /// <returns></returns>
        private IEnumerable GetBandWidthList(bool is5GHz = false)
        {
            // Default
            var initData = new List<string>();
            // The position in this list is the value stored as mcwInfo.Bandwidth, so the order
            // must stay fixed. Index 2 ("20/40/80MHz") exists only on 5GHz.
            initData.AddRange(new[] { "20MHz", "20/40MHz" });

            // 5Ghz
            if (is5GHz)
            {
                initData.AddRange(new[] { "20/40/80MHz" });
            }

            return initData.ToArray();
        }

        /// <summary>
        /// Security Listの取得
        /// </summary>
        /// <returns></returns>
        private IEnumerable<CustomComboBox> GetSecurityList()
        {
            // ApplyButton_Click works out Encrypt and Cipher by searching the selected item's text
            // for "WPA", "WPA2", "WPA3" and "AES", and UpdateUISetting selects entries by position
            // 0–5. Renaming or reordering entries changes both.
            var initData = new List<CustomComboBox>
            {
                new CustomComboBox() { Content = "None", Id = 0 },
                new CustomComboBox() { Content = "WPA-TKIP", Id = 1 },
                new CustomComboBox() { Content = "WPA-AES", Id = 2 },
                new CustomComboBox() { Content = "WPA2-TKIP", Id = 3 },
                new CustomComboBox() { Content = "WPA2-AES", Id = 4 },
                new CustomComboBox() { Content = "WPA3-Personal", Id = 5 }
            };

            return initData;
        }

        /// <summary>
        /// Band Listの取得
        /// </summary>
        /// <returns></returns>
        private IEnumerable GetBandList()
        {
            var initData = new List<string>();

            // Index 0 is 2.4GHz and index 1 is 5GHz; mcwInfo.Band is true exactly when index 1 is
            // selected.
            initData.AddRange(new[] { "2.4GHz" });
            initData.AddRange(new[] { "5GHz" });

            return initData.ToArray();
        }

        /// <summary>
        /// Mode
        /// </summary>
        /// <returns></returns>
        private IEnumerable GetMode()
        {
            var initData = new List<string>();

            // Index 1 means infrastructure mode both when reading and when applying.
            // AP_InfrastructureComboBox_SelectionChanged compares the selected text with the
            // String_APMode resource to choose which panel to show.
            initData.AddRange(new[] { (string)FindResource("String_APMode") });
            initData.AddRange(new[] { (string)FindResource("String_InfrastructureMode") });

            return initData.ToArray();
        }

        private void SetComboBoxItems()
        {
            AP_InfrastructureComboBox.ItemsSource = GetMode();
            bandComboBox.ItemsSource = GetBandList();
            securityKeyComboBox.ItemsSource = GetSecurityList();

            // US
            channelComboBox.ItemsSource = GetChannelList(REGION.US);
            bandWidthComboBox.ItemsSource = GetBandWidthList();
        }

        private void UpdateMcwComboBox()
        {
            // Attaching the handler to a fresh collection means it runs once for each Add below,
            // reading the first entry each time.
            discoveredMCW = new ObservableCollection<string>();
            discoveredMCW.CollectionChanged -= DiscoveredMCW_CollectionChanged;
            discoveredMCW.CollectionChanged += DiscoveredMCW_CollectionChanged;
            McwPortInfo info;

            // Runs on the application dispatcher so the collection and the combo box are changed
            // on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                foreach (var item in mcwList)
                {
                    info = item;
                    // PhysicalAddress.ToString gives twelve hex digits with no separators.
                    // Example: "AABBCCDDEEFF" becomes "AA:BB:CC:DD:EE:FF", and the entry reads
                    // "IP(AA:BB:CC:DD:EE:FF)". LoadMcwStatus and UpdateUISetting later split it at
                    // "(".
                    var u8Addr = info.PhysicalAddress.ToString();
                    u8Addr = string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                                                u8Addr.Substring(0, 2),
                                                u8Addr.Substring(2, 2),
                                                u8Addr.Substring(4, 2),
                                                u8Addr.Substring(6, 2),
                                                u8Addr.Substring(8, 2),
                                                u8Addr.Substring(10, 2));

                    discoveredMCW.Add(info.IPAddress.ToString() + "(" + u8Addr + ")");
                }

                // With no units, the list still gets one placeholder entry, so the combo box is
                // never empty.
                if (mcwList.Count == 0)
                {
                    string noSelectedItem = (string)FindResource("String_Not_Selected");
                    discoveredMCW.Add(noSelectedItem);
                }

                mcwComboBox.ItemsSource = discoveredMCW;
            }));
        }

        private void DiscoveredMCW_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Uses the first entry even when another one is selected. Entries containing the
            // literal pattern 00:00:00:00:00:00 are skipped, and any other entry is passed to
            // LoadMcwStatus as the preferred item.
            string notSelected = discoveredMCW[0];
            if (!notSelected.Contains("00:00:00:00:00:00"))
            {
                LoadMcwStatus(notSelected);
            }
        }

        private void FactoryDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show((string)FindResource("String_Factory_Default"),
                               (string)FindResource("String_Confirm_Title"),
                               MessageBoxButton.YesNo,
                               MessageBoxImage.Question) == MessageBoxResult.Yes)
            {

                // Runs the reset behind a progress window; its outcome is read from
                // IsCompletedFactoryReset afterward, not from a return value.
                mcwConfigurationManager.SetFactoryDefaultWithProgressBar();
            }

            if (mcwConfigurationManager.IsCompletedFactoryReset)
            {
                // With the target empty, LoadMcwStatus fetches nothing until an entry is selected
                // again. The unit list is dropped and the controls are locked until the page
                // rediscovers units.
                mcwConfigurationManager.TargetIPAddress = string.Empty;
                McwUnitStatusGroupBox.IsEnabled = false;
                SettingsGroupBox.IsEnabled = false;
                mcwComboBoxStackPanel.IsEnabled = false;
                ButtonStackPanel.IsEnabled = false;
                mcwComboBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Writes the form's settings to the selected unit, then reads its status again.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // The loaded status keeps its Region, Version and MAC; the form's values go on top.
            mcwInfo = mcwInfo ?? new McwInfo();
            // The form's index 1 means infrastructure mode.
            mcwInfo.UserSelectedInfrastructureModeType = AP_InfrastructureComboBox.SelectedIndex == 1;
            mcwInfo.EnableDHCPCheckBox = DHCPCheckBox.IsChecked == true;
            mcwInfo.IPAddress = ipAddressForm.Address;
            mcwInfo.NetMask = subnetForm.Address;
            mcwInfo.Gateway = gatewayForm.Address;
            mcwInfo.DNS = dnsServerForm.Address;
            mcwInfo.EnableChangeConnectionCheckBox = ChangeConnectionCheckBox.IsChecked == true;
            mcwInfo.SSID_Infrastructure = inputSSIDTextBox.Text;
            // Reads whichever password control is showing, as chosen by the unmask checkbox. The
            // two controls are synchronized only when the checkbox is toggled.
            mcwInfo.Password_Infrastructure = unmaskCheckBox.IsChecked == true ? passwordTextBox.Text : passwordBox.Password;

            // True means 5GHz, matching index 1 of the band list.
            mcwInfo.Band = bandComboBox.SelectedIndex == 1;
            // Stores the list position, not a MHz value; see GetBandWidthList for the order.
            mcwInfo.Bandwidth = bandWidthComboBox.SelectedIndex;
            mcwInfo.Channel = ((CustomComboBox)channelComboBox.SelectedItem).Id;
            mcwInfo.SSID_ApMode = inputAPModeSSIDTextBox.Text;
            // Encrypt and Cipher below are both derived from this text. Example: "WPA2-AES" gives
            // Encrypt 4 (WPA2) and Cipher 2 (AES).
            mcwInfo.SecurityTypeComboBox = (securityKeyComboBox.SelectedItem ?? "None").ToString();
            // GetEncryptType and GetCipherType read mcwInfo.SecurityTypeComboBox, so the
            // assignment above must come first.
            mcwInfo.Encrypt = GetEncryptType(mcwInfo.SecurityTypeComboBox);
            mcwInfo.Cipher = GetCipherType(mcwInfo.SecurityTypeComboBox, (ENCRYPT_TYPE)mcwInfo.Encrypt);
            mcwInfo.Password_ApMode = securityKeyUnmaskCheckBox.IsChecked == true ? securityKeyPasswordTextBox.Text : securityKeyPasswordBox.Password;

            mcwConfigurationManager.ApplySettingsWithProgressBar(mcwInfo);

            // Reads the unit again after a successful apply so the form shows what the unit
            // actually holds.
            if (mcwConfigurationManager.IsCompleteApply)
            {
                LoadMcwStatus();
            }
        }

        private void ConfigurationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears any earlier target and entries before discovery, so no status load runs
            // against an old unit while the list is rebuilt.
            mcwConfigurationManager.TargetIPAddress = string.Empty;
            mcwComboBox.ClearValue(ComboBox.ItemsSourceProperty);

            // Shows discovery as a modal dialog; WhenConfigurationPageLoaded is the work it runs,
            // and the page waits until the dialog closes.
            var progress = new ProgressBarWindow(
                (string)FindResource("String_ProgressBar_Title"),
                WhenConfigurationPageLoaded
            );
            progress.ShowDialog();
        }

        private void WhenConfigurationPageLoaded()
        {
            List<McwPortInfo> mcwDiscoverList = McwDiscoverer.GetMcwPortInfo("not specified");

            // With no units found, the form is reset to defaults and locked. Reload can unlock it
            // later.
            if (mcwDiscoverList.Count == 0)
            {
                MessageBox.Show((string)FindResource("String_Not_Find_MCW"),
                                (string)FindResource("String_MessageBoxCaption_Error"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetDefault();
                    McwUnitStatusGroupBox.IsEnabled = false;
                    SettingsGroupBox.IsEnabled = false;
                    ButtonStackPanel.IsEnabled = false;
                    mcwComboBoxStackPanel.IsEnabled = false;
                }));

                return;
            }

            if (mcwDiscoverList.Count != 0)
            {
                // Replaces the previous result instead of merging with it; because mcwList is a
                // HashSet, duplicates in the discovery result collapse to one entry.
                mcwList.Clear();
            }            

            foreach (var item in mcwDiscoverList)
            {
                if (!mcwList.Contains(item))
                {
                    mcwList.Add(item);
                }
            }

            // Enables the panels before the list is filled, so the status load triggered by
            // filling the combo box happens with the controls active.
            Application.Current.Dispatcher.Invoke(new Action(() =>
                                                  {
                                                      McwUnitStatusGroupBox.IsEnabled = true;
                                                      SettingsGroupBox.IsEnabled = true;
                                                      ButtonStackPanel.IsEnabled = true;
                                                      mcwComboBoxStackPanel.IsEnabled = true;
                                                  }));

            UpdateMcwComboBox();
        }

        private void UpdateUISetting()
        {
            // Takes the text between "(" and the last character as the MAC address. Example:
            // "ab(cd)" has length 6 and "(" at 2, so Substring(3, 2) gives "cd".
            Action<string> extractIpMacFromComboboxString = (temp) =>
            {
                int index = temp.IndexOf("(");
                mcwInfo.MacAddress = temp.Substring(index + 1, temp.Length - index - 2);
            };

            // Any exception stops the remaining assignments and is swallowed, so controls after
            // the failing step keep their previous values.
            try
            {
                // Refleshボタン押しによる、コンボボックスのクリアー対応
                if (mcwComboBox.SelectedItem != null)
                {
                    string comboboxString = mcwComboBox.SelectedItem.ToString();
                    extractIpMacFromComboboxString(comboboxString);
                }
                else
                {
                    // When nothing is selected, it selects the first entry and reads the MAC from
                    // the view's current item instead.
                    mcwComboBox.SelectedIndex = 0;
                    if (mcwComboBox.Items.CurrentItem != null)
                    {
                        string comboboxString = mcwComboBox.Items.CurrentItem.ToString();
                        extractIpMacFromComboboxString(comboboxString);
                    }
                }
                // Firmware Version
                if (!String.IsNullOrEmpty(mcwInfo.Version))
                {
                    firmwareVersionLabel.Content = mcwInfo.Version;
                }
                // Signal Level
                //スキャン開始時は、mcwInfo.Signalが0のため画面に表示をしない
                if (mcwInfo.Signal == 0)
                {
                    SignalLengthPanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    SignalLengthPanel.Visibility = Visibility.Visible;
                    signalLevelLabel.Content = mcwInfo.Signal.ToString() + "dBm";
                }

                // Infrastructure or APMode
                AP_InfrastructureComboBox.SelectedIndex = mcwInfo.InfrastructureMode == true ? 1 : 0;

                //InfrastractureModeの場合のみ、ChangeConnectionCheckBoxをOFFで
                ChangeConnectionCheckBox.IsChecked = !mcwInfo.InfrastructureMode;
                EnableConnectionChangePanel(mcwInfo.InfrastructureMode);

                // 2.4Ghz or 5Ghz
                bandComboBox.SelectedIndex = mcwInfo.Band == true ? 1 : 0;

                // BandWidth
                bandWidthComboBox.ItemsSource = GetBandWidthList(mcwInfo.Band);
                bandWidthComboBox.SelectedIndex = mcwInfo.Bandwidth;

                // Channel
                var channelList = GetChannelList((REGION)mcwInfo.Region, mcwInfo.Band);
                channelComboBox.ItemsSource = channelList;
                channelComboBox.SelectedIndex = 0;
                foreach (var item in channelList.Select((Value, Index) => new { Value, Index }))
                {
                    if (item.Value.Id.Equals(mcwInfo.Channel))
                    {
                        channelComboBox.SelectedIndex = item.Index;
                        break;
                    }
                }
                // SecurityKey
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.NONE)
                {
                    securityKeyComboBox.SelectedIndex = 0;
                }
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.WPA && mcwInfo.Cipher == (int)CIPHER_TYPE.TKIP)
                {
                    securityKeyComboBox.SelectedIndex = 1;
                }
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.WPA && mcwInfo.Cipher == (int)CIPHER_TYPE.AES)
                {
                    securityKeyComboBox.SelectedIndex = 2;
                }
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.WPA2 && mcwInfo.Cipher == (int)CIPHER_TYPE.TKIP)
                {
                    securityKeyComboBox.SelectedIndex = 3;
                }
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.WPA2 && mcwInfo.Cipher == (int)CIPHER_TYPE.AES)
                {
                    securityKeyComboBox.SelectedIndex = 4;
                }
                if (mcwInfo.Encrypt == (int)ENCRYPT_TYPE.WPA3_Personal)
                {
                    securityKeyComboBox.SelectedIndex = 5;
                }

                // SSID
                if (mcwInfo.InfrastructureMode)
                {
                    // In infrastructure mode the AP SSID box is filled with the MAC-based default.
                    // The IP fields show the unit's current addresses (Current*), not the stored
                    // static ones.
                    inputAPModeSSIDTextBox.Text = GenerateDefaultSSID(mcwInfo.MacAddress);

                    // IP Address
                    ipAddressForm.Address = mcwInfo.CurrentIPAddress;
                    subnetForm.Address = mcwInfo.CurrentSubNetMask;
                    gatewayForm.Address = mcwInfo.CurrentGateway;
                    dnsServerForm.Address = mcwInfo.CurrentDNSServer;
                }
                else
                {
                    // In AP mode the stored SSID is shown, with the MAC-based default used only
                    // when it is null.
                    inputAPModeSSIDTextBox.Text = mcwInfo.SSID_ApMode ?? GenerateDefaultSSID(mcwInfo.MacAddress);

                }

                // DHCP
                if (mcwInfo.DHCP)
                {
                    DHCPCheckBox.IsChecked = true;
                    Static_IP_Settings.Visibility = Visibility.Hidden;
                }
                else
                {
                    DHCPCheckBox.IsChecked = false;
                    Static_IP_Settings.Visibility = Visibility.Visible;
                }

                // PassWord
                
                // APMode
                securityKeyPasswordBox.Password = mcwInfo.Password_ApMode ?? string.Empty;
                securityKeyPasswordTextBox.Text = mcwInfo.Password_ApMode ?? string.Empty;

                // InfraMode
                passwordBox.Password = mcwInfo.Password_Infrastructure ?? string.Empty;
                passwordTextBox.Text = mcwInfo.Password_Infrastructure ?? string.Empty;
            }
            catch (Exception)
            {

            }
        }

        private void LoadMcwStatus(string comboxItemString = "")
        {
            // Keeps the text before "(" as the target IP. Entries containing the literal pattern
            // 00:00:00:00:00:00 leave the previous target unchanged.
            Action<string> updateTargetIp = (temp) =>
            {
                if (!temp.Contains("00:00:00:00:00:00"))
                {
                    int index = temp.IndexOf("(");
                    mcwConfigurationManager.TargetIPAddress = temp.Substring(0, index);
                }
            };

            Application.Current.Dispatcher.Invoke(new Action(() =>
                                                  {
                                                      // The caller's string wins only if it contains the
                                                      // selected entry's text; otherwise the current
                                                      // selection is used. Example: when the collection
                                                      // handler passes the first entry while the user has
                                                      // selected the second, the second is loaded.
                                                      if (mcwComboBox.SelectedItem != null)
                                                      {
                                                          string temp = comboxItemString;
                                                          if (String.IsNullOrEmpty(comboxItemString))
                                                          {
                                                              temp = mcwComboBox.SelectedItem.ToString();
                                                          }
                                                          else
                                                          {
                                                              if (!comboxItemString.Contains(mcwComboBox.SelectedItem.ToString()))
                                                              {
                                                                  temp = mcwComboBox.SelectedItem.ToString();
                                                              }
                                                          }
                                                          updateTargetIp(temp);
                                                      }
                                                      else
                                                      {
                                                          // With nothing selected, it selects the first entry
                                                          // and uses the view's current item, in the same way
                                                          // as UpdateUISetting.
                                                          mcwComboBox.SelectedIndex = 0;
                                                          if (mcwComboBox.Items.Count != 0)
                                                          {
                                                              string temp = comboxItemString;
                                                              if (String.IsNullOrEmpty(comboxItemString))
                                                              {
                                                                  temp = mcwComboBox.Items.CurrentItem.ToString();
                                                              }
                                                              else
                                                              {
                                                                  if (!comboxItemString.Contains(mcwComboBox.Items.CurrentItem.ToString()))
                                                                  {
                                                                      temp = mcwComboBox.Items.CurrentItem.ToString();
                                                                  }
                                                              }
                                                              updateTargetIp(temp);
                                                          }
                                                      }
                                                  }));
            try
            {
                // Status is fetched only when a target is set; callers that cleared it
                // (SetDefault, factory reset) get no network call here.
                if (!string.IsNullOrEmpty(mcwConfigurationManager.TargetIPAddress))
                {
                    mcwInfo = mcwConfigurationManager.GetStatusWithProgressBar();
                    UpdateUISetting();
                    // An empty Version after a read is treated as a unit that gave no usable
                    // status, and the whole form is reset.
                    if(string.IsNullOrEmpty(mcwInfo.Version))
                    {
                        SetDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                                (string)FindResource("String_MessageBoxCaption_Error"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Accepts ":" or "-" between octets, and joins the last three octets in upper case after a
        /// fixed prefix. Example: "aa:bb:cc:dd:ee:ff" gives the prefix followed by "DDEEFF". If the
        /// text does not match, the groups are empty and only the prefix is returned.
        /// </summary>
        private string GenerateDefaultSSID(string macAddress)
        {
            Regex regex = new Regex("^([0-9A-Fa-f]{2})[:-]([0-9A-Fa-f]{2})[:-]([0-9A-Fa-f]{2})[:-]([0-9A-Fa-f]{2})[:-]([0-9A-Fa-f]{2})[:-]([0-9A-Fa-f]{2})$");
            System.Text.RegularExpressions.Match match = regex.Match(macAddress, 0);

            return "StarWLAN-" +
                    match.Groups[4].Value.ToUpper() +
                    match.Groups[5].Value.ToUpper() +
                    match.Groups[6].Value.ToUpper();
        }

        private void AP_BandComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Without a loaded status it falls back to region 1, which is REGION.US.
            var region = mcwInfo == null ? 1 : mcwInfo.Region;
            if (bandComboBox.SelectedIndex == 0)
            {
                // 2.4Ghz
                bandWidthComboBox.ItemsSource = GetBandWidthList(false);
                channelComboBox.ItemsSource = GetChannelList((REGION)region, false);
            }
            else
            {
                // 5Ghz
                bandWidthComboBox.ItemsSource = GetBandWidthList(true);
                channelComboBox.ItemsSource = GetChannelList((REGION)region, true);
            }

            // After the lists are swapped the old indices mean nothing, so both reset to the first
            // entry. A unit's stored channel is not kept here.
            bandWidthComboBox.SelectedIndex = 0;
            channelComboBox.SelectedIndex = 0;
        }

        private void AP_InfrastructureComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AP_InfrastructureComboBox.SelectedItem.ToString().Equals((string)FindResource("String_APMode")))
            {
                AP_Mode_Settings.Visibility = Visibility.Visible;
                Infrastructure_Mode_Settings.Visibility = Visibility.Hidden;

                // Each TextChanged handler checks only its own SSID box, so switching modes
                // re-checks the SSID for the mode now shown to decide whether Apply is allowed.
                var inputSsidText = inputAPModeSSIDTextBox.Text;
                if (string.IsNullOrEmpty(inputSsidText) ||
                    McwPortInfo.ContainsSsidForbiddenChars(inputSsidText))
                {
                    applyButton.IsEnabled = false;
                    return;
                }

                applyButton.IsEnabled = true;
                return;
            }

            AP_Mode_Settings.Visibility = Visibility.Hidden;
            Infrastructure_Mode_Settings.Visibility = Visibility.Visible;

            var inputSsidTextInfa = inputSSIDTextBox.Text;
            if (string.IsNullOrEmpty(inputSsidTextInfa) ||
                McwPortInfo.ContainsSsidForbiddenChars(inputSsidTextInfa))
            {
                applyButton.IsEnabled = false;
                return;
            }

            applyButton.IsEnabled = true;
        }

        private void UnmaskCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the value into the control about to be shown, so edits made in either control
            // survive the toggle.
            if (unmaskCheckBox.IsChecked == true)
            {
                passwordTextBoxPanel.Visibility = Visibility.Visible;
                passwordBoxPanel.Visibility = Visibility.Hidden;
                passwordTextBox.Text = passwordBox.Password;
            }
            else
            {
                passwordTextBoxPanel.Visibility = Visibility.Hidden;
                passwordBoxPanel.Visibility = Visibility.Visible;
                passwordBox.Password = passwordTextBox.Text;
            }
        }

        private void McwComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // No preferred item is passed, so the newly selected entry is the one loaded.
            LoadMcwStatus();
        }

        private void SecurityKeyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Compares the selected item's ToString text with "None"; for any other entry the
            // password panel stays visible.
            if (securityKeyComboBox.SelectedItem.ToString().Equals("None"))
            {
                securityKeyPasswordPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                securityKeyPasswordPanel.Visibility = Visibility.Visible;
            }
        }

        private void SecurityKeyUnmaskCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (securityKeyUnmaskCheckBox.IsChecked == true)
            {
                securityKeyPasswordTextBoxPanel.Visibility = Visibility.Visible;
                securityKeyPasswordBoxPanel.Visibility = Visibility.Hidden;
                securityKeyPasswordTextBox.Text = securityKeyPasswordBox.Password;
            }
            else
            {
                securityKeyPasswordTextBoxPanel.Visibility = Visibility.Hidden;
                securityKeyPasswordBoxPanel.Visibility = Visibility.Visible;
                securityKeyPasswordBox.Password = securityKeyPasswordTextBox.Text;
            }
        }

        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            // Each failed check shows an error and calls SetDefault, which clears the target and
            // the list and locks the form.
            if (!WifiManager.IsWiFiEnabled())
            {
                MessageBox.Show((string)FindResource("String_Not_Find_MCW"),
                                (string)FindResource("String_MessageBoxCaption_Error"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                SetDefault();
                return;
            }

            // Login is attempted behind a progress window; the result is read afterward from
            // CanLoninged.
            mcwConfigurationManager.CanLoginWithProgressBar();
            if (!mcwConfigurationManager.CanLoninged)
            {
                MessageBox.Show((string)FindResource("String_Not_Find_MCW"),
                                (string)FindResource("String_MessageBoxCaption_Error"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);

                SetDefault();
                return;
            }

            if (mcwComboBox.SelectedItem == null)
            {
                MessageBox.Show((string)FindResource("String_Not_Selected_MCW"),
                                (string)FindResource("String_MessageBoxCaption_Error"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                SetDefault();
                return;
            }

            // Only after all three checks pass are the panels unlocked and the selected unit's
            // status read again.
            McwUnitStatusGroupBox.IsEnabled = true;
            SettingsGroupBox.IsEnabled = true;
            ButtonStackPanel.IsEnabled = true;
            mcwComboBoxStackPanel.IsEnabled = true;
            LoadMcwStatus();
        }

        private void SetDefault()
        {
            // The target is cleared first, so LoadMcwStatus triggered by refilling the combo box
            // below fetches nothing.
            mcwConfigurationManager.TargetIPAddress = string.Empty;
            mcwInfo = mcwConfigurationManager.SetDefault();
            UpdateUISetting();

            // Cleared after UpdateUISetting because that call writes a default SSID into the AP
            // box.
            inputAPModeSSIDTextBox.Text = string.Empty;
            inputSSIDTextBox.Text = string.Empty;

            mcwList.Clear();
            UpdateMcwComboBox();

            McwUnitStatusGroupBox.IsEnabled = false;
            SettingsGroupBox.IsEnabled = false;
            ButtonStackPanel.IsEnabled = false;
            mcwComboBoxStackPanel.IsEnabled = false;
        }

        /// <summary>
        /// Reads mcwInfo.SecurityTypeComboBox rather than its parameter, and later checks override
        /// earlier ones. Example: "WPA2-TKIP" contains both "WPA" and "WPA2", giving 4;
        /// "WPA3-Personal" gives 8; "None" stays 0.
        /// </summary>
        private int GetEncryptType(string SecurityTypeComboBoxValue)
        {
            var encrypt = (int)ENCRYPT_TYPE.NONE;
            if (mcwInfo.SecurityTypeComboBox.Contains("WPA"))
            {
                encrypt = (int)ENCRYPT_TYPE.WPA;
            }
            if (mcwInfo.SecurityTypeComboBox.Contains("WPA2"))
            {
                encrypt = (int)ENCRYPT_TYPE.WPA2;
            }
            if (mcwInfo.SecurityTypeComboBox.Contains("WPA3"))
            {
                encrypt = (int)ENCRYPT_TYPE.WPA3_Personal;
            }
            return encrypt;
        }

        /// <summary>
        /// Only WPA and WPA2 get a cipher, AES if the text contains "AES" and TKIP otherwise.
        /// Example: "WPA-TKIP" gives 1. WPA3_Personal falls to the default branch and returns NONE.
        /// </summary>
        private int GetCipherType(string SecurityTypeComboBoxValue, ENCRYPT_TYPE encryptType)
        {
            var cipher = (int)CIPHER_TYPE.NONE;
            switch (encryptType)
            {
                case ENCRYPT_TYPE.NONE:
                    cipher = (int)CIPHER_TYPE.NONE;
                    break;
                case ENCRYPT_TYPE.WEP:
                    break;
                case ENCRYPT_TYPE.WPA:
                case ENCRYPT_TYPE.WPA2:
                    cipher = mcwInfo.SecurityTypeComboBox.Contains("AES") ? (int)CIPHER_TYPE.AES : (int)CIPHER_TYPE.TKIP;
                    break;
                default:
                    break;
            }
            return cipher;
        }

        private void ProhibitPaste(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the paste command handled stops it from going on to the control, so SSID and
            // password text must be typed.
            if (e.Command == ApplicationCommands.Paste) e.Handled = true;
        }

        private void DHCPCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Static IP fields are shown only while DHCP is off.
            if (DHCPCheckBox.IsChecked == true)
            {
                Static_IP_Settings.Visibility = Visibility.Hidden;
            }
            else
            {
                Static_IP_Settings.Visibility = Visibility.Visible;
            }
        }

        private void ChangeConnectionCheckBox_Click(object sender, RoutedEventArgs e)
        {
            EnableConnectionChangePanel();
        }

        /// <summary>
        /// The checkbox alone controls ConnectionChangePanel. The parameter separately controls
        /// ChangeConnectionDockPanel and defaults to shown when the user clicks the checkbox.
        /// </summary>
        private void EnableConnectionChangePanel(bool IsEnabledChangeConnectionDockPanel = true)
        {
            if (ChangeConnectionCheckBox.IsChecked == true)
            {
                ConnectionChangePanel.Visibility = Visibility.Visible;
            }
            else
            {
                ConnectionChangePanel.Visibility = Visibility.Hidden;
            }

            if (IsEnabledChangeConnectionDockPanel)
            {
                ChangeConnectionDockPanel.Visibility = Visibility.Visible;
            }
            else
            {
                ChangeConnectionDockPanel.Visibility = Visibility.Hidden;
            }
        }

        private void inputAPModeSSIDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            var tempInputSsidText = textBox.Text;

            // The description label turns red while the text contains forbidden characters; an
            // empty box leaves it black but still disables Apply.
            if (McwPortInfo.ContainsSsidForbiddenChars(tempInputSsidText))
            {
                labelApModeSsidDescription.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                labelApModeSsidDescription.Foreground = new SolidColorBrush(Colors.Black);
            }

            // Apply is enabled only for a non-empty SSID without forbidden characters. Only this
            // box is checked, not the other mode's SSID.
            if (string.IsNullOrEmpty(tempInputSsidText) || 
                McwPortInfo.ContainsSsidForbiddenChars(tempInputSsidText))
            {
                applyButton.IsEnabled = false;
                return;
            }

            applyButton.IsEnabled = true;
        }

        private void inputSSIDTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            var tempInputSsidText = textBox.Text;

            // Same rule as the AP-mode handler, applied to the infrastructure SSID and its own
            // description label.
            if (McwPortInfo.ContainsSsidForbiddenChars(tempInputSsidText))
            {
                labelInfraModeSsidDescription.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                labelInfraModeSsidDescription.Foreground = new SolidColorBrush(Colors.Black);
            }

            // Apply is enabled only when this SSID is non-empty and has no forbidden characters.
            // The AP-mode box is not checked here.
            if (string.IsNullOrEmpty(tempInputSsidText) || 
                McwPortInfo.ContainsSsidForbiddenChars(tempInputSsidText))
            {
                applyButton.IsEnabled = false;
                return;
            }

            applyButton.IsEnabled = true;
        }

    }
}
