using System;
using System.ComponentModel;
using System.Windows;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// Modal progress window: once shown, runs the work on a background worker and closes itself
    /// when the work ends (the BackgroundWorker pattern of InputBoxWindow).
    /// </summary>
    public partial class ProgressBarWindow : Window
    {
        private readonly Action work;

        public ProgressBarWindow(string title, Action work)
        {
            InitializeComponent();
            this.Title = title;
            titleTextBlock.Text = title;
            this.work = work;

            // Centred on the main window once it is on screen, as InputBoxWindow does.
            if (Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
        }

        /// <summary>
        /// Started only once the window is shown, so that it cannot close before ShowDialog opens it.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, args) => work?.Invoke();
            worker.RunWorkerCompleted += (s, args) => this.Close();
            worker.RunWorkerAsync();
        }
    }
}
