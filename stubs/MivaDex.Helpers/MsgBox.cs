// Stand-in for the maker's MivaDex.Helpers.MsgBox (not in the tree): a message box provider over
// System.Windows.Forms.MessageBox, with the members the parts call.
using System.Windows.Forms;

namespace MivaDex.Helpers.MsgBox
{
    public interface IMsgBoxProvider
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }

    public interface IFactory
    {
        IMsgBoxProvider New_MsgBoxProvider();
    }

    public sealed class Factory : IFactory
    {
        public static readonly IFactory I = new Factory();

        public IMsgBoxProvider New_MsgBoxProvider()
        {
            return new MsgBoxProvider();
        }
    }
}

namespace MivaDex.Helpers
{
    internal class MsgBoxProvider : MsgBox.IMsgBoxProvider
    {
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
