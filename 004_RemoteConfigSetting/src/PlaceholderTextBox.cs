/*
 * Text box that restricts input to a fixed character set and, when empty, shows hint text in a
 * colour halfway between the text and background colours. Typed characters are filtered in
 * OnKeyPress, while paste and context-menu messages are checked against the clipboard in WndProc
 * using the same pattern.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RemoteConfigSetting
{
	public class PlaceholderTextBox : TextBox
	{
		private const int WM_PASTE = 770;
		private const int WM_CONTEXTMENU = 123;
		/// <summary>
		/// Accepts one or more characters taken only from letters, digits, space and the listed
		/// punctuation, so an empty string never matches.
		/// </summary>
		private const string AvailableCharactersPattern = "^[a-zA-Z0-9 !\"#$%'()*+,\\-./:;<=>?@[\\\\\\]^_`{|}~]+$";
		private System.ComponentModel.IContainer components;
		private string _placeholder = string.Empty;
		public PlaceholderTextBox()
			: base()
		{
			InitializeComponent();
		}
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Call original implementation
			base.OnPaint(pe);
		}
		public string Placeholder
		{
			get { return _placeholder; }
			set
			{
				_placeholder = value; this.Invalidate(
				);
			}
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Codes 32 to 126 pass; every other character is blocked unless it is backspace,
			// Ctrl+C, or a Ctrl+V that the clipboard check does not reject.
			if ((32 <= e.KeyChar && e.KeyChar <= 126) == false)
			{
				if (e.KeyChar == '\b' || e.KeyChar == 3)//  Backspace key or Ctrl+c
				{
					//Nop
				}
				else if (e.KeyChar == 22)//  Ctrl+v
				{
					try
					{
						if (Clipboard.ContainsText())
						{
							string strValue = Clipboard.GetText();
							if (string.IsNullOrEmpty(strValue))
							{
								e.Handled = true;
							}
							if (!System.Text.RegularExpressions.Regex.IsMatch(strValue, AvailableCharactersPattern))
							{
								e.Handled = true;
							}
						}
					}
					catch (Exception)
					{
						e.Handled = true;
					}
				}
				else
				{
					e.Handled = true;
				}
			}
		}

		protected override void WndProc(ref Message m)
		{
			bool control_extra_process = false;
			// 0xF is the paint message; the hint is drawn after the base paint, and only when the
			// box is enabled, editable, unfocused and empty, with a non-empty placeholder.
			if (m.Msg == 0xF && this.Enabled == true && this.ReadOnly == false && this.Focused == false && _placeholder != null && _placeholder.Length > 0 && this.TextLength == 0)
			{
				base.WndProc(ref m);
				using (Graphics graphics = this.CreateGraphics())
				{
					graphics.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
					// Each channel is half the foreground plus half the background, e.g. black
					// text on white gives alpha 254 and RGB 127.
					Color color = Color.FromArgb(((((this.ForeColor.A >> 1) + (this.BackColor.A >> 1))) & 0xFF), ((((this.ForeColor.R >> 1) + (this.BackColor.R >> 1))) & 0xFF), ((((this.ForeColor.G >> 1) + (this.BackColor.G >> 1))) & 0xFF), ((((this.ForeColor.B >> 1) + (this.BackColor.B >> 1))) & 0xFF));
					graphics.DrawString(_placeholder, this.Font, new SolidBrush(color), 1, 1);
				}
				return;
			}
			switch (m.Msg)
			{
				case WM_CONTEXTMENU:
				case WM_PASTE:
					control_extra_process = true;
					break;
			}

			// Clipboard text that is empty or fails the pattern swallows the message with a zero
			// result, so neither the paste nor the menu happens.
			if (control_extra_process == true)
			{
				if (Clipboard.ContainsText())
				{
					string strValue = Clipboard.GetText();
					if (string.IsNullOrEmpty(strValue))
					{
						m.Result = System.IntPtr.Zero;
						return;
					}
					if (!System.Text.RegularExpressions.Regex.IsMatch(strValue, AvailableCharactersPattern))
					{
						m.Result = System.IntPtr.Zero;
						return;
					}
				}
			}
			base.WndProc(ref m);

		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region description for PlaceholderTextBox
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
