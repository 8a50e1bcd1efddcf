/*
 * Shows a modal prompt with a label and an IP address input, and returns the entered address
 * through IPAddress once OK sets DialogResult. The second constructor takes an action, runs it on
 * a BackgroundWorker straight away and closes the window when it ends. Both constructors centre
 * the window on the main window when it has a height, and the system menu is removed once the
 * window handle exists.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// Interaction logic for InputBoxWindow.xaml
    /// </summary>
    public partial class InputBoxWindow : Window
    {

        #region Propeties

        #region Action
        public Action BackgroundAction { get; set; }

        #endregion
        #endregion

        #region constructors

        public InputBoxWindow(string question, string defaultAnswer = "")
        {

            InitializeComponent();

            lblQuestion.Content = question;

            IPAddress = defaultAnswer;

            SetPosition();
        }
        public InputBoxWindow(string question, Action action, string defaultAnswer = "")
        {
            InitializeComponent();
            lblQuestion.Content = question;

            IPAddress = defaultAnswer;


            // The action must be assigned before DoBackgroundAction, because that method returns
            // without starting anything while the action is null.
            BackgroundAction = action;
            DoBackgroundAction();

            SetPosition();
        }

        #endregion
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {

        }

        public string IPAddress
        {
            get { return ipAddressInput.Address; }
            set { ipAddressInput.Address = value; }
        }

        #region MultiThread
        /// <summary>
        /// Run Background thread if BackgroundAction is filled
        /// </summary>
        public void DoBackgroundAction()
        {
            if (BackgroundAction == null) return;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += backgroundWorker_DoWork;
            worker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }
        #endregion

        #region other
        private void SetPosition()
        {



            MainWindow MainWindow = GetMainWindow();

            // A zero height means the main window has not been laid out yet, so no owner is set
            // and the default placement applies.
            if (MainWindow.ActualHeight != 0)
            {
                this.Owner = MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

        }
        private MainWindow GetMainWindow()
        {

            // Throws InvalidCastException if the application's main window is of another type.
            return (MainWindow)Application.Current.MainWindow;


        }
        #endregion

        #region EventHandler
        /// <summary>
        /// This runs on a thread-pool thread, so the action must not touch this window's controls
        /// directly.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (BackgroundAction != null)
            {
                BackgroundAction();
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {


            // When the worker is started from the UI thread, completion is raised back on that
            // thread, which allows the call to Close.
            this.Close();



        }
        #endregion

        #region WindowOptions
        #region Const
        private const int GWL_STYLE = -16,
            WS_SYSMENU = 0x80000;
        #endregion

        #region DllImport
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        #endregion
        #region Overrides
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var hwnd = new WindowInteropHelper(this).Handle;
            var value = GetWindowLong(hwnd, GWL_STYLE);
            // Clearing the WS_SYSMENU bit hides the title-bar menu and the close button. This
            // needs the native handle, which exists only from OnSourceInitialized onward.
            value &= ~WS_SYSMENU;
            SetWindowLong(hwnd, GWL_STYLE, value);
        }
        #endregion
        #endregion
    }


}
