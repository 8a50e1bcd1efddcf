/*
 * Hosts a dialog that works through AddDeletePaperWindowViewModel. When the view model raises
 * CloseRequest with a paper name, the window stores that name and sets DialogResult to true. In
 * WPF, setting DialogResult closes a window opened with ShowDialog, so callers read NewPaperName
 * after ShowDialog returns true.
 */
using LabelSetup.ViewModel;
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.Win32Spooler;
using System.Printing;
using System.Windows;


namespace LabelSetup
{
    /// <summary>
    /// AddDeletePaperWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddDeletePaperWindow : Window
    {
        /// <summary>
        /// Stays empty until the view model asks the dialog to close.
        /// </summary>
        public string NewPaperName { get; private set; } = "";

        private AddDeletePaperWindowViewModel Model { get; set; }

        public AddDeletePaperWindow(PrinterManager printerManager, StarPrinterModel starPrinterModel, bool isUnitsMm)
        {
            this.InitializeComponent();

            this.Model = new AddDeletePaperWindowViewModel(printerManager, starPrinterModel, isUnitsMm);

            this.Model.CloseRequest += (newPaperName) =>
            {
                this.NewPaperName = newPaperName;
                this.DialogResult = true;
            };

            this.DataContext = this.Model;
        }
    }
}
