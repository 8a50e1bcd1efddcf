using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Bluetooth_Utility_WPF
{
    /// <summary>
    /// A TextBox that refuses typed or pasted text not matching FilterPattern (a regular
    /// expression over the inserted text; none means anything goes) and then raises
    /// InputRejectedEvent. MaxLength is TextBox's own.
    /// </summary>
    public class InputLimitedTextBox : TextBox
    {
        public string FilterPattern { get; set; }

        public event EventHandler<InputRejectedEventArgs> InputRejectedEvent;

        public InputLimitedTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!Accepts(e.Text))
            {
                e.Handled = true;
                InputRejectedEvent?.Invoke(this, new InputRejectedEventArgs());
                return;
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>A space does not raise PreviewTextInput in a TextBox, so it is checked here.</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Space && !Accepts(" "))
            {
                e.Handled = true;
                InputRejectedEvent?.Invoke(this, new InputRejectedEventArgs());
                return;
            }
            base.OnPreviewKeyDown(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!Accepts(e.DataObject.GetData(DataFormats.UnicodeText) as string ?? ""))
            {
                e.CancelCommand();
                InputRejectedEvent?.Invoke(this, new InputRejectedEventArgs());
            }
        }

        private bool Accepts(string text)
        {
            return string.IsNullOrEmpty(FilterPattern) || text.Length == 0 || Regex.IsMatch(text, FilterPattern);
        }
    }

    public class InputRejectedEventArgs : EventArgs
    {
    }
}
