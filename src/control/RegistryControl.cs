/*
 * Exposes one shared settings accessor through a lazily created singleton, and every instance
 * method forwards to it and returns its result unchanged. RxSettings drives the store in a fixed
 * order: IsDatabaseFileExists, then OpenDatabase with CreateDatabase as the fallback, then Load,
 * then the getters, and FinalizeDatabase last. Names here do not always match the accessor's
 * names, so searching for one may miss the other. Three static helpers reach keys under
 * HKEY_LOCAL_MACHINE directly. Two run a caller's delegate on an opened key and turn any exception
 * into a logged failure and an error message, and the third reads one string value.
 */
using Microsoft.Win32;
using InitializationTool.src.logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace InitializationTool.src.control
{
    public partial class RegistryControl
    {
        /// <summary>
        /// The one shared instance; it stays null until Instance is first read.
        /// </summary>
        private static RegistryControl m_this;

        /// <summary>
        /// Every instance method calls through this one accessor, created once by the private
        /// constructor, so all callers of Instance work with the same accessor object.
        /// </summary>
        private RxSettingAccessLib m_registryAcc;

        /// <summary>
        /// Creates the instance on the first read and returns that same object on every later read;
        /// because the constructor is private, this getter is the only way to obtain one.
        /// </summary>
        public static RegistryControl Instance
        {
            get
            {
                if (m_this == null)
                {
                    m_this = new RegistryControl();
                }

                return m_this;
            }
        }

        private RegistryControl()
        {
            m_registryAcc = new RxSettingAccessLib();
        }

        // すべて読み込む
        public bool Load()
        {
            // Load has to succeed after OpenDatabase or CreateDatabase before the getters are
            // used; RxSettings shows an error and stops when this returns false.
            return m_registryAcc.Load();
        }

        // すべて保存する
        public bool Save()
        {
            return m_registryAcc.Save();
        }

        // settingHistoryを保存する
        public bool SaveSettingHistory()
        {
            // MigrateToSettingHistory calls this right after SetSettingHistory, so that the seeded
            // history is persisted.
            return m_registryAcc.SaveSettingHistory();
        }

        public bool OpenDatabase()
        {
            // Returns false when the store cannot be opened; RxSettings.Initialize then falls back
            // to CreateDatabase, while RxSettings.ShrinkSettingHistory shows a message and
            // returns.
            return m_registryAcc.OpenDatabase();
        }

        public bool CreateDatabase()
        {
            return m_registryAcc.CreateDatabase();
        }

        public bool CloseDatabase()
        {
            return m_registryAcc.CloseDatabase();
        }

        public bool FinalizeDatabase()
        {
            // RxSettings calls this once its reads are done, and also when Load fails, so each
            // open-and-load sequence ends with it.
            return m_registryAcc.FinalizeDatabase();
        }

        public bool IsDatabaseFileExists()
        {
            // Initialize reads this before OpenDatabase so that a failed open can be reported
            // differently for an existing file and for a missing one.
            return m_registryAcc.IsDatabaseFileExists();
        }

        // 接続先CCMアドレスを取得する
        public string GetCCMAddress()
        {
            // The accessor calls this value RXC and spells it Accress; GetCCMPort, GetRTMPAddress
            // and SetCCMAddress follow the same pattern.
            return m_registryAcc.GetRXCAccress();
        }

        // 接続先CCMポートを取得する
        public string GetCCMPort()
        {
            return m_registryAcc.GetRXCPort();
        }

        // RTMPアドレスを取得する
        public string GetRTMPAddress()
        {
            return m_registryAcc.GetRTMPAccress();
        }

        // インストール先を取得する
        public string GetInstallDir()
        {
            return m_registryAcc.GetInstallDir();
        }

        // MachineModeを取得する
        public int GetMachineMode()
        {
            return m_registryAcc.GetMachineMode();
        }

        // SDI入力ボード数を取得する
        public int GetSDIBoardNum()
        {
            // The accessor method has no Get prefix here, unlike the wrapper.
            return m_registryAcc.SdiBoardNum();
        }

        // サポートしているSDIカード名を取得する
        public string[] GetSupportDeviceName()
        {
            return m_registryAcc.GetSupportDeviceName();
        }

        // Logファイル格納先を取得する
        public string GetLogFilePath()
        {
            return m_registryAcc.GetLogFilePath();
        }

        // レシーバ情報を送信するためのプログラム格納先を取得する
        public string RegistReceiverPath()
        {
            // Here it is the other way round: the wrapper has no Get prefix while the accessor
            // method does.
            return m_registryAcc.GetRegistReceiverPath();
        }

        // ProcessStartupWaitTimeを取得する
        public int GetProcessStartUpWaitTime()
        {
            return m_registryAcc.GetProcessStartUpWaitTime();
        }

        // 認証ユーザ名を取得する
        public string GetRxAuthenticationUsername()
        {
            return m_registryAcc.GetRxAuthenticationUsername();
        }

        // 認証パスワードを取得する
        public string GetRxAuthenticationPassword()
        {
            return m_registryAcc.GetRxAuthenticationPassword();
        }

        // MP4出力先を取得する
        public string GetMp4OutputPath()
        {
            return m_registryAcc.GetMp4OutputPath();
        }

        // ユーザ名を取得する
        public string GetMp4AuthUsername()
        {
            return m_registryAcc.GetMp4AuthUsername();
        }

        // パスワードを取得する
        public string GetMp4AuthPassword()
        {
            return m_registryAcc.GetMp4AuthPassword();
        }

        // HouseTcAppPathを取得する
        public string GetHouseTcAppPath()
        {
            return m_registryAcc.GetHouseTcAppPath();
        }

        // 出力映像に挿入するロゴ画像ファイルをフルパスで取得する
        public string GetLogoFilePath()
        {
            return m_registryAcc.GetLogoFilePath();
        }

        // インカムを有効にするか否かを取得する
        public int GetEnableIntercomFunction()
        {
            // Returned as an int; RxSettings converts it with Convert.ToBoolean, so 0 means off
            // and any other value, such as 1 or 2, means on.
            return m_registryAcc.GetEnableIntercomFunction();
        }

        // デバイスチャンネル数を取得する
        public string GetDeviceChannelNum()
        {
            return m_registryAcc.GetDeviceChannelNum();
        }

        // 使用するデバイス名を取得する
        public string GetDeviceName()
        {
            return m_registryAcc.GetDeviceName();
        }

        // インカム機能 IOパッチを取得する
        public System.ValueType[] GetIntercomDeviceIOPatch()
        {
            // Elements come back boxed as ValueType; RxSettings unboxes elements 0 and 1 as
            // KeyValuePair<string, string>, taking the key as the input index and the value as the
            // output index.
            return m_registryAcc.GetIntercomDeviceIOPatch();
        }

        // サポートしている出力デバイスのチャンネル名を取得する
        public string[] GetMonoDeviceName()
        {
            return m_registryAcc.GetMonoDeviceName();
        }

        // 受信状態取得用Receiverのアドレスを取得する
        public string GetReceiverStatusCheckAddress()
        {
            return m_registryAcc.GetReceiverStatusCheckAddress();
        }

        // 受信状態取得用Receiverのポートを取得する
        public string GetReceiverStatusCheckPort()
        {
            return m_registryAcc.GetReceiverStatusCheckPort();
        }

        // 送信状態取得用transmitterのアドレスを取得する
        public string GetTransmitterStatusCheckAddress()
        {
            return m_registryAcc.GetTransmitterStatusCheckAddress();
        }

        // 送信状態取得用transmitterのポートを取得する
        public string GetTransmitterStatusCheckPort()
        {
            return m_registryAcc.GetTransmitterStatusCheckPort();
        }

        // インカム状態取得用transmitterのアドレスを取得する
        public string GetIntercomStatusCheckAddress()
        {
            return m_registryAcc.GetIntercomStatusCheckAddress();
        }

        // インカム状態取得用transmitterのポートを取得する
        public string GetIntercomStatusCheckPort()
        {
            return m_registryAcc.GetIntercomStatusCheckPort();
        }

        // GetManagerConnectWaitTimeMSを取得する
        public int GetManagerConnectWaitTimeMS()
        {
            return m_registryAcc.GetManagerConnectWaitTimeMS();
        }

        // ManagerConnectMaxCount
        public int GetManagerConnectMaxCount()
        {
            return m_registryAcc.GetManagerConnectMaxCount();
        }

        // 入力SDIポート数を取得する
        public string GetInputSDIPortNum()
        {
            // Port counts are strings; Initialize compares this one with "1", "2" and "3" and
            // handles any other value the same as "3".
            return m_registryAcc.GetInputSDIPortNum();
        }

        // SDIの入力先ポート件を取得する
        public string GetInputSDIPort()
        {
            // Port lists are comma-separated, such as "1,2".
            return m_registryAcc.GetInputSDIPort();
        }

        // 出力SDIポート数を取得する
        public string GetOutputSDIPortNum()
        {
            return m_registryAcc.GetOutputSDIPortNum();
        }

        // SDIの出力先ポート件を取得する
        public string GetOutputSDIPort()
        {
            return m_registryAcc.GetOutputSDIPort();
        }

        // オーディオの入力信号割り振りプロパティを取得する
        public string GetP2PAudioSGMode()
        {
            // RxSettings treats any value other than "Off" as SG mode on; SetSdiIoInfo only writes
            // "Off" or "SG1".
            return m_registryAcc.GetP2PAudioSGMode();
        }

        // ビデオの入力信号割り振りプロパティを取得する
        public string GetP2PVideoSGMode()
        {
            return m_registryAcc.GetP2PVideoSGMode();
        }

        // 送信先認証ユーザ名
        public string GetTxAuthUserName()
        {
            return m_registryAcc.GetTxAuthUserName();
        }

        // 送信先認証パスワード
        public string GetTxAuthPassword()
        {
            return m_registryAcc.GetTxAuthPassword();
        }

        // 送信先CCMアドレス
        public string GetTXCPAddress()
        {
            return m_registryAcc.GetTXCPAddress();
        }

        // 送信先CCMポート
        public string GetTXCPPort()
        {
            return m_registryAcc.GetTXCPPort();
        }

        // P2P接続を利用するかを取得する
        public int GetUseP2P()
        {
            // Returned as an int and converted to bool by RxSettings, so any nonzero value enables
            // P2P.
            return m_registryAcc.GetUseP2P();
        }

        // 接続先CCMアドレスを設定する
        public bool SetCCMAddress(string s)
        {
            return m_registryAcc.SetRXCAccress(s);
        }

        // 接続先CCMポートを設定する
        public bool SetCCMPort(string port)
        {
            return m_registryAcc.SetRXCPort(port);
        }

        // 認証ユーザ名を設定する
        public bool SetAuthUserName(string userName)
        {
            return m_registryAcc.SetAuthUserName(userName);
        }

        // 認証パスワードを設定する
        public bool SetAuthPassword(string password)
        {
            return m_registryAcc.SetAuthPassword(password);
        }

        // 出力映像に挿入するロゴ画像ファイルをフルパスで設定する
        public bool SetLogoFilePath(string path)
        {
            return m_registryAcc.SetLogoFilePath(path);
        }

        // インカムを有効にするか否かを設定する
        public bool SetEnableIntercomFunction(int enableIntercom)
        {
            return m_registryAcc.SetEnableIntercomFunction(enableIntercom);
        }

        // デバイス名を設定する
        public bool SetDeviceName(string deviceName)
        {
            return m_registryAcc.SetDeviceName(deviceName);
        }

        // チャンネル数を設定する
        public bool SetDeviceChannelNum(string deviceChannelNum)
        {
            return m_registryAcc.SetDeviceChannelNum(deviceChannelNum);
        }

        // IOパッチを削除する
        public bool ClearIntercomDeviceIOPatch()
        {
            return m_registryAcc.ClearIntercomDeviceIOPatch();
        }

        // 入力SDIポート数を設定する
        public bool SetInputSDIPortNum(string s)
        {
            return m_registryAcc.SetInputSDIPortNum(s);
        }

        // SDIの入力先ポート件を設定する
        public bool SetInputSDIPort(string s)
        {
            return m_registryAcc.SetInputSDIPort(s);
        }

        // 出力SDIポート数を設定する
        public bool SetOutputSDIPortNum(string s)
        {
            return m_registryAcc.SetOutputSDIPortNum(s);
        }

        // SDIの出力先ポート件を設定する
        public bool SetOutputSDIPort(string s)
        {
            return m_registryAcc.SetOutputSDIPort(s);
        }

        // オーディオの入力信号割り振りプロパティを設定する
        public bool SetP2PAudioSGMode(string s)
        {
            return m_registryAcc.SetP2PAudioSGMode(s);
        }

        // ビデオの入力信号割り振りプロパティを設定する
        public bool SetP2PVideoSGMode(string s)
        {
            return m_registryAcc.SetP2PVideoSGMode(s);
        }

        // 送信先認証用ユーザ名
        public bool SetTxAuthUserName(string s)
        {
            return m_registryAcc.SetTxAuthUserName(s);
        }

        // 送信先認証用パスワード
        public bool SetTxAuthPassword(string s)
        {
            return m_registryAcc.SetTxAuthPassword(s);
        }

        // 送信先CCMサーバのアドレスを設定する
        public bool SetTXCPAddress(string s)
        {
            return m_registryAcc.SetTXCPAddress(s);
        }

        // 送信先CCMサーバのポートを設定する
        public bool SetTXCPPort(string s)
        {
            return m_registryAcc.SetTXCPPort(s);
        }

        public string GetDefaultCCMAccessPort()
        {
            return m_registryAcc.GetDefaultCCMAccessPort();
        }

        // 接続先履歴を取得する
        public System.Collections.ObjectModel.ObservableCollection<WSettingHistory> GetSettingHistory()
        {
            // The ObservableCollection constructor copies the items into a new list. Callers such
            // as CreateSettingHistoryList can therefore add and remove entries without changing
            // the sequence the accessor returned. The cast requires that result to implement
            // IEnumerable<WSettingHistory>.
            return new System.Collections.ObjectModel.ObservableCollection<WSettingHistory>((IEnumerable<WSettingHistory>)m_registryAcc.GetSettingHistory());
        }

        // 接続先履歴を設定する
        public bool SetSettingHistory()
        {
            // Takes no arguments; MigrateToSettingHistory calls it only when an RX address is
            // stored and the stored history is empty, and follows it with SaveSettingHistory.
            return m_registryAcc.SetSettingHistory();
        }

        // 接続先履歴をクリーンアップする
        public bool ShrinkSettingHistory(string[] in_preset, int in_num_history)
        {
            // in_preset holds CCM addresses and in_num_history a count; RxSettings passes the
            // preset addresses and SETTING_HISTORY_MAX_NUM, which is 2.
            return m_registryAcc.ShrinkSettingHistory(in_preset, in_num_history);
        }

        // 接続先履歴をクリアする
        public bool ClearSettingHistory()
        {
            // Clears by shrinking with no preset addresses and a count of 0, reusing the shrink
            // call instead of a separate accessor method.
            return m_registryAcc.ShrinkSettingHistory(new string[0], 0);
        }

        // レジストリを設定する
        public static bool SetRegistryValue(Func<RegistryKey, object[], bool> func, string key, object[] param, ref string err_msg)
        {
            // Returns func's result on success and false if opening the key or func throws; the
            // initial true is overwritten on both paths.
            bool ret = true;
            RegistryKey reg = null;
            try
            {
                // CreateSubKey opens the key for writing under HKEY_LOCAL_MACHINE and creates it,
                // with any missing parent keys, if absent; without write rights to that hive it
                // throws, and the catch below turns that into false.
                reg = Registry.LocalMachine.CreateSubKey(key);
                ret = func(reg, param);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("registry operation failed. msg: {0}", ex.Message));
                ret = false;
                // err_msg is written only on failure, so on success the caller's value is left as
                // it was.
                err_msg = ex.Message;
            }
            finally
            {
                // Runs after func returns or throws, so the key is closed in every case; func must
                // not keep reg for use after it returns.
                if (reg != null)
                {
                    reg.Close();
                    reg = null;
                }
            }

            return ret;
        }

        // レジストリを取得する
        public static object[] GetRegistryValue(Func<RegistryKey, object[], object[]> func, string key, object[] param, ref string err_msg)
        {
            // Failure shows up here as null instead of false. A func that itself returns null
            // looks the same, and only err_msg, which success leaves untouched, tells the two
            // apart if the caller clears it first.
            object[] ret = null;
            RegistryKey reg = null;
            try
            {
                // Even this read helper uses CreateSubKey, so reading creates a missing key and
                // needs the same write access as SetRegistryValue.
                reg = Registry.LocalMachine.CreateSubKey(key);
                ret = func(reg, param);
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("registry operation failed. msg: {0}", ex.Message));
                ret = null;
                err_msg = ex.Message;
            }
            finally
            {
                if (reg != null)
                {
                    reg.Close();
                    reg = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens the key read-only with OpenSubKey, so unlike the two helpers above it creates
        /// nothing and needs no write access. It returns an empty string when the key path or the
        /// value is absent, and GetPresetSettings treats that result as not set.
        /// </summary>
        public static string GetRegistryValue(string path, string key)
        {
            string value = "";
            RegistryKey reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false);
            if (reg != null)
            {
                string regValue = (string)reg.GetValue(key);
                if (regValue != null)
                {
                    value = regValue;
                }
                reg.Close();
            }
            return value;
        }
    }
}
