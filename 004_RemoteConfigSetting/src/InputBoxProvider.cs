/*
 * Implements IInputBoxProvider by building a dialog, showing it modally, then returning its
 * DialogResult with the entered text in response. The owner-window overload of ShowInputBox caps
 * input at 31 characters; the other lets the caller set the cap and shows the dialog without an
 * owner. Both ShowInputPasswordBox overloads use InputNewPasswordForm.
 */
using System.Windows.Forms;

namespace RemoteConfigSetting
{
    internal class InputBoxProvider : IInputBoxProvider
    {
        DialogResult 
            IInputBoxProvider.ShowInputBox(IWin32Window parentWindow, string prompt, string title, string defaultResponse, bool acceptsBlankResponse,
                                            MessageBoxButtons buttons, out string response) 
        {
            var iinputbox = new InputBox(prompt, title, defaultResponse, acceptsBlankResponse, buttons, 31);
            iinputbox.ShowDialog(parentWindow);
            // Response is read whatever the result, so a cancelled text dialog still returns the
            // typed text.
            response = iinputbox.Response;
            return iinputbox.DialogResult;
        }

        DialogResult
            IInputBoxProvider.ShowInputBox(string prompt, string title, string defaultResponse, bool acceptsBlankResponse,
                                            MessageBoxButtons buttons, out string response, uint amountOfInputCharacters)
        {
            var iinputbox = new InputBox(prompt, title, defaultResponse, acceptsBlankResponse, buttons, amountOfInputCharacters);
            iinputbox.ShowDialog();
            response = iinputbox.Response;
            return iinputbox.DialogResult;
        }

        DialogResult
            IInputBoxProvider.ShowInputPasswordBox(IWin32Window parentWindow, out string response)
        {
            var iinputbox = new InputNewPasswordForm();
            iinputbox.ShowDialog(parentWindow);
            // NewLoginPassword is set only by the OK button, so after Cancel this response is
            // null.
            response = iinputbox.NewLoginPassword;
            return iinputbox.DialogResult;
        }

        DialogResult
            IInputBoxProvider.ShowInputPasswordBox(out string response)
        {
            var iinputbox = new InputNewPasswordForm();
            iinputbox.ShowDialog();
            response = iinputbox.NewLoginPassword;
            return iinputbox.DialogResult;
        }
    }
}
