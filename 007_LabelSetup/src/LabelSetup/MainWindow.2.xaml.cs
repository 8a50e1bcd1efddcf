/*
 * Builds the main window: settings are restored before the XAML loads, then a view model for the
 * first command-line argument becomes the binding context.
 */
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using PrinterPaperUtility.Win32Spooler;
using System.Windows;
using System.Windows.Controls;

namespace LabelSetup
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        private ViewModel.MainWindowViewModel Model { get; set; }
        public MainWindow(string[] args)
        {
            AppSettings.RestoreSettings();
            InitializeComponent();

            Model = new ViewModel.MainWindowViewModel(args[1]);
            DataContext = Model;
        }
    }
}
