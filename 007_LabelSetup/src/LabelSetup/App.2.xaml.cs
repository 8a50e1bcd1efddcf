/*
 * Enforces one running instance per command-line target: a named system-wide mutex built from the
 * first argument is claimed before WPF startup runs, a second launch with the same argument shuts
 * down, and exit releases the mutex.
 */
using System;
using System.Threading;
using System.Windows;

namespace LabelSetup
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Non-null only while this instance owns the mutex; OnExit releases it only then.
        /// </summary>
        private Mutex mutex = null;

        private void Application_Startup(object sender, System.Windows.StartupEventArgs e)
        {
            // In many cases, we don't call Close() or Dispose() explicitly,
            // but rather let the garbage collector (GC) pick them up.
            // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/using-dispose#using-disposable-objects-without-calling-dispose
            var mainWindow = new MainWindow(Environment.GetCommandLineArgs());
            mainWindow.Show();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();

            // 二重起動チェック
            bool createNew;
            string mutexName = @"Global\LabelSetup.Program.IsAppAlreadyRunning.NamedMutex.";
            // Backslashes are replaced because only the Global\ prefix may use them; args[1] must
            // exist, since args[0] is the program path.
            mutexName += args[1].Replace('\\', '/');
            mutex = new Mutex(true, mutexName, out createNew);
            if (!createNew)
            {
                // 既に起動していた場合は終了する
                mutex = null;
                // Returning before base.OnStartup keeps Startup handlers from running.
                Application.Current.Shutdown();
                return;
            }

            base.OnStartup(e);
        }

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
    }
}
