/*
 * Backs the dialog that names a new paper: the name is validated as it changes to enable OK, and
 * OK registers the paper with PrinterManager before raising CloseRequest with the result.
 */
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using PrinterPaperUtility.Win32Spooler;
using Reactive.Bindings;
using System.Windows;
using System.Windows.Input;

namespace LabelSetup.ViewModel
{
    public class AddPaperWindowViewModel
    {
        // ロジックを実装するためのメンバ
        private PrinterManager PrinterManager;
        private StarPrinterModel PrinterModel;

        public ReactivePropertySlim<string> PaperName { get; set; } = new ReactivePropertySlim<string>("");
        public ReactivePropertySlim<bool> IsEnabled { get; set; } = new ReactivePropertySlim<bool>(false);

        public ICommand OkCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public event System.Action<bool, string> CloseRequest = (_, __) => { };

        public AddPaperWindowViewModel(PrinterManager printerManager, StarPrinterModel starPrinterModel)
        {
            PrinterManager = printerManager;
            PrinterModel = starPrinterModel;
            OkCommand = new Util.DelegateCommand(() =>
            {
                // The paper is added before notifying, so the listener receives a name that is
                // already registered.
                AddPaper();
                // Notify close request
                CloseRequest.Invoke(true, PaperName.Value);
            });
            CancelCommand = new Util.DelegateCommand(() =>
            {
                // Notify close request
                CloseRequest.Invoke(false, "");
            });

            PaperName.Subscribe(name =>
            {
                if (string.IsNullOrEmpty(name))
                {
                    IsEnabled.Value = false;
                    return;
                }

                int len = 0;
                foreach (var c in name)
                {
                    // Length counts each ASCII character as 1 and every other character as 2, so
                    // three non-ASCII letters followed by "58" count 8; totals over 31 disable OK.
                    len += c <= 127 ? 1 : 2;
                }
                if (31 < len)
                {
                    IsEnabled.Value = false;
                    return;
                }

                // Names with a leading or trailing space are also rejected.
                if (name.StartsWith(" ") || name.EndsWith(" "))
                {
                    IsEnabled.Value = false;
                    return;
                }

                IsEnabled.Value = true;
                return;
            });

        }

        private void AddPaper()
        {
            // Falls back to 72.0 when the printer model has no entry in the spec table.
            var defaultWidth = 72.0;

            if (PrinterSpec.SpecDictionary.ContainsKey(PrinterModel))
            {
                defaultWidth = PrinterSpec.SpecDictionary[PrinterModel].DefaultPrintableWidth;
            }

            // The new form uses the model's default printable width and a fixed 200.0 for the
            // other dimension.
            PrinterManager.AddUserDefinedPaper(
                PaperName.Value,
                defaultWidth,
                200.0
                );
        }
    }
}
