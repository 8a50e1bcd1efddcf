using System;
using System.ComponentModel;
using System.Windows;

namespace Bluetooth_Utility_WPF
{
    /// <summary>
    /// Modal progress window over its owner: once shown, runs the work on a background worker and
    /// closes itself when the work ends.
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        private readonly Action work;

        public ProgressBarWindow(Window owner, string message, Action work)
        {
            InitializeComponent();
            Owner = owner;
            Title = Util.GetApplicationTitle();
            MessageTextBlock.Text = message;
            this.work = work;
        }

        /// <summary>Started only once the window is shown, so that it cannot close before ShowDialog opens it.</summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, args) => work?.Invoke();
            worker.RunWorkerCompleted += (s, args) => Close();
            worker.RunWorkerAsync();
        }
    }
}
