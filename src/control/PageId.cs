namespace InitializationTool.src.control
{
    /// <summary>
    /// 画面ID
    /// </summary>
    public enum PageId
    {
        /// <summary> メインメニュー </summary>
        MAIN_MENU = 0,
        /// <summary> 設定ツールRx画面 </summary>
        SETTING_RX = 0x10,
        /// <summary> 設定ツールSDI画面 </summary>
        SETTING_SDI = 0x11,
        /// <summary> 設定ツールTx画面 </summary>
        SETTING_TX = 0x12,
        /// <summary> 設定ツールIntercom画面 </summary>
        SETTING_INTERCOM= 0x13,
         /// <summary> 設定ツール設定中画面 </summary>
        SETTING_PROGRESS = 0x14,
        /// <summary> 設定ツール設定結果表示画面 </summary>
        SETTING_RESULT = 0x15,
        /// <summary> リセットツール </summary>
        RESET = 0x20,
        /// <summary> リセットツール処理中画面 </summary>
        RESET_PROGRESS = 0x21,
        /// <summary> リセットツール設定結果表示画面 </summary>
        RESET_RESULT = 0x22,
        /// <summary> 診断ツール診断中画面 </summary>
        DIAGNOSIS_PROGRESS = 0x30,
        /// <summary> 診断ツール診断結果表示画面 </summary>
        DIAGNOSIS_RESULT = 0x31,
        /// <summary> バージョン情報画面 </summary>
        ABOUT = 0x40,
        /// <summary> ライセンス契約画面 </summary>
        AGREEMENT = 0x50,
        /// <summary> ポートチェックツール入力画面 </summary>
        PORT_CHECK_INPUT = 0x60,
        /// <summary> ポートチェックツール入力画面(正常な入力)/// </summary>
        PORT_CHECK_PREPARE = 0x61,
        /// <summary> ポートチェックツール確認中画面 </summary>
        PORT_CHECKING = 0x62,

        /// <summary> 再起動画面 </summary>
        RESTART_PROGRESS = 0x70,
        /// <summary> 再起動結果表示画面 </summary>
        RESTART_RESULT = 0x71,
    }
}
