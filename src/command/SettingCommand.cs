/*
 * Carries out the setup steps for the receiver: reading the unit's serial number, stopping and
 * starting services, registering with the CCM server through an external program, and checking the
 * MSQ boards. A handler is picked through map_ by CommandId, and initialize builds the table that
 * connectCcm uses to turn the program's exit codes into messages. Every handler reads or updates
 * the RxSettings in param[0] and records a line in its ProcessResultMap: Success for a passing
 * step, otherwise the error text. The serial number from getSerialNo feeds connectCcm, and the
 * IsMsqError flag from startService is read by DiagnosisCommand.checkMsq.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.service;
using InitializationTool.Properties;

namespace InitializationTool.src.command
{
    class SettingCommand : BaseCommand
    {
        // エラーメッセージ対応表
        Dictionary<int, string> error_messages = null;

        /// <summary>
        /// Machine mode in which checkMsq skips the boards and records Skip.
        /// </summary>
        private readonly int kMachineModeAws = 4;
        /// <summary>
        /// Channel count from which connectCcm also passes the second (Audio34) audio pair.
        /// </summary>
        private readonly int maxChannelNum = 4;

        public SettingCommand()
        {
            // CMD_ID_SETTING_REGISTRY is handled by stopService.
            map_ = new Dictionary< CommandId, Func<object[], bool> >
            {
                { CommandId.CMD_ID_SETTING_GET_SERIAL_NUM, getSerialNo },
                { CommandId.CMD_ID_SETTING_REGISTRY, stopService },
                { CommandId.CMD_ID_SETTING_START_SERVICE, startService },
                { CommandId.CMD_ID_SETTING_CONNECT_CCM, connectCcm },
                { CommandId.CMD_ID_SETTING_CHECK_MSQ, checkMsq },
            };

        }

        protected override bool initialize(object[] param)
        {
            // Newline plus indent, which puts each hint on an indented second line of its message.
            string br = "\n           ";//改行文字を格納

            // Keys are exit codes of the CCM registration program, mostly HTTP status numbers.
            // 4031 stands for a 403 from a receiver that is not pre-registered, and 12151 and
            // 12152 cover a response with no headers and one that cannot be read. The table is
            // rebuilt on every initialize and is null before the first one.
            error_messages = new Dictionary<int, string>
            {
                {400, "Bad Request" + br + "Please Check User Name and Password"},                                                              //Bad Request
                {401, "Unauthorized" + br + "Please Check User Name and Password" },                                                            //Unauthorized
                {402, "Payment Required" },                                                                                                 //Payment Required
                {403, "Forbidden" + br + "Please Check CCM Access Setting" },                                                             //Forbidden
                {4031, "403 Forbidden" + br + "You don't have permission to access. Please make sure that the receiver is pre-registered" },                                                    //Forbidden(preregistered-receiver)
                {404, "Not Found" + br + "Please Check CCM Address and CCM Port" },                                                             //Not Found
                {405, "Method Not Allowed" },                                                                                                 //Method Not Allowed
                {406, "Not Acceptable" },                                                                                                 //Not Acceptable
                {407, "Proxy Authentication Required" + br + "Please Check Proxy Setting" },                                                             //Proxy Authentication Required
                {408, "Request Timeout" + br + "Please Check CCM Address and CCM Port" },                                                             //Request Timeout
                {409, "Conflict" },                                                                                                 //Conflict
                {410, "Gone" + br + "Please Check CCM Address and CCM Port" },                                                             //Gone
                {411, "Length Required" },                                                                                                 //Length Required
                {412, "Precondition Failed" },                                                                                                 //Precondition Failed
                {413, "Payload Too Large" },                                                                                                 //Payload Too Large
                {414, "URI Too Long" + br + "Please Check CCM Address" },                                                             //URI Too Long
                {415, "Unsupported Media Type" },                                                                                                 //Unsupported Media Type
                {416, "Range Not Satisfiable" },                                                                                                 //Range Not Satisfiable
                {417, "Expectation Failed" },                                                                                                 //Expectation Failed
                {421, "Misdirected Request" + br + "Please Check CCM Address" },                                                             //Misdirected Request
                {426, "Upgrade Required" },                                                                                                 //Upgrade Required
                {451, "Unavailable For Legal Reasons" + br + "Please Check CCM Access Setting" },                                                             //Unavailable For Legal Reasons
                {500, "Internal Server Error (CCM) " + br + "Please Check CCM Server" },                                                             //Internal Server Error(CCM)
                {501, "Not Implemented (CCM) " + br + "Please Check CCM Server" },                                                             //Not Implemented(CCM)
                {502, "Bad Gateway (CCM) " + br + "Please Check CCM Server" },                                                             //Bad Gateway(CCM)
                {503, "Service Unavailable (CCM) " + br + "Please Check CCM Server" },                                                             //Service Unavailable(CCM)
                {504, "Gateway Timeout (CCM) " + br + "Please Check CCM Server" },                                                             //Gateway Timeout(CCM)
                {505, "HTTP Version Not Supported (CCM) " + br + "Please Check CCM Server" },                                                             //HTTP Version Not Supported(CCM)
                {12151, "The server did not return any headers. (CCM) " + br + "Please Check CCM Server"},                                                              //Cant Get Http Response Header
                {12152, "The server returned an invalid or unrecognized response. (CCM) " + br + "Please Check CCM Server"},                                                              //Invalid Http Response
            };

            return true;
        }

        protected override void uninitialize()
        {
        }

        // MessageBoxの結果設定
        private void setResult(RxSettings settings, string result_key, bool result_value, string err_msg)
        {
            if (settings.ProcessResultMap.ContainsKey(result_key))
            {
                Logger.Debug(string.Format("{0} same key has already been added. replace new key.", result_key));
            }
            // As in ResetCommand, a later write for the same key replaces the earlier one, and a
            // true result always shows Success.
            settings.ProcessResultMap[result_key] = (result_value == true) ? "Success" : err_msg;
        }

        // Backslashes before a quote or at the end are doubled and a quote gets one more, so the
        // value passes as it is inside double quotes. For example a\ gives a\\ and a"b gives a\"b.
        private static string escapeArgument(string value)
        {
            // The match at the end adds nothing when no backslashes end the string. Worked
            // example: a\"b (a backslash then a quote) gives a\\\"b, with the backslash doubled
            // and the quote escaped. An empty value stays empty.
            return Regex.Replace(value, @"(\\*)(""|\z)",
                match => match.Groups[1].Value + match.Groups[1].Value + (match.Groups[2].Length > 0 ? "\\\"" : ""));
        }

        // シリアルNo取得処理
        private bool getSerialNo(object[] param)
        {
            // param[0] must hold the RxSettings; SerialNo is written straight into it on every
            // try.
            RxSettings settings = (RxSettings)param[0];
            string err_msg = "";
            bool ret = true;

            HkpcControl hkpc_ctrl = new HkpcControl();

            //
            // シリアルNoの取得（取得に失敗した場合はリトライを行う）
            //
            for (int i = 1; i <= 10; i++)
            {
                // シリアルNo取得
                settings.SerialNo = hkpc_ctrl.GetSerialNo();

                // An empty serial counts as a failed read. Up to 10 tries are made with a 1000 ms
                // pause after each empty one, the 10th included, so a unit that never answers
                // takes about 10 seconds before the step fails.
                if (settings.SerialNo.Length == 0)
                {
                    //リトライ回数を超えてエラー
                    if (i >= 10)
                    {
                        // On the last try the failure is recorded here, and the result call after
                        // the loop writes the same entry again with the same text.
                        ret = false;
                        err_msg = "Could not get the serial number of the unit.";
                        //結果格納
                        setResult(settings, "GetSerialNo :", ret, err_msg);
                    }

                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    // A non-empty serial ends the loop with ret still true, so the entry written
                    // after the loop reads Success.
                    Logger.Debug(string.Format("get serialNo : {0}", settings.SerialNo));
                    break;
                }
            }
            //結果格納
            setResult(settings, "GetSerialNo :", ret, err_msg);

            return ret;
        }

        // サービスの停止
        private bool stopService(object[] param)
        {
            Logger.Debug("stopService enter.");
            // Without a settings object nothing is stopped and no result is written.
            if (param[0] == null)
                return false;

            bool ret = true;

            List<ResultInformation> info_list = new List<ResultInformation>();
            // Every service writes its outcome under the same "SettingConfig :" key. Failures are
            // written last, so a later success does not hide one.
            ret = service_ctrl_.StopServices(ref info_list);

            // OrderBy is stable and puts false before true on !ret, so passes come first. Example:
            // results [A failed, B passed, C failed] are written B, A, C, leaving C's error text
            // on the key. The line reads Success only when every service passed.
            foreach (var info in info_list.OrderBy(item => !item.ret))
            {
                setResult((RxSettings)param[0], "SettingConfig :", info.ret, info.err_msg);
            }
            Logger.Debug(string.Format("stopService exit. ret: {0}", ret));
            return ret;
        }

        // サービスの起動
        private bool startService(object[] param)
        {
            Logger.Debug("startService enter.");
            if (param[0] == null)
                return false;

            RxSettings settings = (RxSettings)param[0];
            bool ret = true;

            List<ResultInformation> info_list = new List<ResultInformation>();
            // StartServices fills info_list, and its return becomes this method's result whatever
            // the entries or the registry step below hold.
            ret = service_ctrl_.StartServices(ref info_list);

            // Compared against each entry's Name to pick out the Tx stream manager result.
            string access_tx_title_key = Resources.kSvcNameTxStreamManager + " Start :";

            foreach (var info in info_list)
            {
                // サービスのみの結果の場合は、Transmitterにも結果を代入する処理がはいり多重表示するためその処理をSkip
                // → 同じステータスのサービス 別名の場合
                if (info.Name == access_tx_title_key && info.ret == true)
                {
                    // A started Tx stream manager also counts as a successful second CCM
                    // connection and is recorded under its own key, which includes the Tx CCM
                    // address.
                    string ccm_access_tx_title_key = string.Format("Connect to CCM(2) ({0}) :", settings.TX_CCMAddress);
                    //結果格納
                    setResult(settings, ccm_access_tx_title_key, info.ret, info.err_msg);
                }

                Logger.Debug(string.Format("name: {0} result : {1}", info.Name, info.err_msg));
                // The Rx stream manager result drives IsMsqError: a start clears it, a Create
                // Module Failed error sets it, and any other failure leaves it as it was.
                // DiagnosisCommand.checkMsq reads this flag.
                if (info.Name == Resources.kSvcNameRxStreamManager + " Start :")
                {
                    if (info.ret == true)
                        settings.IsMsqError = false;
                    else if (info.err_msg == "Create Module Failed")
                    {
                        settings.IsMsqError = true;
                    }
                }

                // CCM(2)へ接続できなかった場合はメッセージを置き換える
                if (info.err_msg.IndexOf("WA30-0511") >= 0 ||
                    info.err_msg.IndexOf("WA30-0514") >= 0 ||
                    info.err_msg.IndexOf("TxStreamManagerService Initialize Timeout") >= 0)
                {
                    // Any of the three markers in the error text replaces the whole message with a
                    // hint to check the second CCM address and port, before the entry is stored
                    // below.
                    info.err_msg = "Could not connect to CCM. Please check CCM Address(2) and CCM Port(2)";

                }

                //結果格納
                setResult(settings, info.Name, info.ret, info.err_msg);
            }

            // Intercom有効化の設定
            RegistryControl.Instance.OpenDatabase();

            // After the services, the intercom switch from the settings is saved to the registry;
            // Convert.ToInt32 turns true into 1 and false into 0.
            int value = Convert.ToInt32(settings.IsEnableIntercomFunction);
            RegistryControl.Instance.SetEnableIntercomFunction(value);

            RegistryControl.Instance.Save();
            RegistryControl.Instance.FinalizeDatabase();

            return ret;
        }

        // CCM接続設定の処理
        private bool connectCcm(object[] param)
        {
            Logger.Debug("connectCcm enter.");

            bool ret = true;
            string err_msg = "";

            //
            // CCM接続
            //
            RxSettings settings = (RxSettings)param[0];

            // モデル名を取得
            HkpcControl hkpc_ctrl = new HkpcControl();
            string model_name = hkpc_ctrl.GetModelName();

            // CCM接続情報取得
            string reg_path = RegistryControl.Instance.RegistReceiverPath();
            // A null program path from the registry, or an empty model name, fails the step
            // without starting anything; the path is checked first.
            if (reg_path == null)
            {
                err_msg = "Failed (OpenRegistry)";
                ret = false;
                Logger.Warn("Open Registry Error [path]");
            }
            else if (model_name == "")
            {
                err_msg = "Failed (unknown model)";
                ret = false;
                Logger.Warn("Unknown Model Name");
            }
            else
            {
                // Only the Rx user name and password are escaped; the address, port, serial number
                // and model name are put inside quotes as they are.
                string rx_un = settings.RX_UserName;
                string rx_pw = settings.RX_Password;
                // The user name and password are escaped so each value stays a single quoted
                // argument.
                string proc_args = string.Format("-ca \"{0}\" -cp \"{1}\" -sa \"{2}\" -aun \"{3}\" -aup \"{4}\" -mn \"{5}\"",
                            settings.RX_CCMAddress, settings.RX_CCMPort, settings.SerialNo,
                            escapeArgument(rx_un),
                             escapeArgument(rx_pw), model_name);

                // The logo path is passed only when its setting is switched on.
                if (settings.IsUseLogoFilePathSetting)
                {
                    proc_args = string.Format("{0} -lfp \"{1}\"", proc_args, settings.LogoFilePath);
                }

                //入出力設定（TXから受けとる）
                proc_args = string.Format("{0} -scin \"{1}\" -scip \"{2}\" -scon \"{3}\" -scop \"{4}\" -p2pasgm \"{5}\" -p2pvsgm \"{6}\"",
                      proc_args, settings.IO_Param.inputPortNum, settings.IO_Param.inputPort, settings.IO_Param.outputPortNum,
                      settings.IO_Param.outputPort, settings.IO_Param.p2pAudioSGMode, settings.IO_Param.p2pVideoSGMode);

                // Live accept check
                if (settings.IO_Config != RxSettings.two_output)
                {
                    // Tx credentials and address go on the command line only when the I/O
                    // configuration is not two_output, which is the value ResetCommand sets. Null
                    // credentials become empty strings before escaping, and the -aup and -txup
                    // values are masked as *** in the logged command line.
                    proc_args = string.Format("{0}  -txun \"{1}\" -txup \"{2}\" -txa \"{3}\" -txp \"{4}\"",
                         proc_args, escapeArgument(settings.TX_UserName ?? ""), escapeArgument(settings.TX_Password ?? ""),
                         settings.TX_CCMAddress, settings.TX_CCMPort);
                }

                // With intercom on, the device name (quotes backslash-escaped) and the channel
                // count are added, then an audio mapping. Example: with Audio12 at 1 and 2 and
                // Audio34 at 3 and 4, 4 or more channels give -diop 1-2,3-4 and 2 channels give
                // 1-2,none.
                if (settings.IsEnableIntercomFunction == true)
                {
                    // Intercom情報追加
                    proc_args = string.Format("{0} -dn \"{1}\" -dcn \"{2}\"", proc_args, (settings.DeviceName ?? "").Replace("\"", "\\\""), settings.DeviceChannelNum);

                    string proc_opt_args = settings.Audio12.inputIndex + "-" + settings.Audio12.outputIndex + ",";
                    // DeviceChannelNum goes through Convert.ToInt32, so text that is not a number
                    // throws, and CommandFactory.Execute turns the exception into false.
                    if (Convert.ToInt32(settings.DeviceChannelNum) >= this.maxChannelNum)
                    {
                        proc_opt_args += settings.Audio34.inputIndex + "-" + settings.Audio34.outputIndex;
                    }
                    else
                    {
                        proc_opt_args += "none";
                    }

                    proc_args = string.Format("{0} -diop \"{1}\"", proc_args, proc_opt_args);
                }

                //プロセス生成開始
                Logger.Debug(string.Format("cmdline : {0}", Regex.Replace(proc_args, "-(aup|txup) \"(\\\\.|[^\"\\\\])*\"", "-$1 \"***\"")));
                // The program path comes from the registry. Redirecting standard error requires
                // UseShellExecute false, and no console window is shown.
                var process = System.Diagnostics.Process.Start(new ProcessStartInfo
                {
                    FileName = reg_path,            // 実行ファイルパス
                    Arguments = proc_args,          // 実行引数
                    RedirectStandardError = true,   // 標準ｴﾗｰを取得
                    CreateNoWindow = true,          // 実行中に黒画面表示しない
                    UseShellExecute = false,        // プロセスをシェル実行しない
                });
                // Standard error is read while waiting, so a full pipe cannot stop the process.
                var err_read = process.StandardError.ReadToEndAsync();

                // プロセスの終了を待つ
                int timeout = RegistryControl.Instance.GetProcessStartUpWaitTime();
                // WaitForExit takes the registry wait time in milliseconds. On timeout the process
                // is killed and the step fails with Connection failed: Time out, returning early
                // so the history is left untouched.
                if (!process.WaitForExit(timeout))
                {
                    process.Kill();
                    process.Close();
                    process.Dispose();

                    Logger.Warn(string.Format("{0} Start Up Failed", reg_path));
                    err_msg = "Connection failed: Time out";
                    setResult(settings, string.Format("Connect to CCM ({0}) :", settings.RX_CCMAddress), false, err_msg);
                    return false;
                }

                // プロセス終了コード
                int exit_code = process.ExitCode;
                // 標準ｴﾗｰ出物結果
                string err_output = err_read.Result;

                // The exit code and stderr are read before Close releases the process.
                process.Close();
                process.Dispose();

                // 標準ｴﾗｰ出物結果を解析
                if (err_output.Length > 0)
                {
                    // Any stderr output fails the step even with exit code 0. Newlines are removed
                    // so the text fits one result line, and the method returns before the
                    // exit-code check.
                    string log_out = err_output.Replace("\n", "");
                    log_out = log_out.Replace("\r", "");

                    Logger.Warn(string.Format("stderr: {0}", log_out));
                    err_msg = string.Format("Connection failed: {0}", log_out);
                    //結果格納
                    setResult(settings, string.Format("Connect to CCM ({0}) :", settings.RX_CCMAddress), false, err_msg);
                    return false;
                }

                // プロセスのエラーコードを解析
                if (exit_code != 0)
                {
                    string exit_message = string.Empty;
                    // A code missing from the table leaves exit_message empty, so 499 gives
                    // Connection failed: 499 with nothing after the number. 404 gives Connection
                    // failed: 404 Not Found, with the address hint on the next line.
                    if (error_messages.ContainsKey(exit_code))
                    {
                        exit_message = error_messages[exit_code];
                    }

                    // The 4031 text already starts with 403 Forbidden, so the raw 4031 is not
                    // shown.
                    if (exit_code == 4031)
                    {
                        err_msg = string.Format("Connection failed: {0}", exit_message);
                    }
                    else
                    {
                        err_msg = string.Format("Connection failed: {0} {1}", exit_code.ToString(), exit_message);
                    }
                    ret = false;

                    Logger.Warn(err_msg);
                }
            }

            //結果格納
            if (settings != null)
                setResult(settings, string.Format("Connect to CCM ({0}) :", settings.RX_CCMAddress), ret, err_msg);

            Logger.Debug(string.Format("connectCcm exit. ret: {0}", ret));

            //設定成功時は設定履歴に追加
            if (ret == true)
            {
                // Only a fully successful registration marks the history as updated and calls
                // ShrinkSettingHistory; the early returns for timeout and stderr never reach this
                // point.
                settings.HistoryUpdated = true;
                settings.ShrinkSettingHistory();
            }

            return ret;
        }

        // ファイアーウォールの部分を追加する
        private bool settingFireWall(object[] param)
        {
            bool ret = true;
            string err_msg = "";

            // openFireWall fills err_msg with the failure text, and the result is recorded only
            // when param[0] holds settings. The key's newline and indent put "open port" on an
            // indented second line.
            ret = openFireWall(ref err_msg);

            //結果格納
            if (param[0] != null)
                setResult((RxSettings)param[0], "Setting Windows Firewall :\n           open port", ret, err_msg);

            return ret;
        }

        // MSQの処理
        private bool checkMsq(object[] param)
        {
            Logger.Debug("checkMsq enter.");
            bool ret = true;
            string err_msg = "";

            //MSQが見つからない場合、MSQチェックはスキップ。
            int machine_mode = RegistryControl.Instance.GetMachineMode();
            Logger.Debug(string.Format("machine_mode: {0}", machine_mode));

            // In mode 4 the boards are skipped. Passing false makes the stored text Skip rather
            // than Success, while the step still returns true.
            if (machine_mode == kMachineModeAws)
            {
                if (param[0] != null)
                    setResult((RxSettings)param[0], "MSQ Check :", false, "Skip");
                Logger.Debug(string.Format("msg check is skip."));
                return true;
            }

            int board_num = RegistryControl.Instance.GetSDIBoardNum();
            Logger.Debug(string.Format("board_num: {0}", board_num));

            MsqControlLibWrapper.MsqControlLibWrapper msq_if = new MsqControlLibWrapper.MsqControlLibWrapper();

            // Boards are checked from slot 0 upwards, and the first failure stops the loop with a
            // message naming its slot. A board count of 0 leaves ret true, so the step shows
            // Success without any check. Unlike DiagnosisCommand.checkMsq, the running MSQ process
            // is not examined.
            for (int slot = 0; slot < board_num; ++slot)
            {
                //MSQチェック
                if (!(ret = msq_if.GetVersion(slot)))
                {
                    err_msg = string.Format("MsqIf(GetVersion) Failed. SlotNo: {0}", slot);
                    break;
                }
            }

            //結果格納
            if (param[0] != null)
                setResult((RxSettings)param[0], "MSQ Check :", ret, err_msg);

            if (!ret)
                Logger.Warn(string.Format("msq check failed. msg: {0}", err_msg));

            Logger.Debug(string.Format("checkMsq exit. ret: {0}", ret));
            return ret;
        }
    }
}
