/*
 * Backs the dialog that lists the printer's paper forms, shows the selected form's size and lets
 * user-defined forms be deleted or a new one be added. The form list and the name list for the
 * combo box are loaded from the printer manager at construction and again after each delete.
 * Picking an index selects the matching form, and that sets the width and height text and decides
 * whether delete is enabled. Adding opens a separate modal dialog and, on success, passes the new
 * name out through CloseRequest.
 */
using LabelSetup.Util;
using PrinterPaperUtility.Enum;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows.Input;
using Win32 = PrinterPaperUtility.Win32Spooler;

namespace LabelSetup.ViewModel;

public class AddDeletePaperWindowViewModel
{
    /// <summary>
    /// プリンタ操作ユーティリティ
    /// </summary>
    private Win32.PrinterManager PrinterManager { get; set; }
    /// <summary>
    /// プリンタの機種
    /// </summary>
    private StarPrinterModel PrinterModel { get; set; }

    /// <summary>
    /// 1インチあたりのミリメートル
    /// </summary>
    private const double Inch = 25.4;

    /// <summary>
    /// 「追加」ボタンがクリックされたときに実行されるコマンド
    /// </summary>
    public ICommand AddCommand { get; private set; }

    /// <summary>
    /// 「削除」ボタンがクリックされたときに実行されるコマンド
    /// </summary>
    public ICommand DeleteCommand { get; private set; }

    /// <summary>
    /// 用紙情報リスト
    /// </summary>
    public ReactivePropertySlim<List<Win32.PrinterManager.FormInfo1>> FormInfoList { get; set; } = new(null);

    /// <summary>
    /// 選択されている用紙情報
    /// </summary>
    public ReactivePropertySlim<Win32.PrinterManager.FormInfo1> SelectedFormInfo { get; set; } = new();

    /// <summary>
    /// 用紙名リスト
    /// </summary>
    public ReactivePropertySlim<List<string>> FormInfoNameList { get; set; } = new();

    /// <summary>
    /// 選択されている用紙名のインデックス
    /// </summary>
    public ReactivePropertySlim<int> SelectedFormInfoIndex { get; set; } = new(0);

    /// <summary> 用紙幅 </summary>
    public ReactivePropertySlim<string> Width { get; set; } = new("0.0");

    /// <summary> 用紙高さ </summary>
    public ReactivePropertySlim<string> Height { get; set; } = new("0.0");

    /// <summary> 用紙寸法単位 </summary>
    public ReactivePropertySlim<string> Units { get; set; } = new("mm");

    /// <summary>
    /// 用紙削除のボタンが押下可能か
    /// </summary>
    public ReactivePropertySlim<bool> IsAvailableDelete { get; set; } = new(false);

    /// <summary>
    /// ウインドウを閉じるリクエストイベント
    /// </summary>
    public event Action<string> CloseRequest = (e) => { };

    /// <summary>
    /// 初期化処理
    /// </summary>
    public AddDeletePaperWindowViewModel(Win32.PrinterManager printerManager, StarPrinterModel starPrinterModel, bool isUnitsMm)
    {
        this.PrinterManager = printerManager;
        this.PrinterModel = starPrinterModel;
        // Loads the lists before the subscriptions below are made, since subscribing to
        // SelectedFormInfoIndex reacts at once to its current value of 0 and reads the list.
        this.InitializeSettings();

        this.Units.Value = isUnitsMm ? "mm" : "inch";

        // コマンドの登録
        AddCommand = new DelegateCommand(() => { AddPaper(); });
        DeleteCommand = new DelegateCommand(() => { DeletePaper(); });

        // プロパティ変更時の挙動
        SelectedFormInfo.Subscribe((formInfo) =>
        {
            // Form sizes are in thousandths of a millimetre and are rounded here to one decimal in
            // millimetres; for inches that rounded value is divided by 25.4 and rounded to two
            // places, so 72000 gives "72.0", or 72.0 / 25.4 = 2.834, shown as "2.83".
            double width = Math.Round(formInfo.Size.width / 1000.0, 1);
            double height = Math.Round(formInfo.Size.height / 1000.0, 1);
            if (isUnitsMm)
            {
                this.Width.Value = width.ToString("F" + 1.ToString());
                this.Height.Value = height.ToString("F" + 1.ToString());
            }
            else
            {
                this.Width.Value = Math.Round(width / Inch, 2).ToString("F" + 2.ToString());
                this.Height.Value = Math.Round(height / Inch, 2).ToString("F" + 2.ToString());
            }
            // Only user-defined forms may be deleted; this replaces the true that the index
            // handler sets just before it selects a new form.
            this.IsAvailableDelete.Value = this.PrinterManager.IsUserDefinedPaper(formInfo);
        });
        SelectedFormInfoIndex.Subscribe((index) =>
        {
            // An index outside the list, such as -1 when nothing is selected, clears the size to
            // zero and disables delete.
            if (0 <= index && index < FormInfoList.Value.Count)
            {
                this.IsAvailableDelete.Value = true;
                this.SelectedFormInfo.Value = this.FormInfoList.Value[index];
                return;
            }

            double width = 0.0;
            double height = 0.0;

            this.IsAvailableDelete.Value = false;
            if (isUnitsMm)
            {
                this.Width.Value = width.ToString("F" + 1.ToString());
                this.Height.Value = height.ToString("F" + 1.ToString());
            }
            else
            {
                this.Width.Value = Math.Round(width / Inch, 2).ToString("F" + 2.ToString());
                this.Height.Value = Math.Round(height / Inch, 2).ToString("F" + 2.ToString());
            }
        });
    }

    /// <summary>
    /// 設定初期化
    /// </summary>
    void InitializeSettings()
    {
        this.FormInfoList = new(new());
        // Called at construction and again after each delete, so the lists show the printer's
        // current forms.
        var formInfoList = this.PrinterManager.GetFormInfoList();
        this.FormInfoList.Value = formInfoList;
        List<string> FormInfoNameList = new();
        foreach (var formInfo in formInfoList)
        {
            FormInfoNameList.Add(formInfo.pName);
        }
        // Assigning a new list object, rather than editing the old one, raises the change notice
        // for bindings; the local of the same name shadows the property, hence the this.
        this.FormInfoNameList.Value = FormInfoNameList;
    }

    /// <summary>
    /// 用紙追加ボタン押下時処理
    /// </summary>
    void AddPaper()
    {
        var addPaperWindow = new AddPaperWindow(this.PrinterManager, this.PrinterModel);
        // The handler is attached before ShowDialog, which blocks until the dialog closes; only a
        // true DialogResult forwards the new name, so a cancel raises nothing.
        addPaperWindow.Closing += (object sender, CancelEventArgs e) =>
        {
            if (addPaperWindow.DialogResult ?? false)
            {
                var paperName = addPaperWindow.PaperName;
                this.CloseRequest.Invoke(paperName);
            }
        };
        addPaperWindow.ShowDialog();
    }

    /// <summary>
    /// 用紙削除ボタン押下時処理
    /// </summary>
    void DeletePaper()
    {
        // A negative index means no selection; the form is deleted by name and then both lists are
        // reloaded.
        if (0 <= this.SelectedFormInfoIndex.Value)
        {
            this.PrinterManager.DeleteUserDefinedPaper(this.SelectedFormInfo.Value.pName);
            InitializeSettings();
        }
    }
}
