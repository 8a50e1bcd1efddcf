using System.Windows;
using System.Windows.Input;
using LabelSetup.ViewModel;

namespace LabelSetup;
/// <summary>
/// MainWindow.xaml の相互作用ロジック
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// 画面のビューモデル
    /// </summary>
    MainWindowViewModel Model { get; set; }


    public MainWindow(string[] args)
    {
        // 設定の復元
        AppSettings.RestoreSettings();

        InitializeComponent();
        // args[1] is the printer name, the same argument App uses for the mutex name.
        Model = new(args[1]);
        this.DataContext = Model;
    }

    // Hovering over a width or height box shows its overlay in the preview.
    private void Width_MouseEnter(object sender, MouseEventArgs e) => Model.OnMouseEnterWidth();
    private void Width_MouseLeave(object sender, MouseEventArgs e) => Model.OnMouseLeaveWidth();
    private void Height_MouseEnter(object sender, MouseEventArgs e) => Model.OnMouseEnterHeight();
    private void Height_MouseLeave(object sender, MouseEventArgs e) => Model.OnMouseLeaveHeight();
}
