/*
 * Hosts a dialog that works through AddPaperWindowViewModel and closes it when the view model
 * raises CloseRequest. PaperName is set only when that event reports an added paper. DialogResult
 * is then set to the reported flag, so a true or false report closes the dialog either way.
 */
using LabelSetup.ViewModel;
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.Win32Spooler;
using System.Windows;

namespace LabelSetup
{
    /// <summary>
    /// AddPaperWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AddPaperWindow : Window
    {
        public string PaperName { get; private set; } = "";

        private AddPaperWindowViewModel Model { get; set; }

        public AddPaperWindow(PrinterManager printerManager, PrinterPaperUtility.Enum.StarPrinterModel starPrinterModel)
        {
            this.InitializeComponent();

            this.Model = new AddPaperWindowViewModel(printerManager, starPrinterModel);

            this.Model.CloseRequest += (isAddedPaper, paperName) => 
            {
                // A paper that was not added leaves PaperName as the empty string it started with.
                if (isAddedPaper == true) 
                {
                    this.PaperName = paperName;
                }
                
                this.DialogResult = isAddedPaper;
            };

            this.DataContext = this.Model;
        }
    }
}
