/*
 * Contract for modal text and password prompts on Windows Forms; each overload returns the pressed
 * button as a DialogResult and hands back the entered text through an out parameter.
 */
using System.Windows.Forms;

namespace RemoteConfigSetting
{
    public interface IInputBoxProvider
    {
        DialogResult ShowInputBox(IWin32Window parentWindow, string prompt, string title, string defaultResponse, bool acceptsBlankResponse, MessageBoxButtons buttons, out string response);

        DialogResult ShowInputBox(string prompt, string title, string defaultResponse, bool acceptsBlankResponse, MessageBoxButtons buttons, out string response, uint amountOfInputCharacters);

        DialogResult ShowInputPasswordBox(out string response);

        DialogResult ShowInputPasswordBox(IWin32Window parentWindow, out string response);
    }
}
