/*
 * Keeps the receiver settings as editable properties and moves them between the tool and the
 * settings store through the RegistryControl singleton. Initialize has to run first: it opens or
 * recreates the store, loads it, and copies each value. It also derives IO_Config from the stored
 * SDI port count and SG modes, and builds SettingHistory before finalizing the store. SetSdiIoInfo
 * works the other way, from an IO_Config value to port strings. Two flags drive history edits:
 * HistoryUpdated makes UpdateSettingHistory add the current RX server, and HistoryCleared makes it
 * reset the list to the presets first. ShrinkSettingHistory trims the stored history with its own
 * open, load and finalize sequence.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using InitializationTool.src.logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

namespace InitializationTool.src.control
{
    /// <summary>
    /// Working copy of the receiver settings that the tool edits. Initialize fills it from the
    /// settings store, and the history methods keep SettingHistory ordered as presets first, then
    /// recent servers.
    /// </summary>
    public class RxSettings
    {
        /// <summary>
        /// Values for IO_Config. SetSdiIoInfo maps each one to a port layout, and Initialize maps
        /// the stored layout back.
        /// </summary>
        static public readonly int two_output = 0;
        static public readonly int one_output_one_input = 1;
        static public readonly int one_output_two_input = 2;
        static public readonly int one_output_two_input_sg = 3;
        static public readonly int one_output_one_input_sg = 4;

        /// <summary>
        /// Number of non-preset servers kept after the presets; CreateSettingHistoryList,
        /// UpdateSettingHistory and the store's shrink all use it, so changing it changes all three
        /// limits.
        /// </summary>
        static private readonly int SETTING_HISTORY_MAX_NUM = 2;

        public RxSettings()
        {
            // Uses the shared RegistryControl singleton, so every RxSettings instance reads and
            // writes through the same accessor.
            Reg = RegistryControl.Instance;
        }
        public string RX_CCMAddress { get; set; }
        public string RX_CCMPort { get; set; }
        public string SerialNo { get; set; }
        public string RX_UserName { get; set; }
        public string RX_Password { get; set; }

        public int IO_Config { get; set; }
        public SdiInOutInfo IO_Param { get; set; }
        public string TX_CCMAddress { get; set; }
        public string TX_CCMPort { get; set; }
        public string TX_UserName { get; set; }
        public string TX_Password { get; set; }

        public string LogoFilePath { get; set; }
        /// <summary>
        /// Initialize sets this to true exactly when LogoFilePath is non-empty.
        /// </summary>
        public bool IsUseLogoFilePathSetting { get; set; }
        public bool IsEnableIntercomFunction { get; set; }

        public string DeviceName { get; set; }
        public string DeviceChannelNum { get; set; }
        public DeviceChannelInfo Audio12 { get; set; }
        public DeviceChannelInfo Audio34 { get; set; }

        public bool IsUseP2P { get; set; }

        /// <summary>
        /// Set by callers to make UpdateSettingHistory add the current RX server; that method
        /// resets it to false after adding.
        /// </summary>
        public bool HistoryUpdated { get; set; }
        /// <summary>
        /// When true, ClearSettingHistory and UpdateSettingHistory replace SettingHistory with the
        /// presets alone and then reset this to false.
        /// </summary>
        public bool HistoryCleared { get; set; }
        public ObservableCollection<WSettingHistory> SettingHistory { get; set; }

        /// <summary>
        /// Initialize and BeginProcess reset this to false and give ProcessResultMap a new empty
        /// dictionary.
        /// </summary>
        public bool ProcessResult { get; set; }

        public Dictionary<string, string> ProcessResultMap { get; set; }

        public bool IsMsqError { get; set; }

        public RegistryControl Reg { get; set; }
        /// <summary>
        /// Returns false after showing a message box when the store can neither be opened nor
        /// created, or when Load fails; otherwise it fills every property and returns true.
        /// </summary>
        public bool Initialize()
        {
            // アンインストール時にデータベースを削除すると、アンインストーラがデータベースファイルを削除できない模様
            // メモリを解放しないのが原因っぽいので、databaseファイルの存在は厳密にチェックしない
            bool database_file_exists = Reg.IsDatabaseFileExists();
            // A failed open is reported to the user only when the file exists; when there is no
            // file, the store is created without a message.
            if (Reg.OpenDatabase() == false)
            {
                if (database_file_exists == true)
                {
                    MessageBox.Show("Rx Setting File is Broken. returns to the initial state.", "Setting File Error", MessageBoxButton.OK);
                }

                if (Reg.CreateDatabase() == false)
                {
                    MessageBox.Show("Rx Setting File is Broken. Please ReInstall RX1 Streaming Receiver.", "Setting File Error", MessageBoxButton.OK);
                    return false;
                }
            }

            if (Reg.Load() == false)
            {
                MessageBox.Show("Rx Setting File is Broken. Please ReInstall RX1 Streaming Receiver.", "Setting File Error", MessageBoxButton.OK);
                Reg.FinalizeDatabase();
                return false;
            }

            RX_CCMAddress = Reg.GetCCMAddress();
            RX_CCMPort = Reg.GetCCMPort();

            SerialNo = "";

            RX_UserName = Reg.GetRxAuthenticationUsername();
            RX_Password = Reg.GetRxAuthenticationPassword();

            // A count of "1" or "2" picks a one-output layout, and the SG variant is used when
            // either SG mode is anything other than "Off". For example, count "2" with audio "SG1"
            // and video "Off" gives one_output_two_input_sg. Any other count, whether "3" or an
            // unexpected or empty value, gives two_output.
            if (Reg.GetInputSDIPortNum() == "1")
            {
                if (Reg.GetP2PAudioSGMode() != "Off" || Reg.GetP2PVideoSGMode() != "Off")
                {
                    IO_Config = RxSettings.one_output_one_input_sg;
                }
                else
                {
                    IO_Config = RxSettings.one_output_one_input;
                }
            }
            else if (Reg.GetInputSDIPortNum() == "2")
            {
                if (Reg.GetP2PAudioSGMode() != "Off" || Reg.GetP2PVideoSGMode() != "Off")
                {
                    IO_Config = RxSettings.one_output_two_input_sg;
                }
                else
                {
                    IO_Config = RxSettings.one_output_two_input;
                }
            }
            else if (Reg.GetInputSDIPortNum() == "3")
            {
                IO_Config = RxSettings.two_output;
            }
            else
            {
                IO_Config = RxSettings.two_output;
            }

            // IO_Param takes the stored strings as they are, even where they differ from what
            // SetSdiIoInfo would write for this IO_Config; only an empty output list gets a
            // default below.
            IO_Param = new SdiInOutInfo();
            IO_Param.inputPort = Reg.GetInputSDIPort();
            IO_Param.inputPortNum = Reg.GetInputSDIPortNum();
            IO_Param.outputPort = Reg.GetOutputSDIPort();
            IO_Param.outputPortNum = Reg.GetOutputSDIPortNum();
            IO_Param.p2pAudioSGMode = Reg.GetP2PAudioSGMode();
            IO_Param.p2pVideoSGMode = Reg.GetP2PVideoSGMode();

            TX_CCMAddress = Reg.GetTXCPAddress();
            TX_CCMPort = Reg.GetTXCPPort();
            TX_UserName = Reg.GetTxAuthUserName();
            TX_Password = Reg.GetTxAuthPassword();

            // An empty output list falls back to the two-output values "1,2" and "2"; the input
            // fields are left as read.
            if (IO_Param.outputPort == "")
            {
                IO_Param.outputPort = "1,2";
                IO_Param.outputPortNum = "2";
            }

            LogoFilePath = Reg.GetLogoFilePath();
            IsUseLogoFilePathSetting = (LogoFilePath == "" ? false : true);

            // Convert.ToBoolean maps 0 to false and any other int to true.
            IsEnableIntercomFunction = Convert.ToBoolean(Reg.GetEnableIntercomFunction());
            DeviceName = Reg.GetDeviceName();
            DeviceChannelNum = Reg.GetDeviceChannelNum();

            Audio12 = new DeviceChannelInfo("", "");
            Audio34 = new DeviceChannelInfo("", "");
            // Each patch element is unboxed as a KeyValuePair<string, string>: element 0 fills
            // Audio12 and element 1 fills Audio34, with the key as the input index and the value
            // as the output index. Missing elements leave the empty strings set just above, and
            // elements after the second are not read.
            var io_patch = Reg.GetIntercomDeviceIOPatch();
            if (io_patch.Length >= 2)
            {
                Audio34.inputIndex = ((KeyValuePair<string, string>)io_patch.ElementAt(1)).Key;
                Audio34.outputIndex = ((KeyValuePair<string, string>)io_patch.ElementAt(1)).Value;
            }
            if (io_patch.Length >= 1)
            {
                Audio12.inputIndex = ((KeyValuePair<string, string>)io_patch.ElementAt(0)).Key;
                Audio12.outputIndex = ((KeyValuePair<string, string>)io_patch.ElementAt(0)).Value;
            }

            IsUseP2P = Convert.ToBoolean(Reg.GetUseP2P());

            ProcessResult = false;
            ProcessResultMap = new Dictionary<string, string>();

            IsMsqError = false;

            HistoryUpdated = false;
            // CreateSettingHistoryList reads the store, so it has to run before FinalizeDatabase
            // below.
            SettingHistory = CreateSettingHistoryList();

            Reg.FinalizeDatabase();

            return true;
        }

        public bool Uninitialize()
        {
            return true;
        }

        /// <summary>
        /// Starts a new run with a fresh dictionary instead of clearing the old one, so code still
        /// holding the previous ProcessResultMap keeps its entries.
        /// </summary>
        public void BeginProcess()
        {
            ProcessResult = false;
            ProcessResultMap = new Dictionary<string, string>();
        }

        /// <summary>
        /// Sets IO_Config and rewrites all six port fields for it. Port lists are comma-separated,
        /// e.g. "1,2" with a count of "2". An unknown io_config is stored but leaves IO_Param
        /// unchanged. IO_Param must already exist, which Initialize ensures.
        /// </summary>
        public void SetSdiIoInfo(int io_config)
        {
            IO_Config = io_config;
            if (IO_Config == RxSettings.two_output)
            {
                IO_Param.inputPort = "0";
                IO_Param.inputPortNum = "0";
                IO_Param.outputPort = "1,2";
                IO_Param.outputPortNum = "2";
                IO_Param.p2pAudioSGMode = "Off";
                IO_Param.p2pVideoSGMode = "Off";
            }
            else if (IO_Config == RxSettings.one_output_one_input)
            {
                IO_Param.inputPort = "1";
                IO_Param.inputPortNum = "1";
                IO_Param.outputPort = "2";
                IO_Param.outputPortNum = "1";
                IO_Param.p2pAudioSGMode = "Off";
                IO_Param.p2pVideoSGMode = "Off";
            }
            else if (IO_Config == RxSettings.one_output_two_input)
            {
                IO_Param.inputPort = "1,2";
                IO_Param.inputPortNum = "2";
                IO_Param.outputPort = "2";
                IO_Param.outputPortNum = "1";
                IO_Param.p2pAudioSGMode = "Off";
                IO_Param.p2pVideoSGMode = "Off";
            }
            else if (IO_Config == RxSettings.one_output_two_input_sg)
            {
                IO_Param.inputPort = "1,2";
                IO_Param.inputPortNum = "2";
                IO_Param.outputPort = "2";
                IO_Param.outputPortNum = "1";
                // The SG layouts differ from their plain counterparts only in setting both SG
                // modes to "SG1", and Initialize reads that back as the matching _sg value.
                IO_Param.p2pAudioSGMode = "SG1";
                IO_Param.p2pVideoSGMode = "SG1";
            }
            else if (IO_Config == RxSettings.one_output_one_input_sg)
            {
                IO_Param.inputPort = "1";
                IO_Param.inputPortNum = "1";
                IO_Param.outputPort = "2";
                IO_Param.outputPortNum = "1";
                IO_Param.p2pAudioSGMode = "SG1";
                IO_Param.p2pVideoSGMode = "SG1";
            }
        }

        /// <summary>
        /// Seeds the stored history once: when an RX address is stored but the history is empty, it
        /// calls SetSettingHistory and then SaveSettingHistory. It needs the store loaded, which is
        /// the case when CreateSettingHistoryList runs inside Initialize.
        /// </summary>
        public void MigrateToSettingHistory()
        {
            string current_address = Reg.GetCCMAddress();
            ObservableCollection<WSettingHistory> current_history = Reg.GetSettingHistory();

            if (current_address != "" && current_history.Count == 0)
            {
                Reg.SetSettingHistory();
                Reg.SaveSettingHistory();
            }
        }

        /// <summary>
        /// Does nothing unless HistoryCleared is set. The new list holds only fresh preset entries
        /// with address, port and name, so the user names and keys that CreateSettingHistoryList
        /// merged into the presets are dropped as well.
        /// </summary>
        public void ClearSettingHistory()
        {
            if (HistoryCleared == false)
            {
                return;
            }

            SettingHistory.Clear();

            var preset = CreatePresetSettings();
            foreach (var item in preset)
            {
                SettingHistory.Add(item);
            }

            HistoryCleared = false;
        }

        /// <summary>
        /// Applies pending changes in order: a pending clear first, then, only if HistoryUpdated is
        /// set, the current RX address, port, user name and password as the newest entry, named by
        /// its address.
        /// </summary>
        public void UpdateSettingHistory()
        {
            if (HistoryCleared == true)
            {
                ClearSettingHistory();
            }

            if (HistoryUpdated == false)
            {
                return;
            }

            var preset = CreatePresetSettings();

            WSettingHistory add_history = new WSettingHistory();
            add_history.Name = RX_CCMAddress;
            add_history.streaming_receiver_settings.ccm_address = RX_CCMAddress;
            add_history.streaming_receiver_settings.ccm_port = RX_CCMPort;
            add_history.streaming_receiver_settings.ccm_user_name = RX_UserName;
            add_history.streaming_receiver_settings.ccm_key = RX_Password;

            bool is_updated = false;
            for (int i = 0; i < SettingHistory.Count; ++i)
            {
                if (SettingHistory[i].Name == add_history.Name)
                {
                    // An entry whose name is a preset address is replaced in place, so the presets
                    // keep their order; any other match is moved to just after the presets. With
                    // three presets and [P1, P2, P3, A, B], saving B gives [P1, P2, P3, B, A].
                    if (preset.Where(item => item.Name == add_history.Name).Count() > 0)
                    {
                        SettingHistory[i] = add_history;
                    }
                    else
                    {
                        SettingHistory.RemoveAt(i);
                        SettingHistory.Insert(preset.Count(), add_history);
                    }

                    is_updated = true;
                    break;
                }
            }

            // A name not yet in the list goes in right after the presets, as the newest server.
            if (is_updated == false)
            {
                SettingHistory.Insert(preset.Count(), add_history);
            }

            // Each call inserts at most one entry, and lists built by CreateSettingHistoryList or
            // ClearSettingHistory start within the limit, so one removal at end_of_history keeps
            // them there. With three presets the limit is 5, and adding C to [P1, P2, P3, B, A]
            // drops A.
            int end_of_history = preset.Count() + SETTING_HISTORY_MAX_NUM;
            if (SettingHistory.Count() > end_of_history)
            {
                SettingHistory.RemoveAt(end_of_history);
            }

            HistoryUpdated = false;
        }

        /// <summary>
        /// Opens and loads the store itself, so it does not depend on Initialize. It passes the
        /// preset addresses and the limit to the store's shrink.
        /// </summary>
        public void ShrinkSettingHistory()
        {
            if (Reg.OpenDatabase() == false)
            {
                MessageBox.Show("Rx Setting File is Broken. returns to the initial state.", "Setting File Error", MessageBoxButton.OK);
                return;
            }

            if (Reg.Load() == false)
            {
                MessageBox.Show("Rx Setting File is Broken. Please ReInstall RX1 Streaming Receiver.", "Setting File Error", MessageBoxButton.OK);
                Reg.FinalizeDatabase();
                return;
            }

            var preset = CreatePresetSettings();

            // Only the preset addresses are passed, not their ports.
            string[] preset_list = new string[preset.Count];
            for (int i = 0; i < preset.Count; ++i)
            {
                preset_list[i] = preset[i].streaming_receiver_settings.ccm_address;
            }

            Reg.ShrinkSettingHistory(preset_list, SETTING_HISTORY_MAX_NUM);

            Reg.FinalizeDatabase();
        }

        /// <summary>
        /// Builds the list from fresh presets and then merges in the stored history. A stored entry
        /// with a preset's address gives that preset its user name and key and is dropped from the
        /// stored list. Up to SETTING_HISTORY_MAX_NUM of the remaining stored entries follow, each
        /// renamed to its address. For example, presets P1 to P3 and stored [P2, A, B, C] give [P1,
        /// P2, P3, A, B].
        /// </summary>
        public ObservableCollection<WSettingHistory> CreateSettingHistoryList()
        {
            MigrateToSettingHistory();

            var history = CreatePresetSettings();
            var base_history = Reg.GetSettingHistory();

            foreach (var item in history)
            {
                foreach (var base_item in base_history)
                {
                    if (base_item.streaming_receiver_settings.ccm_address == item.streaming_receiver_settings.ccm_address)
                    {
                        item.streaming_receiver_settings.ccm_user_name = base_item.streaming_receiver_settings.ccm_user_name;
                        item.streaming_receiver_settings.ccm_key = base_item.streaming_receiver_settings.ccm_key;
                        // The removal only changes the copy made by
                        // RegistryControl.GetSettingHistory, and the break leaves the inner loop
                        // before it would continue over the changed collection.
                        base_history.Remove(base_item);
                        break;
                    }
                }
            }

            for (int i = 0; i < base_history.Count() && i < SETTING_HISTORY_MAX_NUM; ++i)
            {
                base_history[i].Name = base_history[i].streaming_receiver_settings.ccm_address;
                history.Add(base_history[i]);
            }

            return history;
        }

        /// <summary>
        /// Each preset string is split at commas into address and port, so "host,1234" gives
        /// address "host" and port "1234", with Name set to the address. Fields after the second
        /// are ignored, and each string needs at least one comma for item[1] to exist.
        /// </summary>
        public ObservableCollection<WSettingHistory> CreatePresetSettings()
        {
            ObservableCollection<WSettingHistory> base_preset = new ObservableCollection<WSettingHistory>();

            foreach (var setting in GetPresetSettings())
            {
                var item = setting.Split(',');
                WSettingHistory preset = new WSettingHistory();
                preset.streaming_receiver_settings.ccm_address = item[0];
                preset.streaming_receiver_settings.ccm_port = item[1];
                preset.Name = preset.streaming_receiver_settings.ccm_address;
                base_preset.Add(preset);
            }
            return base_preset;
        }

        /// <summary>
        /// レジストリに登録してあるプリセット設定を取得する。
        /// 登録箇所はインストーラーで設定する
        /// レジストリの空文字列は失敗とする
        /// </summary>
        /// <returns></returns>
        private string[] GetPresetSettings()
        {
            // Starts from the three resource defaults and replaces each one with the registry
            // value at the same index when that value is non-empty, so the two arrays have to stay
            // aligned by index.
            string[] preset   = { Properties.Resources.PresetSetting1, Properties.Resources.PresetSetting2, Properties.Resources.PresetSetting3 };
            string[] regValue = { Properties.Resources.kRegKeyPresetSetting1, Properties.Resources.kRegKeyPresetSetting2, Properties.Resources.kRegKeyPresetSetting3 };
            for (int i = 0; i < regValue.Count(); i++)
            {
                string value = RegistryControl.GetRegistryValue(Properties.Resources.kRegKeyInitializationTool, regValue[i]);
                if (value != "")
                {
                    preset[i] = value;
                }
            }
            return preset;
        }

        /// <summary>
        /// Input and output index pair for one intercom audio channel pair; Initialize fills
        /// Audio12 and Audio34 from the IO patch.
        /// </summary>
        public class DeviceChannelInfo
        {
            public DeviceChannelInfo(string input = "", string output = "")
            {
                inputIndex = input;
                outputIndex = output;
            }

            public string inputIndex { get; set; }
            public string outputIndex { get; set; }
        }

        /// <summary>
        /// Port settings as strings, matching what SetSdiIoInfo writes: port lists such as "1,2",
        /// counts such as "2", and SG modes "Off" or "SG1".
        /// </summary>
        public class SdiInOutInfo
        {
            public string inputPort { get; set; }
            public string inputPortNum { get; set; }
            public string outputPort { get; set; }
            public string outputPortNum { get; set; }
            public string p2pAudioSGMode { get; set; }
            public string p2pVideoSGMode { get; set; }
        }
    }
}
