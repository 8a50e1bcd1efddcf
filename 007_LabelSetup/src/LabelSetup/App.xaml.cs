/*
 * Prevents a second instance for the same target: startup takes a machine-wide named mutex keyed
 * on the first command-line argument, and exit releases it only in the instance that created it.
 */
using System;
using System.Threading;
using System.Windows;

namespace LabelSetup;
/// <summary>
/// App.xaml の相互作用ロジック
/// </summary>
public partial class App : Application
{
    // アプリケーション同時起動防止
    Mutex mutex;

    private void Application_Startup(object sender, StartupEventArgs e)
    {
        MainWindow window = new(Environment.GetCommandLineArgs());
        window.Show();
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // コマンドライン引数の文字列配列を取得
        var args = Environment.GetCommandLineArgs();

        // 名前付きミューテックスの初期化
        bool createdNew;
        // Needs at least one argument; backslashes become slashes because a backslash is not
        // allowed in the name after the Global\ prefix.
        var mutexName = @"Global\" + "LabelSetup.Program.IsAppAlreadyRunning.NamedMutex." + args[1].Replace('\\', '/');
        mutex = new(true, mutexName, out createdNew);

        if (createdNew == false)
        {
            // 多重起動のため、起動を中止
            mutex = null;
            Current.Shutdown();
            return;
        }

        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        if (mutex == null)
        {
            // 多重起動のため、処理をスキップ
            return;
        }

        mutex.ReleaseMutex();
        mutex.Close();
        mutex = null;

        base.OnExit(e);
    }
}
