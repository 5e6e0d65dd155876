/*
 * Performs the reset steps: returning the receiver settings to defaults in both the registry and
 * the RxSettings object, deleting log files, and stopping services. Each step is picked by
 * CommandId through map_ and gets the same param array with RxSettings at index 0. It records its
 * outcome in that object's ProcessResultMap, where a success shows as Success and a failure shows
 * its error text. Registry writes go through the RegistryControl singleton, bracketed by
 * OpenDatabase and FinalizeDatabase with Save called before the close.
 */
using System;
using System.Collections.Generic;
using InitializationTool.src.control;
using InitializationTool.src.logger;
using InitializationTool.src.service;
using InitializationTool.Properties;
using NetFwTypeLib;
using System.IO;

namespace InitializationTool.src.command
{
    class ResetCommand : BaseCommand
    {

        public ResetCommand()
        {
            map_ = new Dictionary<CommandId, Func<object[], bool>>
            {
                { CommandId.CMD_ID_RESET_INIT_RX_SETTING, initRxSetting },
                { CommandId.CMD_ID_RESET_DELETE_CACHE, deleteCache },
                { CommandId.CMD_ID_RESET_STOP_SERVICE, stopService },
            };

        }

        /// <summary>
        /// No per-call setup; the handlers take everything they need from param.
        /// </summary>
        protected override bool initialize(object[] param)
        {
            return true;
        }

        protected override void uninitialize()
        {
        }

        // MessageBoxの結果設定
        private void setResult(RxSettings settings, string result_key, bool result_value, string err_msg)
        {
            // The indexer overwrites an earlier entry, so the latest step with a given key decides
            // the shown text; the check here only logs. A true result always shows Success and
            // discards err_msg.
            if (settings.ProcessResultMap.ContainsKey(result_key))
            {
                Logger.Debug(string.Format("{0} same key has already been added. replace new key.", result_key));
            }
            settings.ProcessResultMap[result_key] = (result_value == true) ? "Success" : err_msg;
        }

        // レジストリ設定情報の設定
        private bool setRxSetting(RxSettings settings)
        {
            // レジストリのCCM接続情報
            HkpcControl hkpc_ctrl = new HkpcControl();

            // Default values written by the reset. The CCM port is the registry default, both
            // output SDI ports are used (count 2, ports 1,2), both SG modes are Off, and every
            // credential, address and name is empty.
            string rx_ccm_address = "localhost";
            string rx_port = RegistryControl.Instance.GetDefaultCCMAccessPort();
            string rx_user_name = "";
            string rx_password = "";
            string rx_logo_file_path = "";
            string device_name = "";
            string device_channel_num = "";
            string audio_index = "";
            string input_sdi_port_num = "";
            string input_sdi_port = "";
            string output_sdi_port_num = "2";
            string output_sdi_port = "1,2";
            string p2p_audio_sgmode = "Off";
            string p2p_video_sgmode = "Off";
            string tx_user_name = "";
            string tx_password = "";
            string tx_ccm_address = "";
            string tx_port = "";

            // Setters run while the database is open. Intercom is written as 0 (off), and the
            // intercom IO patch and setting history are cleared along with the plain values.
            RegistryControl.Instance.OpenDatabase();
            // レジストリ設定情報の書き込み
            RegistryControl.Instance.SetCCMAddress(rx_ccm_address);
            RegistryControl.Instance.SetCCMPort(rx_port);
            RegistryControl.Instance.SetAuthUserName(rx_user_name);
            RegistryControl.Instance.SetAuthPassword(rx_password);
            RegistryControl.Instance.SetLogoFilePath(rx_logo_file_path);
            RegistryControl.Instance.SetEnableIntercomFunction(0);
            RegistryControl.Instance.SetDeviceName(device_name);
            RegistryControl.Instance.SetDeviceChannelNum(device_channel_num);
            RegistryControl.Instance.SetInputSDIPortNum(input_sdi_port_num);
            RegistryControl.Instance.SetInputSDIPort(input_sdi_port);
            RegistryControl.Instance.SetOutputSDIPortNum(output_sdi_port_num);
            RegistryControl.Instance.SetOutputSDIPort(output_sdi_port);
            RegistryControl.Instance.SetP2PAudioSGMode(p2p_audio_sgmode);
            RegistryControl.Instance.SetP2PVideoSGMode(p2p_video_sgmode);
            RegistryControl.Instance.SetTxAuthUserName(tx_user_name);
            RegistryControl.Instance.SetTxAuthPassword(tx_password);
            RegistryControl.Instance.SetTXCPAddress(tx_ccm_address);
            RegistryControl.Instance.SetTXCPPort(tx_port);
            RegistryControl.Instance.ClearIntercomDeviceIOPatch();
            RegistryControl.Instance.ClearSettingHistory();
            RegistryControl.Instance.Save();
            RegistryControl.Instance.FinalizeDatabase();

            // RxSettingクラスの要素初期化
            settings.RX_CCMAddress = rx_ccm_address;
            // The in-memory settings get the same values, so later commands that read RxSettings
            // see the reset state.
            settings.RX_CCMPort = rx_port;
            settings.RX_UserName = rx_user_name;
            settings.RX_Password = rx_password;
            settings.LogoFilePath = rx_logo_file_path;
            settings.IsUseLogoFilePathSetting = false;
            settings.IsEnableIntercomFunction = false;
            settings.DeviceName = device_name;
            settings.DeviceChannelNum = device_channel_num;
            // The four audio indexes are cleared only in this object; none of the registry calls
            // above writes them.
            settings.Audio12.inputIndex = audio_index;
            settings.Audio12.outputIndex = audio_index;
            settings.Audio34.inputIndex = audio_index;
            settings.Audio34.outputIndex = audio_index;
            settings.TX_CCMAddress = tx_ccm_address;
            settings.TX_CCMPort = tx_port;
            settings.TX_UserName = tx_user_name;
            settings.TX_Password = tx_password;
            // two_output matches the two output ports written above; with it,
            // SettingCommand.connectCcm leaves out the Tx credential and address arguments.
            settings.IO_Config = RxSettings.two_output;
            settings.IO_Param.inputPort = input_sdi_port;
            settings.IO_Param.inputPortNum = input_sdi_port_num;
            settings.IO_Param.outputPort = output_sdi_port;
            settings.IO_Param.outputPortNum = output_sdi_port_num;
            settings.IO_Param.p2pAudioSGMode = p2p_audio_sgmode;
            settings.IO_Param.p2pVideoSGMode = p2p_video_sgmode;
            // Flags the cleared history in the settings object, matching the ClearSettingHistory
            // call above.
            settings.HistoryCleared = true;

            // Every path that finishes returns true; no step above reports failure.
            return true;
        }

