using System.Windows;

namespace Bluetooth_Utility_WPF
{
    /// <summary>
    /// Asks for the device's login password (or, set up by the caller, its BLE pass key).
    /// DialogResult is true when the user confirmed; LogingPassword then holds the input.
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            PasswordTextBox.InputRejectedEvent += PasswordTextBox_InputRejectedEvent;
        }

        public string DialogTitle
        {
            get { return Title; }
            set { Title = value; }
        }

        /// <summary>Hint shown while the box is empty.</summary>
        public string PlaceHolder
        {
            get { return PlaceHolderTextBlock.Text; }
            set { PlaceHolderTextBlock.Text = value; }
        }

        public string FilterPattern
        {
            get { return PasswordTextBox.FilterPattern; }
            set { PasswordTextBox.FilterPattern = value; }
        }

        /// <summary>Resource key of the message shown when typed text is refused; none shows nothing.</summary>
        public string InputRejectedEventErrorMessage { get; set; }

        public int MaxLength
        {
            get { return PasswordTextBox.MaxLength; }
            set { PasswordTextBox.MaxLength = value; }
        }

        public string LogingPassword
        {
            get { return PasswordTextBox.Text; }
        }

        private void PasswordTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            PlaceHolderTextBlock.Visibility = PasswordTextBox.Text.Length == 0 ? Visibility.Visible : Visibility.Hidden;
            OkButton.IsEnabled = PasswordTextBox.Text.Length > 0;
        }

        private void PasswordTextBox_InputRejectedEvent(object sender, InputRejectedEventArgs e)
        {
            if (!string.IsNullOrEmpty(InputRejectedEventErrorMessage))
            {
                MessageBox.Show((string)Application.Current.FindResource(InputRejectedEventErrorMessage), (string)Application.Current.FindResource("ErrorTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
