/*
 * A modal dialog asking for a new password twice. Both text boxes raise the same TextChanged
 * handler, which enables OK only when the two entries are non-empty and equal; OK then stores the
 * confirmation entry in NewLoginPassword and closes, while Cancel closes leaving it null.
 */
using System;
using System.Windows.Forms;

namespace RemoteConfigSetting
{
    public partial class InputNewPasswordForm : Form
    {
        public string NewLoginPassword { get; private set; }

        public InputNewPasswordForm()
        {
            this.InitializeComponent();
            // Resource strings replace the placeholders set by the designer.
            PlaceholderNewPasswordTextBox.Placeholder = Properties.Resources.String_NewPassword_Message;
            placeholderConfirmInputPasswordTextBox.Placeholder = Properties.Resources.String_Confirm_NewPassword_Message;

        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            NewLoginPassword = placeholderConfirmInputPasswordTextBox.Text;
            Close();
        }

        private void Cancel_button_Click(object sender, EventArgs e)
        {

            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// For example "abc" and "abd" keep OK disabled, and two empty boxes match, yet the second
        /// check still disables OK.
        /// </summary>
        private void placeholderConfirmInputPasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            if( PlaceholderNewPasswordTextBox.Text.Length == placeholderConfirmInputPasswordTextBox.Text.Length &&
                PlaceholderNewPasswordTextBox.Text.Equals(placeholderConfirmInputPasswordTextBox.Text))
            {
                OK_button.Enabled = true;
            }
            else
            {
                OK_button.Enabled = false;
            }

            if( PlaceholderNewPasswordTextBox.Text.Length == 0 || placeholderConfirmInputPasswordTextBox.Text.Length == 0)
            {
                OK_button.Enabled = false;
            }
        }
    }
}
