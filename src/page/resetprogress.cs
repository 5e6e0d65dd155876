using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using System.Collections.Generic;

namespace InitializationTool.src.page
{
    /**
     * @brief       初期化(リセット)実行の進捗表示ページクラス
     */
    class ResetProgress : ProgressPage
    {
        /**
         * @brief       コンストラクタ
         */
        public ResetProgress(PageControl	page_control, RxSettings	settings)
			:	base(page_control, settings)
        {
            CurrentId = PageId.RESET_PROGRESS;
        }

        /**
         * @brief       リセット処理実行
         * @param[in]   実行引数
         * @retval      true    正常終了
         * @retval      false   失敗
         */
        protected override bool execute_internal(object[] param)
        {
            // Opens a new process run on the shared settings before any step records its result.
            settings_.BeginProcess();

            // Steps are keyed by delegate, so each method may appear only once; the string values
            // are never read below.
            Dictionary<System.Func<object[], bool>, string> process_list = new Dictionary<System.Func<object[], bool>, string>{
                { stopRxServer, "Stop RxServer Failed" },
                { deleteCacheFile, "Delete CacheFile Failed" },
                { initRxSetting, "Init Rx Setting" },
            };

            // Every step runs even after an earlier one fails, and its result is reported on its
            // own.
            bool ret = true;
            foreach ( KeyValuePair<System.Func<object[], bool>, string> def in process_list )
            {
                bool result = def.Key(param);
                notifyResultText(result);
                if (!result) ret = false;
            }

            // False when any step failed.
            return ret;
        }

        /**
         * @brief       RxServerの停止
         * @param[in]   param   command execute parameter
         * @retval      true    正常終了
         * @retval      false   失敗
         */
        bool stopRxServer(object[] param)
        {
            // Stops the service first so the cache files and settings are no longer in use by it.
            return executeCommand(param, CommandId.CMD_ID_RESET_STOP_SERVICE,
                                  (msg) => { displayProgress(msg); }, 
                                  "RxServer Stopping");
        }

        /**
         * @brief       CacheFileの削除
         * @param[in]   param   command execute parameter
         * @retval      true    正常終了
         * @retval      false   失敗
         */
        bool deleteCacheFile(object[] param)
        {
            // The label passed last is the progress text for this step; messages from the command
            // are shown through displayProgress.
            return executeCommand(param, CommandId.CMD_ID_RESET_DELETE_CACHE,
                                  (msg) => { displayProgress(msg); },
                                  "CacheFile(Log) Delete");
        }

        /**
         * @brief       RxSettingの初期化
         * @param[in]   param   command execute parameter
         * @retval      true    正常終了
         * @retval      false   失敗
         */
        bool initRxSetting(object[] param)
        {
            return executeCommand(param, CommandId.CMD_ID_RESET_INIT_RX_SETTING,
                                  (msg) => { displayProgress(msg); },
                                  "RxSetting initializing");
        }
    }
}
