/*
 * A modal text-input dialog that reproduces MessageBoxButtons layouts on three fixed buttons. The
 * constructor fills buttons from the bottom up and hides unused ones; each click handler maps its
 * button back to a DialogResult for the current layout, which ends the modal loop. Key presses on
 * the text box and buttons are forwarded through OnKeyDown to the form's KeyDown handler, so
 * Escape and Alt+F4 are handled in one place, and okToClose lets that handler veto a close. When
 * blank input is not accepted, the affirmative button tracks whether the text box is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RemoteConfigSetting
{
    public partial class InputBox : Form
    {
        /// <summary>
        /// When false, the affirmative button is disabled whenever the text box is empty.
        /// </summary>
        private bool acceptsBlankResponse;
        private MessageBoxButtons buttons;
        /// <summary>
        /// One-shot close veto: InputBox_KeyDown clears it for layouts without a cancel button, and
        /// InputBox_FormClosing cancels the next close and then sets it back to true.
        /// </summary>
        private bool okToClose = true;

        public InputBox(string prompt, string title, string defaultResponse, bool _acceptsBlankResponse, MessageBoxButtons _buttons, uint amountOfInputCharacters)
        {
            this.InitializeComponent();

            this.acceptsBlankResponse = _acceptsBlankResponse;
            this.buttons = _buttons;

            this.pictureBox_Icon.Image = SystemIcons.Question.ToBitmap();
            this.label_Prompt.Text = prompt;
            this.Text = title;
            // The box is capped at amountOfInputCharacters and the default must fit; with a limit
            // of 31, a 32-character default throws ArgumentOutOfRangeException, and a null default
            // fails when its Length is read.
            this.textBox_Input.MaxLength = (int)amountOfInputCharacters;
            if (amountOfInputCharacters >= defaultResponse.Length)
            {
                this.textBox_Input.Text = defaultResponse;
            }
            else
            {
                throw new ArgumentOutOfRangeException("defaultResponse", "defaultResponse is larger then max input");
            }

            // Layouts fill from the bottom: OK uses only the bottom button, two-button layouts use
            // middle and bottom, and only YesNoCancel shows the top one; AbortRetryIgnore is
            // rejected.
            switch (this.buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    throw new ArgumentOutOfRangeException("buttons", "AbortRetryIgnore doesn't make sense here");
                case MessageBoxButtons.OK:
                    this.button_Top.Visible = false;
                    this.button_Middle.Visible = false;
                    this.button_Bottom.Text = Properties.Resources.String_Button_OK;
                    break;
                case MessageBoxButtons.OKCancel:
                    this.button_Top.Visible = false;
                    this.button_Middle.Text = Properties.Resources.String_Button_OK;
                    this.button_Bottom.Text = Properties.Resources.String_Button_Cancel;
                    break;
                case MessageBoxButtons.RetryCancel:
                    this.button_Top.Visible = false;
                    this.button_Middle.Text = Properties.Resources.String_Button_Retry;
                    this.button_Bottom.Text = Properties.Resources.String_Button_Cancel;
                    break;
                case MessageBoxButtons.YesNo:
                    this.button_Top.Visible = false;
                    this.button_Middle.Text = Properties.Resources.String_Button_Yes;
                    this.button_Bottom.Text = Properties.Resources.String_Button_No;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    this.button_Top.Text = Properties.Resources.String_Button_Yes;
                    this.button_Middle.Text = Properties.Resources.String_Button_No;
                    this.button_Bottom.Text = Properties.Resources.String_Button_Cancel;
                    break;
            }
            // Sets the initial enabled state from the default text; an empty default with blank
            // input not accepted starts with the affirmative button disabled.
            this.ControlAffermativeButtonOnResponse();
        }

        /// <summary>
        /// The top button is visible only in YesNoCancel, so that is the one case that sets a
        /// result.
        /// </summary>
        private void button_Top_Click(object sender, System.EventArgs e)
        {
            switch (this.buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    break;
                case MessageBoxButtons.OK:
                    break;
                case MessageBoxButtons.OKCancel:
                    break;
                case MessageBoxButtons.RetryCancel:
                    break;
                case MessageBoxButtons.YesNo:
                    break;
                case MessageBoxButtons.YesNoCancel:
                    this.DialogResult = DialogResult.Yes;
                    break;
            }
        }

        /// <summary>
        /// Middle is the affirmative button in two-button layouts and No in YesNoCancel; in the OK
        /// layout it is hidden.
        /// </summary>
        private void button_Middle_Click(object sender, System.EventArgs e)
        {
            switch (this.buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    break;
                case MessageBoxButtons.OK:
                    break;
                case MessageBoxButtons.OKCancel:
                    this.DialogResult = DialogResult.OK;
                    break;
                case MessageBoxButtons.RetryCancel:
                    this.DialogResult = DialogResult.Retry;
                    break;
                case MessageBoxButtons.YesNo:
                    this.DialogResult = DialogResult.Yes;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    this.DialogResult = DialogResult.No;
                    break;
            }
        }

        /// <summary>
        /// Bottom is OK in the single-button layout and the negative or cancel choice in every
        /// other layout, which is why InputBox_KeyDown clicks it for Escape.
        /// </summary>
        private void button_Bottom_Click(object sender, System.EventArgs e)
        {
            switch (this.buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    break;
                case MessageBoxButtons.OK:
                    this.DialogResult = DialogResult.OK;
                    break;
                case MessageBoxButtons.OKCancel:
                    this.DialogResult = DialogResult.Cancel;
                    break;
                case MessageBoxButtons.RetryCancel:
                    this.DialogResult = DialogResult.Cancel;
                    break;
                case MessageBoxButtons.YesNo:
                    this.DialogResult = DialogResult.No;
                    break;
                case MessageBoxButtons.YesNoCancel:
                    this.DialogResult = DialogResult.Cancel;
                    break;
            }
        }

        /// <summary>
        /// InputBoxProvider reads this after the dialog closes, whatever button was used.
        /// </summary>
        public string Response
        {
            get { return this.textBox_Input.Text; }
        }

        private void textBox_Input_TextChanged(object sender, System.EventArgs e)
        {
            this.ControlAffermativeButtonOnResponse();
        }

        /// <summary>
        /// Picks the same affirmative button that Return clicks in textBox_Input_KeyDown, so both
        /// agree on which button accepts the input.
        /// </summary>
        private void ControlAffermativeButtonOnResponse()
        {
            if (this.acceptsBlankResponse == false)
            {
                var about = (Button)null;
                switch (this.buttons)
                {
                    case MessageBoxButtons.OK:
                        about = this.button_Bottom;
                        break;
                    case MessageBoxButtons.OKCancel:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.RetryCancel:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.YesNo:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        about = this.button_Top;
                        break;
                }
                // Only an exactly empty string disables the button; a single space enables it.
                if (this.textBox_Input.Text == "")
                {
                    about.Enabled = false;
                }
                else
                {
                    about.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Forwards the key to the form first so Escape and Alt+F4 also work while typing, then
        /// turns Return into a click on the layout's affirmative button.
        /// </summary>
        private void textBox_Input_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
            var about = (Button)null;
            if (e.KeyCode == Keys.Return)
            {
                // Raise button click if return is pressed
                switch (this.buttons)
                {
                    case MessageBoxButtons.OK:
                        about = this.button_Bottom;
                        break;
                    case MessageBoxButtons.OKCancel:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.RetryCancel:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.YesNo:
                        about = this.button_Middle;
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        about = this.button_Top;
                        break;
                }

                about.PerformClick();
            }
        }

        private void InputBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Alt+F4 press the cancel or negative button where the layout has one; in
            // OK and YesNo they instead arm the close veto, so a close raised by the key is
            // cancelled.
            if ((e.Alt && e.KeyCode == Keys.F4) || e.KeyCode == Keys.Escape)
            {
                switch (this.buttons)
                {
                    case MessageBoxButtons.OKCancel:
                        this.button_Bottom.PerformClick();
                        break;
                    case MessageBoxButtons.RetryCancel:
                        this.button_Bottom.PerformClick();
                        break;
                    case MessageBoxButtons.YesNoCancel:
                        this.button_Bottom.PerformClick();
                        break;
                    default:
                        // The user should not be able to cancel
                        this.okToClose = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Lets key presses on a focused button reach InputBox_KeyDown, as for the text box.
        /// </summary>
        private void button_Top_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        private void button_Middle_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        private void button_Bottom_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        /// <summary>
        /// Rearms the veto on every closing attempt, so one keystroke blocks at most one close.
        /// </summary>
        private void InputBox_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.okToClose == false)
            {
                e.Cancel = true;
            }
            this.okToClose = true;
        }
    }
}
