/*
 * Backs the dialog that names a new user-defined paper. Each edit of the name re-checks it and
 * enables OK only for a usable name. OK adds the paper through the printer manager using the
 * model's default width, then raises CloseRequest with the outcome and the name; cancel raises it
 * with false and an empty name.
 */
using LabelSetup.Util;
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using Reactive.Bindings;
using System;
using System.Windows.Input;
using Win32 = PrinterPaperUtility.Win32Spooler;

namespace LabelSetup.ViewModel;

public class AddPaperWindowViewModel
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
    /// 追加する用紙名
    /// </summary>
    public ReactivePropertySlim<string> PaperName { get; set; } = new("");

    /// <summary>
    /// 「はい」ボタンがクリックされたときに実行されるコマンド
    /// </summary>
    public ICommand OkCommand { get; private set; }

    /// <summary>
    /// 「いいえ」ボタンがクリックされたときに実行されるコマンド
    /// </summary>
    public ICommand CancelCommand { get; private set; }

    /// <summary>
    /// 「はい」ボタンが押下可能か
    /// </summary>
    public ReactivePropertySlim<bool> IsEnabled { get; set; } = new(false);

    /// <summary>
    /// ウインドウを閉じるリクエストイベント
    /// </summary>
    public event Action<bool, string> CloseRequest = (e, _) => { };

    /// <summary>
    /// 初期化処理
    /// </summary>
    public AddPaperWindowViewModel(Win32.PrinterManager printerManager, StarPrinterModel starPrinterModel)
    {
        this.PrinterManager = printerManager;
        this.PrinterModel = starPrinterModel;

        // コマンドの登録
        OkCommand = new DelegateCommand(() =>
        {
            // Adding runs before the close request, which carries whether the add succeeded, so a
            // failed add (a duplicate name, say) hands back no name.
            bool isAddedPaper = AddPaper();
            this.CloseRequest.Invoke(isAddedPaper, PaperName.Value);
        });
        CancelCommand = new DelegateCommand(() => { this.CloseRequest.Invoke(false, ""); });

        // プロパティ変更時の挙動
        this.PaperName.Subscribe((name) =>
        {
            // Subscribing fires at once with the initial empty name, so OK starts disabled.
            if (string.IsNullOrEmpty(name))
            {
                this.IsEnabled.Value = false;
                return;
            }

            // Counts ASCII characters as 1 and all others as 2, capped at 31: "ABC" is 3, fifteen
            // Japanese characters are 30 and pass, sixteen are 32 and fail.
            int length = 0;
            foreach (var c in name)
            {
                if (c <= 127)
                {
                    length += 1;
                }
                else
                {
                    length += 2;
                }
            }

            if (31 < length)
            {
                this.IsEnabled.Value = false;
                return;
            }

            // A name that starts or ends with a space is rejected.
            if (name.StartsWith(" ") || name.EndsWith(" "))
            {
                this.IsEnabled.Value = false;
                return;
            }

            this.IsEnabled.Value = true;
        });
    }

    /// <summary>
    /// ユーザー定義用紙を追加する。
    /// </summary>
    bool AddPaper()
    {
        // Falls back to 72.0 when the printer model has no entry in the spec table; the height is
        // fixed at 200, and the manager's return value tells whether the add took place.
        double width = 72.0;
        if (PrinterSpec.SpecDictionary.ContainsKey(this.PrinterModel))
        {
            width = PrinterSpec.SpecDictionary[this.PrinterModel].DefaultPrintableWidth;
        }
        return this.PrinterManager.AddUserDefinedPaper(this.PaperName.Value, width, 200);
    }
}
