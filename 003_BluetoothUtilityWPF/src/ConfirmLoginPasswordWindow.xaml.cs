using System.Windows;

namespace Bluetooth_Utility_WPF
{
    /// <summary>
    /// Asks for a new login password twice; OK is enabled only when both entries match.
    /// DialogResult is true when the user confirmed; LogingNewPassword then holds it.
    /// </summary>
    public partial class ConfirmLoginPasswordWindow : Window
    {
        public ConfirmLoginPasswordWindow()
        {
            InitializeComponent();
        }

        public string LogingNewPassword
        {
            get { return NewPasswordBox.Password; }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            OkButton.IsEnabled = NewPasswordBox.Password.Length > 0 && NewPasswordBox.Password == ConfirmPasswordBox.Password;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
