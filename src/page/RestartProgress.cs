/*
 * Runs the restart sequence as a chain of five setting commands: serial number, configuration, MSQ
 * check, CCM connection and server start. Each step passes a label to the base executeCommand,
 * which starts the command on a worker thread while displayProgress animates that label. The
 * step's result is then appended as OK or NG, and the chain stops at the first step that fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using InitializationTool.src.command;
using InitializationTool.src.control;
using InitializationTool.src.logger;

namespace InitializationTool.src.page {
    class RestartProgress : RestartProgressPage
    {
        public RestartProgress(PageControl page_control, RxSettings settings) : base(page_control, settings) { }
        // 実行
        protected override bool execute_internal(object[] param)
        {
            bool ret;

            // Keys are the step methods and values are failure texts. The loop below runs each key
            // delegate. Adding the same method twice would throw, because equal delegates make
            // equal keys.
            Dictionary<Func<object[], bool>, string> func_list =
                new Dictionary<Func<object[], bool>, string>();

            func_list.Add(GetSerialNo, "Get SerialNo Failed");
            func_list.Add(setRegistry, "Setting Config Failed");
            func_list.Add(checkMsq, "Check MSQ Board");
            func_list.Add(connectCCM, "Connect CCM Failed");
            func_list.Add(startRxServer, "Start RxServer Failed");

            foreach(var f in func_list)
            {
                // Each step blocks until its command finishes, because executeCommand waits inside
                // displayProgress. That is why this method runs off the UI thread, started from
                // Page_Loaded.
                ret = f.Key(param);
                notifyResultText(ret);
                // On the first failure the remaining steps are skipped. For example, an NG under
                // the CCM line means the server start was never attempted. The false goes back to
                // Page_Loaded and on to the result page.
                if(!ret)
                {
                    return ret;
                }
            }
            return true;
        }

        private bool GetSerialNo(object[] param)
        {
            // Passing displayProgress as the callback keeps this thread polling is_running_ and
            // redrawing the label with growing dots until the worker finishes the command.
            return executeCommand(param
                                    , CommandId.CMD_ID_SETTING_GET_SERIAL_NUM
                                    , new Action<string>((string msg) => {
                                        displayProgress(msg);
                                    }
                                    ), "GetSerialNo");
        }

        private bool setRegistry(object[] param)
        {
            return executeCommand(param
                                    , CommandId.CMD_ID_SETTING_REGISTRY
                                    , new Action<string>((string msg) => {
                                        displayProgress(msg);
                                    }
                                    ), "SettingConfig");

        }

        private bool startRxServer(object[] param)
        {
            return executeCommand(param
                                    , CommandId.CMD_ID_SETTING_START_SERVICE
                                    , new Action<string>((string msg) => {
                                        displayProgress(msg);
                                    }
                                    ), "RxServer Starting");
        }

        private bool connectCCM(object[] param)
        {
            // The address is read when the step runs, not when the page is built, so the progress
            // label shows the setting's current value.
            string ccmAddress = settings_.RX_CCMAddress;
            string msgStr = string.Format("Connect to CCM ({0})", ccmAddress);

            return executeCommand(param
                                    , CommandId.CMD_ID_SETTING_CONNECT_CCM
                                    , new Action<string>((string msg) => {
                                        displayProgress(msg);
                                    }
                                    ), msgStr);
        }

        private bool checkMsq(object[] param)
        {
            return executeCommand(param
                        , CommandId.CMD_ID_SETTING_CHECK_MSQ
                        , new Action<string>((string msg) => {
                             displayProgress(msg);
                        }
                        ), "MSQ Checking");
        }

        // エラーダイアログ表示処理
        void showErrorDialog(string msg)
        {
            MessageBox.Show(msg,
                 "Setting Error",
                 MessageBoxButton.OK);
        }
    }
}
