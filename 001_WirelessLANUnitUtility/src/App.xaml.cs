using System;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace WirelessLANUnitUtility
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Mutex
        /// </summary>
        private Mutex mutex;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public App()
        {
            InitializeComponent();

            // 言語設定を呼び出す
            this.SetLanguage();
            Current.Properties["EasySetupGuidePageCount"] = 1;
            Current.Properties["PreviousPage"] = "MainPage";
        }

        /// <summary>
        /// 初期
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // param initiallyOwned: true to give the calling thread initial ownership of the mutex; otherwise, false.     
            // param name: name to mutex     
            // param createdNew: returns true if the mutex is created.
            bool createdNew;
            // The Global\ prefix shares the name across user sessions, so a copy in another
            // session also exits.
            var mutexName = @"Global\WirelessLANUnitUtility.Program.IsAppAlreadyRunning.NamedMutex";
            mutex = new Mutex(true, mutexName, out createdNew);

            // if application already running, shutdown this one     
            if (createdNew == false)
            {
                // This copy does not own the mutex, so clearing it makes OnExit skip ReleaseMutex,
                // which would throw here.
                mutex = null;
                Current.Shutdown();
                return;
            }
            base.OnStartup(e);
        }

        /// <summary>
        /// Exit
        /// </summary>
        /// <param name="e"></param>
        protected override void OnExit(ExitEventArgs e)
        {
            if (mutex == null)
            {
                return;
            }

            mutex.ReleaseMutex();
            mutex.Close();
            mutex = null;

            base.OnExit(e);
        }

        /// <summary>
        /// 言語設定
        /// </summary>
        void SetLanguage()
        {
            var mrd = new ResourceDictionary();

            // Any culture name containing "ja", such as "ja-JP", gets Japanese; all others get the
            // default English dictionary.
            if (CultureInfo.CurrentUICulture.Name.Contains("ja"))
            {
                mrd.Source = new Uri("/Resources/ResourceDictionary.ja.xaml", UriKind.Relative);
            }
            else
            {
                mrd.Source = new Uri("/Resources/ResourceDictionary.xaml", UriKind.Relative);
            }
            // Replaces the dictionary merged in App.xaml, so this must run after
            // InitializeComponent has filled index 0.
            this.Resources.MergedDictionaries[0] = mrd;
        }
    }
}
