/*
 * Backs a dialog for choosing, deleting or adding printer paper forms. The form list and a
 * parallel name list come from PrinterManager. Changing the selected index picks a form, whose
 * size is shown in mm or inches and whose user-defined flag enables deletion. Deleting reloads
 * both lists, while adding opens a modal AddPaperWindow and forwards the new paper name through
 * CloseRequest.
 */
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using PrinterPaperUtility.Win32Spooler;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows.Input;
using static PrinterPaperUtility.Win32Spooler.PrinterManager;

namespace LabelSetup.ViewModel
{
    public class AddDeletePaperWindowViewModel
    {
        // ロジックを実装するためのメンバ
        private PrinterManager PrinterManager;
        private StarPrinterModel PrinterModel;
        /// <summary>
        /// Millimetres per inch, used to convert displayed sizes.
        /// </summary>
        private const double Inch = 25.4;

        public ICommand AddCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }

        public ReactivePropertySlim<List<FormInfo1>> FormInfoList { get; set; } = new ReactivePropertySlim<List<FormInfo1>>();
        public ReactivePropertySlim<FormInfo1> SelectedFormInfo { get; set; } = new ReactivePropertySlim<FormInfo1>();
        public ReactivePropertySlim<List<string>> FormInfoNameList { get; set; } = new ReactivePropertySlim<List<string>>();
        public ReactivePropertySlim<int> SelectedFormInfoIndex { get; set; } = new ReactivePropertySlim<int>(0);
        public ReactivePropertySlim<string> Width { get; set; } = new ReactivePropertySlim<string>("0.0");
        public ReactivePropertySlim<string> Height { get; set; } = new ReactivePropertySlim<string>("0.0");
        public ReactivePropertySlim<string> Units { get; set; } = new ReactivePropertySlim<string>("mm");
        public ReactivePropertySlim<bool> IsAvailableDelete { get; set; } = new ReactivePropertySlim<bool>(false);

        public event Action<string> CloseRequest = _ => { };

        public AddDeletePaperWindowViewModel(PrinterManager printerManager, StarPrinterModel starPrinterModel, bool isUnitsMm)
        {
            PrinterManager = printerManager;
            PrinterModel = starPrinterModel;
            // The lists must be filled before the index subscription below runs, since that
            // subscription reads FormInfoList.
            InitializeSettings();

            Units.Value = isUnitsMm ? "mm" : "inch";

            AddCommand = new Util.DelegateCommand(() =>
            {
                AddPaper();
            });
            DeleteCommand = new Util.DelegateCommand(() =>
            {
                DeletePaper();
            });


            // SelectedFormInfo の値が変更されたときのコールバック
            SelectedFormInfo.Subscribe(formInfo =>
            {
                // Sizes are divided by 1000 to get millimetres rounded to one decimal. A form of
                // 72000 by 200000 shows as 72.0 and 200.0 mm, or as 2.83 and 7.87 inches.
                var width = Math.Round(formInfo.Size.width / 1000.0, 1);
                var height = Math.Round(formInfo.Size.height / 1000.0, 1);

                if (isUnitsMm)
                {
                    Width.Value = width.ToString("F" + 1.ToString());
                    Height.Value = height.ToString("F" + 1.ToString());
                }
                else
                {
                    Width.Value = Math.Round(width / Inch, 2).ToString("F" + 2.ToString());
                    Height.Value = Math.Round(height / Inch, 2).ToString("F" + 2.ToString());
                }

                // Only user-defined forms may be deleted; this overrides the true set by the index
                // handler, which runs first.
                IsAvailableDelete.Value = PrinterManager.IsUserDefinedPaper(formInfo);
            });
            // The current index is delivered on subscription, so index 0 selects the first form
            // during construction.
            SelectedFormInfoIndex.Subscribe((int index) =>
            {
                if (0 <= index && index < FormInfoList.Value.Count)
                {
                    IsAvailableDelete.Value = true;
                    SelectedFormInfo.Value = FormInfoList.Value[index];
                }
                else
                {
                    // An index outside the list, such as -1 when nothing is selected, clears the
                    // size to 0.0 (mm) or 0.00 (inch) and disables delete.
                    IsAvailableDelete.Value = false;

                    var width = 0.0;
                    var height= 0.0;

                    if (isUnitsMm)
                    {
                        Width.Value = width.ToString("F" + 1.ToString());
                        Height.Value = height.ToString("F" + 1.ToString());
                    }
                    else
                    {
                        Width.Value = Math.Round(width / Inch, 2).ToString("F" + 2.ToString());
                        Height.Value = Math.Round(height / Inch, 2).ToString("F" + 2.ToString());
                    }
                }
            });
        }

        private void InitializeSettings()
        {
            // 用紙のリストを取得する
            FormInfoList = new ReactivePropertySlim<List<FormInfo1>>(new List<FormInfo1>());
            var formInfoList = PrinterManager.GetFormInfoList();
            FormInfoList.Value = formInfoList;

            var formNameList = new List<string>();
            foreach (var formInfo in formInfoList)
            {
                formNameList.Add(formInfo.pName);
            }
            // Names keep the order of FormInfoList, so an index into either list refers to the
            // same form.
            FormInfoNameList.Value = formNameList;
        }

        private void AddPaper()
        {
            var win = new AddPaperWindow(PrinterManager, PrinterModel);
            win.Closing += (sender, e) =>
            {
                var dlg = ((AddPaperWindow)sender).DialogResult;
                // DialogResult is true only when the add dialog was confirmed; cancelling raises
                // nothing.
                if (dlg == true)
                {
                    var selectedPaper = win.PaperName;
                    CloseRequest.Invoke(selectedPaper);
                }
            };
            // Blocks until the add dialog closes.
            win.ShowDialog();
        }

        private void DeletePaper()
        {
            if (0 <= SelectedFormInfoIndex.Value)
            {
                // Deletes by the selected form's name, then rebuilds both lists so the removed
                // form disappears.
                PrinterManager.DeleteUserDefinedPaper(SelectedFormInfo.Value.pName);
                InitializeSettings();
            }
        }
    }
}
