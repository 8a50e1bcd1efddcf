namespace MivaDex.WindowsPrintingController.Configuration3.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder が ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MivaDex.WindowsPrintingController.Configuration3.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての リソース ルックアップの現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Icon AppIcon {
            get {
                object obj = ResourceManager.GetObject("AppIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string String_AlreadyRunningUseExisting {
            get {
                return ResourceManager.GetString("String_AlreadyRunningUseExisting", resourceCulture);
            }
        }
        
        internal static string String_AppInitializationFailed {
            get {
                return ResourceManager.GetString("String_AppInitializationFailed", resourceCulture);
            }
        }
        
        internal static string String_BiDirectionalPrint {
            get {
                return ResourceManager.GetString("String_BiDirectionalPrint", resourceCulture);
            }
        }
        
        internal static string String_CustomizedSettings {
            get {
                return ResourceManager.GetString("String_CustomizedSettings", resourceCulture);
            }
        }
        
        internal static string String_DefaultSettingsSaveFailure {
            get {
                return ResourceManager.GetString("String_DefaultSettingsSaveFailure", resourceCulture);
            }
        }
        
        internal static string String_Failure {
            get {
                return ResourceManager.GetString("String_Failure", resourceCulture);
            }
        }
        
        internal static string String_JobProgressTimeout_Info {
            get {
                return ResourceManager.GetString("String_JobProgressTimeout_Info", resourceCulture);
            }
        }
        
        internal static string String_MessageBoxCaption_Error {
            get {
                return ResourceManager.GetString("String_MessageBoxCaption_Error", resourceCulture);
            }
        }
        
        internal static string String_PaperNearEndStatusName1 {
            get {
                return ResourceManager.GetString("String_PaperNearEndStatusName1", resourceCulture);
            }
        }
        
        internal static string String_PaperNearEndStatusName2 {
            get {
                return ResourceManager.GetString("String_PaperNearEndStatusName2", resourceCulture);
            }
        }
        
        internal static string String_PrinterStatusUpdateInterval_Info {
            get {
                return ResourceManager.GetString("String_PrinterStatusUpdateInterval_Info", resourceCulture);
            }
        }
        
        internal static string String_SettingIsEmpty_Warning {
            get {
                return ResourceManager.GetString("String_SettingIsEmpty_Warning", resourceCulture);
            }
        }
        
        internal static string String_SettingsSaveFailure {
            get {
                return ResourceManager.GetString("String_SettingsSaveFailure", resourceCulture);
            }
        }
        
        internal static string String_SettingsStoreUnavailable {
            get {
                return ResourceManager.GetString("String_SettingsStoreUnavailable", resourceCulture);
            }
        }
        
        internal static string String_SomeSettingsNotRegistered {
            get {
                return ResourceManager.GetString("String_SomeSettingsNotRegistered", resourceCulture);
            }
        }
        
        internal static string String_Warning {
            get {
                return ResourceManager.GetString("String_Warning", resourceCulture);
            }
        }
    }
}
