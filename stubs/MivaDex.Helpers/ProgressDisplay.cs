// Stand-in for the maker's MivaDex.Helpers.ProgressDisplay (not in the tree): a small window with a
// progress bar that keeps the calling thread's forms disabled while it shows. Show blocks until Close,
// which a worker thread may call at any time, even before Show. It is not a modal dialog: under Mono a
// modal dialog also disables a message box that another thread has open, which then takes no input.
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace MivaDex.Helpers.ProgressDisplay
{
    public interface IProgressDisplay
    {
        string Title { get; set; }
        Size Size { get; set; }
        ProgressBarStyle Style { get; set; }
        int MarqueeAnimationSpeed { get; set; }
        void Show();
        void Show(IWin32Window owner);
        void Close();
    }

    public interface IFactory
    {
        IProgressDisplay New_ProgressDisplay();
    }

    public sealed class Factory : IFactory
    {
        public static readonly IFactory I = new Factory();

        public IProgressDisplay New_ProgressDisplay()
        {
            return new ProgressDisplay();
        }
    }

    internal sealed class ProgressDisplay : IProgressDisplay
    {
        private readonly object sync = new object();
        private Form form;
        private bool closeRequested;

        public string Title { get; set; } = string.Empty;
        public Size Size { get; set; } = new Size(200, 60);
        public ProgressBarStyle Style { get; set; } = ProgressBarStyle.Marquee;
        public int MarqueeAnimationSpeed { get; set; } = 100;

        public void Show()
        {
            Show(null);
        }

        public void Show(IWin32Window owner)
        {
            Form window = new Form
            {
                Text = Title,
                ClientSize = Size,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
            };
            window.Controls.Add(new ProgressBar { Dock = DockStyle.Fill, Style = Style, MarqueeAnimationSpeed = MarqueeAnimationSpeed });
            window.Shown += (s, e) =>
            {
                lock (sync)
                {
                    form = window;
                    if (closeRequested)
                        window.Close();
                }
            };
            // Like a modal dialog on Windows: only this thread's forms are disabled, until the window closes.
            var disabled = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Enabled).ToList();
            bool closed = false;
            window.FormClosed += (s, e) => closed = true;
            using (window)
            {
                disabled.ForEach(f => f.Enabled = false);
                try
                {
                    window.Show(owner);
                    while (!closed)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                }
                finally
                {
                    disabled.ForEach(f => f.Enabled = true);
                }
            }
            lock (sync)
                form = null;
        }

        public void Close()
        {
            lock (sync)
            {
                closeRequested = true;
                if (form != null && form.IsHandleCreated)
                    form.BeginInvoke((Action)form.Close);
            }
        }
    }
}
