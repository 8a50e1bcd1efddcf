namespace RemoteConfigSetting.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスを ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager のインスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RemoteConfigSetting.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの現在のスレッドの CurrentUICulture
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
        
        internal static string Msg_SendingData_Message {
            get {
                return ResourceManager.GetString("Msg_SendingData_Message", resourceCulture);
            }
        }
        
        internal static string Msg_SendingData_Message1 {
            get {
                return ResourceManager.GetString("Msg_SendingData_Message1", resourceCulture);
            }
        }
        
        internal static string Msg_StoreResult_Success_Message {
            get {
                return ResourceManager.GetString("Msg_StoreResult_Success_Message", resourceCulture);
            }
        }
        
        internal static string Msg_StoreResult_Success_Message1 {
            get {
                return ResourceManager.GetString("Msg_StoreResult_Success_Message1", resourceCulture);
            }
        }
        
        internal static string Msg_StoreResult_Success_Title {
            get {
                return ResourceManager.GetString("Msg_StoreResult_Success_Title", resourceCulture);
            }
        }
        
        internal static string Msg_StoreResult_Success_Title1 {
            get {
                return ResourceManager.GetString("Msg_StoreResult_Success_Title1", resourceCulture);
            }
        }
        
        internal static string String_AlreadyRunningUseExisting {
            get {
                return ResourceManager.GetString("String_AlreadyRunningUseExisting", resourceCulture);
            }
        }
        
        internal static string String_AlreadyRunningUseExisting1 {
            get {
                return ResourceManager.GetString("String_AlreadyRunningUseExisting1", resourceCulture);
            }
        }
        
        internal static string String_Button_Abort {
            get {
                return ResourceManager.GetString("String_Button_Abort", resourceCulture);
            }
        }
        
        internal static string String_Button_Cancel {
            get {
                return ResourceManager.GetString("String_Button_Cancel", resourceCulture);
            }
        }
        
        internal static string String_Button_Ignore {
            get {
                return ResourceManager.GetString("String_Button_Ignore", resourceCulture);
            }
        }
        
        internal static string String_Button_No {
            get {
                return ResourceManager.GetString("String_Button_No", resourceCulture);
            }
        }
        
        internal static string String_Button_OK {
            get {
                return ResourceManager.GetString("String_Button_OK", resourceCulture);
            }
        }
        
        internal static string String_Button_Retry {
            get {
                return ResourceManager.GetString("String_Button_Retry", resourceCulture);
            }
        }
        
        internal static string String_Button_Yes {
            get {
                return ResourceManager.GetString("String_Button_Yes", resourceCulture);
            }
        }
        
        internal static string String_Confirm_NewPassword_Message {
            get {
                return ResourceManager.GetString("String_Confirm_NewPassword_Message", resourceCulture);
            }
        }
        
        internal static string String_Failure {
            get {
                return ResourceManager.GetString("String_Failure", resourceCulture);
            }
        }
        
        internal static string String_Failure_Title {
            get {
                return ResourceManager.GetString("String_Failure_Title", resourceCulture);
            }
        }
        
        internal static string String_FirmwareDependency_Warning {
            get {
                return ResourceManager.GetString("String_FirmwareDependency_Warning", resourceCulture);
            }
        }
        
        internal static string String_FirmwareDependency_Warning1 {
            get {
                return ResourceManager.GetString("String_FirmwareDependency_Warning1", resourceCulture);
            }
        }
        
        internal static string String_Form_Title_SingleModelRelease {
            get {
                return ResourceManager.GetString("String_Form_Title_SingleModelRelease", resourceCulture);
            }
        }
        
        internal static string String_Form_Title_SingleModelRelease1 {
            get {
                return ResourceManager.GetString("String_Form_Title_SingleModelRelease1", resourceCulture);
            }
        }
        
        internal static string String_Information_Title {
            get {
                return ResourceManager.GetString("String_Information_Title", resourceCulture);
            }
        }
        
        internal static string String_Input_login_password {
            get {
                return ResourceManager.GetString("String_Input_login_password", resourceCulture);
            }
        }
        
        internal static string String_MessageBoxCaption_Error {
            get {
                return ResourceManager.GetString("String_MessageBoxCaption_Error", resourceCulture);
            }
        }
        
        internal static string String_MessageBoxCaption_Error1 {
            get {
                return ResourceManager.GetString("String_MessageBoxCaption_Error1", resourceCulture);
            }
        }
        
        internal static string String_NewPassword_Message {
            get {
                return ResourceManager.GetString("String_NewPassword_Message", resourceCulture);
            }
        }
        
        internal static string String_PortException {
            get {
                return ResourceManager.GetString("String_PortException", resourceCulture);
            }
        }
        
        internal static string String_PortException1 {
            get {
                return ResourceManager.GetString("String_PortException1", resourceCulture);
            }
        }
        
        internal static string String_PrinterDataSend_Failed {
            get {
                return ResourceManager.GetString("String_PrinterDataSend_Failed", resourceCulture);
            }
        }
        
        internal static string String_PrinterDataSend_Failed1 {
            get {
                return ResourceManager.GetString("String_PrinterDataSend_Failed1", resourceCulture);
            }
        }
    }
}