        // レジストリ設定情報の初期化
        private bool initRxSetting(object[] param)
        {
            Logger.Debug("initRxSetting enter.");
            bool ret = true;
            string err_msg = "";

            //設定反映
            ret = setRxSetting((RxSettings)param[0]);
   
            //結果格納
            setResult((RxSettings)param[0], string.Format("Initialize Rx Setting :"), ret, err_msg);

            if (!ret)
            {
                Logger.Warn(string.Format("init rx registry value failed. msg: {0}", err_msg));
            }
            else
            {
                // After a successful reset the database is opened, saved and closed once more.
                RegistryControl.Instance.OpenDatabase();
                RegistryControl.Instance.Save();
                RegistryControl.Instance.FinalizeDatabase();
            }
            Logger.Debug(string.Format("initRxSetting exit. ret: {0}", ret));
            return ret;
        }

        // キャッシュやログファイルの削除
        private bool deleteCache(object[] param)
        {
            Logger.Debug("deleteCache enter.");
            bool ret = true;
            string err_msg = "";
            string log_dir = RegistryControl.Instance.GetLogFilePath();
            // A null registry value, or a path that is not an existing directory, fails the step
            // with Not Found LogFilePath and deletes nothing.
            if (log_dir == null || !System.IO.Directory.Exists(log_dir))
            {
                ret = false;
                err_msg = "Not Found LogFilePath";
            }
            else
            {
                Logger.Debug(string.Format("delete logfile path: {0}", log_dir));
                // Only files matching *.log directly in that directory are taken; subdirectories
                // are not searched.
                string[] files = System.IO.Directory.GetFiles(log_dir, "*.log");
                foreach (string path in files)
                {
                    // A file that cannot be deleted is logged and skipped while ret stays true, so
                    // the step still shows Success when some deletions fail.
                    try
                    {
                        Logger.Debug(string.Format("delete file: {0}", path));
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(string.Format("file delete failed. {0}", ex.Message));
                    }
                }
            }

            setResult((RxSettings)param[0], string.Format("CacheFile(Log) Delete :"), ret, err_msg);

            if (!ret)
            {
                Logger.Warn(string.Format("delete log file failed. msg: {0}", err_msg));
            }
            Logger.Debug(string.Format("deleteCache exit. ret: {0}", ret));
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
            // StopServices fills info_list with its results, and its own return is passed on as
            // this step's result.
            ret = service_ctrl_.StopServices(ref info_list);

            foreach (var info in info_list)
            {
                // Each entry is stored under its own Name, giving every service its own line;
                // SettingCommand.stopService folds them into one key instead.
                setResult((RxSettings)param[0], info.Name, info.ret, info.err_msg);
            }

            return ret;
        }

        // ファイアーウォールの部分を削除する
        private bool closeFireWall(object[] param)
        {
            bool ret = true;
            string err_msg = "";

            // The ref overload of closeFireWall does the firewall work and fills err_msg; this
            // method only records and logs the outcome. The key's newline and indent put "close
            // port" on an indented second line.
            ret = closeFireWall(ref err_msg);

            //結果格納
            setResult((RxSettings)param[0], string.Format("Setting Windows Firewall :\n           close port"), ret, err_msg);

            if (!ret)
            {
                Logger.Warn(string.Format("close firewall failed. msg: {0}", err_msg));
            }

            return ret;
        }
    }
}
