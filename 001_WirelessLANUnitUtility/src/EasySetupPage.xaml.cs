/*
 * Runs the easy setup of a wireless unit from one page. The user picks a unit access point (an
 * SSID containing "StarWLAN-"), the network the PC is connected to, and the target SSID and
 * password, then McwConfigurationManager carries out the setup. On load, a modal ProgressBarWindow
 * runs WhenEasySetupPageLoaded to fill accessPointList and networkAdapterList, and the combo boxes
 * are filled from those fields only after it closes. Both loading and the setup button check that
 * Wi-Fi is enabled first and offer to open the Wi-Fi settings if it is not.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WirelessLANUnitUtility
{
	/// <summary>
	/// Interaction logic for EasySetupPage.xaml
	/// </summary>
	public partial class EasySetupPage : Page
	{
		private string destinationSSID;
		private string destinationSSIDPassword;
		/// <summary>
		/// Only SSIDs containing "StarWLAN-" are kept here; when none are found, it holds the
		/// single String_Not_Found placeholder text.
		/// </summary>
		private List<string> accessPointList = new List<string>();
		private string targetAccessPoint;
		private McwConfigurationManager mcwConfigurationManager;
		/// <summary>
		/// Stays null if loading fails before it is assigned. Its indices match
		/// connectedSSIDComboBox items, because the combo box gets one item per adapter in list
		/// order.
		/// </summary>
		private List<WifiManager.NetworkAdapterInfo> networkAdapterList;

		public EasySetupPage()
		{
			InitializeComponent();

			// Records this page in the shared Application properties; MainPage writes "MainPage"
			// to the same key.
			Application.Current.Properties["PreviousPage"] = "EasySetupPage";

			// Register callback method.
			ServicePointManager.ServerCertificateValidationCallback -= ValidateUnitCertificate;
			// Removing the handler before adding it keeps a single registration on the static
			// callback, however many times this page is constructed.
			ServicePointManager.ServerCertificateValidationCallback += ValidateUnitCertificate;
		}

		// Easy setup reaches the unit only at its fixed address (McwConfigurationManager.SetUplinkProc),
		// whose certificate can't pass the name and chain checks.
		private static bool ValidateUnitCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None ||
			       (sender is HttpWebRequest request && request.RequestUri.Host == "192.168.10.1");
		}

		/// <summary>
		/// Asks for confirmation, checks Wi-Fi, gathers the inputs and runs the setup. The button
		/// is disabled while EasySetupWithProgressBar runs and is re-enabled when it returns,
		/// whatever the outcome. The page goes back to the main menu only when the manager reports
		/// both IsCompleteEasySetup and IsBackTopPage.
		/// </summary>
		private void SetupButton_Click(object sender, RoutedEventArgs e)
		{
			string caption = (string)this.FindResource("String_Confirm_Title");
			string messageBoxText = (string)this.FindResource("String_Apply_Message");

			MessageBoxResult button = MessageBox.Show(messageBoxText, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);

			if (button == System.Windows.MessageBoxResult.Yes)
			{
				if(WifiManager.IsWiFiEnabled() == false)
				{
					string noWifiInterface = (string)this.FindResource("String_ErrorMessage_No_Wifi_Interface");
					string openWifiSettings = (string)this.FindResource("String_ErrorMessage_Open_Wifi_Settings");
					string noWifiMessage = noWifiInterface + Environment.NewLine + openWifiSettings;
					if (MessageBox.Show(noWifiMessage, caption, MessageBoxButton.YesNo, MessageBoxImage.Information) == System.Windows.MessageBoxResult.Yes)
					{
						WifiManager.OpenWifiSetting();
					}

					return;
				}

				setupButton.IsEnabled = false;
				// If no unit was found, this is the String_Not_Found placeholder text.
				this.targetAccessPoint = this.accessPointsComboBox.SelectedItem.ToString();
				this.destinationSSID = this.inputSSIDTextBox.Text;
				// IsChecked is a bool?, so a null state counts as masked. UnmaskCheckBox_Click
				// copies the password between both controls, so the visible one holds the current
				// value.
				if (true == this.unmaskCheckBox.IsChecked)
				{
					this.destinationSSIDPassword = this.passwordTextBox.Text;
				}
				else
				{
					this.destinationSSIDPassword = this.passwordBox.Password;
				}
				this.mcwConfigurationManager = new McwConfigurationManager();
				// The selected index picks both the SSID and the adapter name from the same
				// networkAdapterList entry.
				mcwConfigurationManager.EasySetupWithProgressBar(this.networkAdapterList[this.connectedSSIDComboBox.SelectedIndex].SSID, this.destinationSSID, destinationSSIDPassword, targetAccessPoint, networkAdapterList[connectedSSIDComboBox.SelectedIndex].AdapterName);
				setupButton.IsEnabled = true;
				if (this.mcwConfigurationManager.IsCompleteEasySetup && this.mcwConfigurationManager.IsBackTopPage)
				{
					this.NavigationService.Navigate(new Uri("MainPage.xaml", UriKind.Relative));
				}
			}
		}

		/// <summary>
		/// Dispatcher.Invoke runs the change on the UI thread and waits for it, so this can be
		/// called from the work run by ProgressBarWindow.
		/// </summary>
		private void UpdateSetupButton(bool isEnableSetupButton=true)
		{
			Application.Current.Dispatcher.Invoke(
				(Action)(() =>
				{
					this.setupButton.IsEnabled = isEnableSetupButton;
				}));
		}

		/// <summary>
		/// Runs as the ProgressBarWindow's work and only fills fields; the combo boxes are updated
		/// afterwards by EasySetupPage_Loaded. Any exception is swallowed. For example, if
		/// GetAccessPoints throws, accessPointList keeps its earlier empty list without the
		/// placeholder, and networkAdapterList stays null.
		/// </summary>
		private void WhenEasySetupPageLoaded()
		{
			try
			{
				this.UpdateSetupButton(true);

				// Get access point list.
				this.accessPointList = WifiManager.GetAccessPoints();

				// Extract only MCW SSID from access point list.
				this.accessPointList = this.ExtractMcwSSID(this.accessPointList);

				this.networkAdapterList = WifiManager.GetNetworkAdapterList();

				this.UpdateSetupButton(true);

				// Adds the placeholder so the combo box is not empty when no unit is in range.
				if (this.accessPointList.Count == 0)
				{
					this.accessPointList.Add((string)this.FindResource("String_Not_Found"));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Uses a case-sensitive substring match, so "MyStarWLAN-01" is kept and "starwlan-01" is
		/// not. Duplicates are kept here and removed when the combo box is filled.
		/// </summary>
		private List<string> ExtractMcwSSID(List<string> list)
		{
			List<string> mcwList = new List<string>();

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Contains("StarWLAN-"))
				{
					mcwList.Add(list[i]);
				}
			}

			return mcwList;
		}

		/// <summary>
		/// Rebuilds the combo box from accessPointList, skipping repeats, and selects the first
		/// item. For example, ["StarWLAN-A", "StarWLAN-A", "StarWLAN-B"] gives two items with
		/// "StarWLAN-A" selected.
		/// </summary>
		private void UpdateAccessPointComboBox()
		{
			// Empty comboBox.
			if (0 != this.accessPointsComboBox.Items.Count)
			{
				this.accessPointsComboBox.Items.Clear();
			}

			// Add the obtained list to the combo Box.
			for (int i = 0; i < this.accessPointList.Count; i++)
			{
				if (this.accessPointsComboBox.Items.Contains(this.accessPointList[i]) == false)
				{
					this.accessPointsComboBox.Items.Add(this.accessPointList[i]);
				}
			}

			// Initial value set.
			if (0 != this.accessPointsComboBox.Items.Count)
			{
				this.accessPointsComboBox.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Lists one SSID per adapter, then selects the first item that is not the placeholder and
		/// copies it into inputSSIDTextBox. For example, ["Not Found", "HomeNet"] selects index 1
		/// and sets the text to "HomeNet". If every item is the placeholder, index 0 is selected
		/// and the text is cleared.
		/// </summary>
		private void UpdateConnectedSSIDComboBox()
		{
			if (this.networkAdapterList == null)
			{
				return;
			}

			if (0 != this.connectedSSIDComboBox.Items.Count)
			{
				this.connectedSSIDComboBox.Items.Clear();
			}

			for (int i = 0; i < this.networkAdapterList.Count; i++)
			{
				this.connectedSSIDComboBox.Items.Add(this.networkAdapterList[i].SSID);
			}

			// The default selected item is the first SSID that is not "Not Found"
			if (0 != this.connectedSSIDComboBox.Items.Count)
			{
				string notFound = (string)this.FindResource("String_Not_Found");;

				for(int index = 0; index < connectedSSIDComboBox.Items.Count; index++)
				{
					this.connectedSSIDComboBox.SelectedIndex = index;
					if(!this.connectedSSIDComboBox.SelectedItem.ToString().Equals(notFound))
					{
						this.inputSSIDTextBox.Text = this.connectedSSIDComboBox.SelectedItem.ToString();
						break;
					}
					else if (index == this.connectedSSIDComboBox.Items.Count - 1)
					{
						// Choose the first SSID as a default item because all items are "Not Found".
						this.connectedSSIDComboBox.SelectedIndex = 0;
						this.inputSSIDTextBox.Text = "";
					}
				}
			}
		}

		/// <summary>
		/// ShowDialog blocks until the loading work finishes, so the combo box updates below see
		/// the filled lists.
		/// </summary>
		private void EasySetupPage_Loaded(object sender, RoutedEventArgs e)
		{
			// START ProgressBarWindow
			ProgressBarWindow progressBarWindow = new ProgressBarWindow((string)this.FindResource("String_ProgressBar_Communication_Title"), this.WhenEasySetupPageLoaded);
			progressBarWindow.ShowDialog();

			// Update access point combo box
			this.UpdateAccessPointComboBox();

			// Update connected ssid combo box
			this.UpdateConnectedSSIDComboBox();

			/***** START No WiFi interface *****/
			if (WifiManager.IsWiFiEnabled() == false)
			{
				string noWifiInterface = (string)this.FindResource("String_ErrorMessage_No_Wifi_Interface");
				string openWifiSettings = (string)this.FindResource("String_ErrorMessage_Open_Wifi_Settings");
				string noWifiMessage = noWifiInterface + Environment.NewLine + openWifiSettings;
				string caption = (string)this.FindResource("String_Confirm_Title");

				MessageBoxResult result = MessageBox.Show(noWifiMessage, caption, MessageBoxButton.YesNo, MessageBoxImage.Information);
				setupButton.IsEnabled = false;
				// Either way the setup button stays disabled. Declining sends the user to
				// SetupGuide.xaml with EasySetupGuidePageCount stored in the shared properties.
				if (result == MessageBoxResult.Yes)
				{
					WifiManager.OpenWifiSetting();
				}
				else
				{
					Application.Current.Properties["EasySetupGuidePageCount"] = 4;
					this.NavigationService.Navigate(new Uri("SetupGuide.xaml", UriKind.Relative));
				}

				return;
			}
			/***** END No WiFi interface *****/
		}

		/// <summary>
		/// Swaps which panel is visible and copies the password into the control being shown, so
		/// the masked and unmasked fields stay equal.
		/// </summary>
		private void UnmaskCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if(true == this.unmaskCheckBox.IsChecked)
			{
				this.passwordTextBoxPanel.Visibility = System.Windows.Visibility.Visible;
				this.passwordBoxPanel.Visibility = System.Windows.Visibility.Hidden;
				this.passwordTextBox.Text = passwordBox.Password;
			}
			else
			{
				this.passwordTextBoxPanel.Visibility = System.Windows.Visibility.Hidden;
				this.passwordBoxPanel.Visibility = System.Windows.Visibility.Visible;
				this.passwordBox.Password = this.passwordTextBox.Text;
			}
		}

		/// <summary>
		/// Mirrors the chosen connected SSID into the target SSID box, clearing it when the
		/// placeholder is chosen.
		/// </summary>
		private void ConnectedSSIDComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.connectedSSIDComboBox.Items.Count != 0)
			{
				string notFound = (string)this.FindResource("String_Not_Found");

				if(!this.connectedSSIDComboBox.SelectedItem.ToString().Equals(notFound))
                {
					this.inputSSIDTextBox.Text = this.connectedSSIDComboBox.SelectedItem.ToString();
				}
				else
                {
					this.inputSSIDTextBox.Text = "";
				}
			}
		}

		/// <summary>
		/// Marking paste as handled stops the box's default paste; other commands pass through.
		/// </summary>
		private void ProhibitPaste(object sender, ExecutedRoutedEventArgs e)
		{
			// Block paste to password
			if (e.Command == ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// An empty SSID leaves the rule label black but still disables the button; forbidden
		/// characters turn the label red and also disable it.
		/// </summary>
		private void inputSSIDTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			string ssid = (sender as TextBox).Text;

			// Show the SSID rule label in red if the SSID contains forbidden characters.
			if (McwPortInfo.ContainsSsidForbiddenChars(ssid))
			{
				this.label_SSID_Description.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
			}
			else
			{
				this.label_SSID_Description.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
			}

			// Setup button disabled if the SSID breaks the configuration rule or is empty.
			if ( McwPortInfo.ContainsSsidForbiddenChars(ssid) || string.IsNullOrEmpty(ssid) )
			{
				this.setupButton.IsEnabled = false;
			}
			else
			{
				this.setupButton.IsEnabled = true;
			}
		}
	}
}
