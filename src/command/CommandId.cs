namespace InitializationTool.src.command
{
    /// <summary>
    /// コマンドの種類
    /// </summary>
    public enum CommandId
    {
        /// <summary>
        /// Setting ids start at 0, reset ids at 16 and diagnosis ids at 32, so each tool's steps
        /// stay grouped by value.
        /// </summary>
        CMD_ID_SETTING_GET_SERIAL_NUM = 0,            // シリアルNo取得
        CMD_ID_SETTING_REGISTRY = 1,                  // レジストリ設定情報書き込み(停止)
        CMD_ID_SETTING_START_SERVICE = 2,             // サービス起動(開始)
        CMD_ID_SETTING_CONNECT_CCM = 3,               // CCM接続設定(開始)
        CMD_ID_SETTING_CHECK_MSQ = 4,                 // MSQチェック

        /// <summary>
        /// Reset steps are handled by ResetCommand through the map in CommandFactory.
        /// </summary>
        CMD_ID_RESET_INIT_RX_SETTING = 16,            // レジストリ設定情報初期化
        CMD_ID_RESET_DELETE_CACHE = 17,               // キャッシュやログファイルの削除
        CMD_ID_RESET_STOP_SERVICE = 18,                // サービス停止

        /// <summary>
        /// Diagnosis steps write a text result per check instead of Success or an error message.
        /// </summary>
        CMD_ID_DIAGNOSIS_CHECK_MSQ = 32,              // 診断 MSQチェック
        CMD_ID_DIAGNOSIS_CHECK_STREAM_RECEIVER_SERVICE = 33, // 診断 サービス起動状態取得(StreamReceiver)
        CMD_ID_DIAGNOSIS_CHECK_INTERCOM_SERVICE = 34, // 診断 サービス起動状態取得(InterCom)
    }
}
