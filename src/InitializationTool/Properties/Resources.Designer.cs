namespace InitializationTool.Properties {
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
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InitializationTool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Remote Utility の設定ツール と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string AssistToolName {
            get {
                return ResourceManager.GetString("AssistToolName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイアウォールの設定に失敗しました。\nファイアウォールを無効化または受付ポートの通信を許可してください。 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorMsgFirewall {
            get {
                return ResourceManager.GetString("ErrorMsgFirewall", resourceCulture);
            }
        }

        /// <summary>
        ///   入力されたホスト名は利用できません。 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorMsgHostnameInvalid {
            get {
                return ResourceManager.GetString("ErrorMsgHostnameInvalid", resourceCulture);
            }
        }

        /// <summary>
        ///   数値以外の値は入力できません。 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorMsgInvalidNum {
            get {
                return ResourceManager.GetString("ErrorMsgInvalidNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定できるポート番号は と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorMsgPortNumberLimit {
            get {
                return ResourceManager.GetString("ErrorMsgPortNumberLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remote Utility 設定ツールを開始出来ませんでした。Remote Utility を再インストールしてください。 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ErrorMsgProcessStart {
            get {
                return ResourceManager.GetString("ErrorMsgProcessStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remote Utility と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kAppName {
            get {
                return ResourceManager.GetString("kAppName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   cmd /r wmic /locale:ms_407 bios get SerialNumber と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kHkpcParamGetSerialNo {
            get {
                return ResourceManager.GetString("kHkpcParamGetSerialNo", resourceCulture);
            }
        }
        
        /// <summary>
        /// C:\Program Files\RemoteUtility\InitializationTool\InitializationTool.exe に類似した文字列を検索します。
        /// </summary>
        public static string kInitToolPath {
            get {
                return ResourceManager.GetString("kInitToolPath", resourceCulture);
            }
        }

        /// <summary>
        /// Remote Utility Setup.exe と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kInstallerName {
            get {
                return ResourceManager.GetString("kInstallerName", resourceCulture);
            }
        }

        /// <summary>
        ///   . と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kMachineName {
            get {
                return ResourceManager.GetString("kMachineName", resourceCulture);
            }
        }

        /// <summary>
        ///   InitializationTool のレジストリキーを示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyInitializationTool {
            get {
                return ResourceManager.GetString("kRegKeyInitializationTool", resourceCulture);
            }
        }

        /// <summary>
        ///   PresetSetting1 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyPresetSetting1 {
            get {
                return ResourceManager.GetString("kRegKeyPresetSetting1", resourceCulture);
            }
        }

        /// <summary>
        ///   PresetSetting2 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyPresetSetting2 {
            get {
                return ResourceManager.GetString("kRegKeyPresetSetting2", resourceCulture);
            }
        }

        /// <summary>
        ///   PresetSetting3 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyPresetSetting3 {
            get {
                return ResourceManager.GetString("kRegKeyPresetSetting3", resourceCulture);
            }
        }

        /// <summary>
        ///   SYSTEM\CurrentControlSet\Services\ と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyServiceConfigPath {
            get {
                return ResourceManager.GetString("kRegKeyServiceConfigPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\RxServer と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string kRegKeyUninstall {
            get {
                return ResourceManager.GetString("kRegKeyUninstall", resourceCulture);
            }
        }

        /// <summary>
        ///   インターコムサービス名を示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kSvcNameIntercom {
            get {
                return ResourceManager.GetString("kSvcNameIntercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルクリーナーサービス名を示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kSvcNameRxFileCleaner {
            get {
                return ResourceManager.GetString("kSvcNameRxFileCleaner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Rx ストリームマネージャサービス名を示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kSvcNameRxStreamManager {
            get {
                return ResourceManager.GetString("kSvcNameRxStreamManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ホストリソースモニタサービス名を示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kSvcNameSystemMonitor {
            get {
                return ResourceManager.GetString("kSvcNameSystemMonitor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Tx ストリームマネージャサービス名を示すローカライズされた文字列を検索します。
        /// </summary>
        public static string kSvcNameTxStreamManager {
            get {
                return ResourceManager.GetString("kSvcNameTxStreamManager", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Remote Utilityで使用するポートを開放しました。ファイアウォールのセキュリティ設定を元に戻してください。 と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OpenFirewallMsg {
            get {
                return ResourceManager.GetString("OpenFirewallMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [任意]通知する カメラASの値, と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PresetSetting1 {
            get {
                return ResourceManager.GetString("PresetSetting1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [任意]通知する アプリ名, と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PresetSetting2 {
            get {
                return ResourceManager.GetString("PresetSetting2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   [任意]同時アクセス可能数, と類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PresetSetting3 {
            get {
                return ResourceManager.GetString("PresetSetting3", resourceCulture);
            }
        }
    }
}
