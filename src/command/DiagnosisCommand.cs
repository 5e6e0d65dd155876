/*
 * Runs the diagnosis checks for the MSQ boards and for two services, each chosen by CommandId
 * through map_ and given the same param array. When param[0] holds an RxSettings, each check
 * writes a readable line into its ProcessResultMap and then returns a bool. The MSQ check reads
 * board data from the registry singleton and the IsMsqError flag that SettingCommand.startService
 * sets; the service checks hand off to service_ctrl_.
 */
using System;
using System.Collections.Generic;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.service;
using InitializationTool.Properties;

namespace InitializationTool.src.command
{
    class DiagnosisCommand : BaseCommand
    {
        // 本体モードの値（AWS
        private readonly int kMachineModeAws = 4;

        public DiagnosisCommand()
        {
            map_ = new Dictionary< CommandId, Func<object[], bool> >
            {
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_MSQ , checkMsq },
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_STREAM_RECEIVER_SERVICE, checkStreamManagerService },
                { CommandId.CMD_ID_DIAGNOSIS_CHECK_INTERCOM_SERVICE, checkIntercomService },
            };

        }

        /// <summary>
        /// Has no per-call state to set up, unlike SettingCommand, which builds its message table
        /// at this point.
        /// </summary>
        protected override bool initialize(object[] param)
        {
            return true;
        }

        protected override void uninitialize()
        {
        }

        // MessageBoxの結果設定
        private void setResult(RxSettings settings, string result_key, string message)
        {
            // Removing and then adding lets the last write for a key win. Unlike the other command
            // classes, the message is stored as given, with no Success text substituted for a good
            // result.
            if (settings.ProcessResultMap.ContainsKey(result_key))
            {
                Logger.Debug(string.Format("{0} same key has already been added. replace new key.", result_key));
                settings.ProcessResultMap.Remove(result_key);
            }
            settings.ProcessResultMap.Add(result_key, message);
        }

        // MSQの診断チェック処理
        private bool checkMsq(object[] param)
        {
            Logger.Debug("checkMsq enter.");
            bool check_ret = true;
            string err_msg = "";

            //MSQが見つからない場合、MSQチェックはスキップ。
            int machine_mode = RegistryControl.Instance.GetMachineMode();
            Logger.Debug(string.Format("machine_mode: {0}", machine_mode));

            // In mode 4 the boards are not queried; the line reads Skip and the check counts as
            // passed.
            if (machine_mode == kMachineModeAws)
            {
                if (param[0] != null)
                    setResult((RxSettings)param[0], "MSQ Check :", "Skip");
                Logger.Debug(string.Format("msg check is skip."));
                return true;
            }

            int board_num = RegistryControl.Instance.GetSDIBoardNum();
            Logger.Debug(string.Format("board_num: {0}", board_num));

            MsqControlLibWrapper.MsqControlLibWrapper msq_if = new MsqControlLibWrapper.MsqControlLibWrapper();
            // Slots run from 0 to board_num minus 1, and the first slot whose GetVersion fails
            // stops the loop with NG. With a board count of 0 or less the loop never runs, err_msg
            // stays empty, and that empty text is what gets stored.
            for (int slot = 0; slot < board_num; ++slot)
            {
                //MSQチェック
                if (!(check_ret = msq_if.GetVersion(slot)))
                {
                    err_msg = "NG";
                    Logger.Debug(string.Format("MsqIf(GetVersion) Failed. SlotNo: {0}", slot));
                    break;
                }
                err_msg = "OK";
            }

            // The running MSQ process is judged only after every board has answered. A set
            // IsMsqError or a failing GetMsqStatus gives MSQ Process Error, replacing any text
            // GetMsqStatus left in err_msg. check_ret stays true either way, so this part changes
            // the shown line but not the return value.
            if (err_msg == "OK")
            {

                RxSettings setting = (RxSettings)param[0];
                Logger.Debug(string.Format("setting.IsMsqError: {0}", setting.IsMsqError));
                if (setting.IsMsqError)
                {
                    err_msg = "MSQ Process Error";
                }
                else if (!service_ctrl_.GetMsqStatus(param, ref err_msg))
                {
                    err_msg = "MSQ Process Error";
                }
                else
                {
                    err_msg = "OK";
                }
            }

            if (param[0] != null)
            {
                //結果格納
                setResult((RxSettings)param[0], "MSQ Check :", err_msg);
            }

            if (!check_ret)
                Logger.Warn(string.Format("msq check failed. msg: {0}", err_msg));

            return check_ret;
        }

        // Streaming Manager Serviceの処理
        private bool checkStreamManagerService(object[] param)
        {
            string err_msg = "";
            // Whatever text CheckService leaves in err_msg is stored unchanged, so the shown line
            // is exactly what it wrote, possibly empty.
            bool ret = service_ctrl_.CheckService(param, Resources.kSvcNameRxStreamManager, ref err_msg);
            if (param[0] != null)
                //結果格納
                setResult((RxSettings)param[0], "Streaming Receiver Service Check :", err_msg);

            return ret;
        }

        // Intercom manager Serviceの処理
        private bool checkIntercomService(object[] param)
        {
            string err_msg = "";

            // Same pattern as the stream receiver check, using the intercom service name from
            // Resources and its own result key.
            bool ret = service_ctrl_.CheckService(param, Resources.kSvcNameIntercom, ref err_msg);
            if (param[0] != null)
                //結果格納
                setResult((RxSettings)param[0], "Intercom Service Check :", err_msg);

            return ret;
        }
    }
}
