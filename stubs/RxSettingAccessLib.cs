// Stand-in for the product's RxSettingAccessLib, the unit's settings store, which this repository
// lacks. It keeps the settings in one JSON file: the path comes from the environment variable
// RX_SETTING_FILE, else RxSetting.json beside this assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One stored management server: the address, port, user and key that the CCM page offers again.
/// </summary>
public class WSettingHistory
{
    public string Name { get; set; }
    public WStreamingReceiverSettings streaming_receiver_settings { get; set; } = new WStreamingReceiverSettings();
}

public class WStreamingReceiverSettings
{
    public string ccm_address { get; set; }
    public string ccm_port { get; set; }
    public string ccm_user_name { get; set; }
    public string ccm_key { get; set; }
}

public class RxSettingAccessLib
{
    public const string kFilePathVariable = "RX_SETTING_FILE";
    private const string kDefaultCCMAccessPort = "443";

    /// <summary>
    /// The file as OpenDatabase read it; null while the store is closed.
    /// </summary>
    private JObject opened_;

    /// <summary>
    /// What the getters return and Save writes. Defaults until Load reads the file.
    /// </summary>
    private JObject values_;

    public RxSettingAccessLib()
    {
        values_ = createDefaults();
    }

    private static string filePath()
    {
        string path = Environment.GetEnvironmentVariable(kFilePathVariable);
        if (string.IsNullOrEmpty(path))
        {
            path = Path.Combine(assemblyDir(), "RxSetting.json");
        }
        return Path.GetFullPath(path);
    }

    private static string assemblyDir()
    {
        return Path.GetDirectoryName(typeof(RxSettingAccessLib).Assembly.Location);
    }

    private static JObject createDefaults()
    {
        // The log folder sits beside the store file and must exist before the logger lists it.
        string log_dir = Path.Combine(Path.GetDirectoryName(filePath()), "log") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(log_dir);
        string install_dir = assemblyDir() + Path.DirectorySeparatorChar;

        return new JObject
        {
            ["RXCAccress"] = "",
            ["RXCPort"] = kDefaultCCMAccessPort,
            ["RTMPAccress"] = "",
            ["InstallDir"] = install_dir,
            ["MachineMode"] = 0,
            ["SdiBoardNum"] = 1,
            ["SupportDeviceName"] = new JArray("Intercom", "Headset"),
            ["MonoDeviceName"] = new JArray("Headset"),
            ["LogFilePath"] = log_dir,
            ["RegistReceiverPath"] = install_dir + "RegistReceiver.exe",
            ["ProcessStartUpWaitTime"] = 30000,
            ["RxAuthenticationUsername"] = "",
            ["RxAuthenticationPassword"] = "",
            ["Mp4OutputPath"] = "",
            ["Mp4AuthUsername"] = "",
            ["Mp4AuthPassword"] = "",
            ["HouseTcAppPath"] = "",
            ["LogoFilePath"] = "",
            ["EnableIntercomFunction"] = 0,
            ["DeviceChannelNum"] = "",
            ["DeviceName"] = "",
            ["IntercomDeviceIOPatch"] = new JArray(),
            ["ReceiverStatusCheckAddress"] = "127.0.0.1",
            ["ReceiverStatusCheckPort"] = "8001",
            ["TransmitterStatusCheckAddress"] = "127.0.0.1",
            ["TransmitterStatusCheckPort"] = "8002",
            ["IntercomStatusCheckAddress"] = "127.0.0.1",
            ["IntercomStatusCheckPort"] = "8003",
            ["ManagerConnectWaitTimeMS"] = 1000,
            ["ManagerConnectMaxCount"] = 10,
            ["InputSDIPortNum"] = "",
            ["InputSDIPort"] = "",
            ["OutputSDIPortNum"] = "2",
            ["OutputSDIPort"] = "1,2",
            ["P2PAudioSGMode"] = "Off",
            ["P2PVideoSGMode"] = "Off",
            ["TxAuthUserName"] = "",
            ["TxAuthPassword"] = "",
            ["TXCPAddress"] = "",
            ["TXCPPort"] = "",
            ["UseP2P"] = 0,
            ["SettingHistory"] = new JArray(),
        };
    }

    private string text(string key) { return (string)values_[key] ?? ""; }
    private int number(string key) { return (int)values_[key]; }
    private string[] texts(string key) { return values_[key].ToObject<string[]>(); }
    private bool set(string key, JToken value) { values_[key] = value; return true; }

    private List<WSettingHistory> settingHistory()
    {
        return values_["SettingHistory"].ToObject<List<WSettingHistory>>();
    }

    public bool IsDatabaseFileExists() { return File.Exists(filePath()); }

    public bool OpenDatabase()
    {
        try
        {
            opened_ = JObject.Parse(File.ReadAllText(filePath()));
            return true;
        }
        catch (Exception)
        {
            opened_ = null;
            return false;
        }
    }

    public bool CreateDatabase()
    {
        values_ = createDefaults();
        opened_ = (JObject)values_.DeepClone();
        return Save();
    }

    public bool Load()
    {
        if (opened_ == null)
        {
            return false;
        }
        // Keys the file lacks keep their defaults.
        values_ = createDefaults();
        values_.Merge(opened_, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
        return true;
    }

    public bool Save()
    {
        try
        {
            File.WriteAllText(filePath(), values_.ToString(Formatting.Indented));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool SaveSettingHistory() { return Save(); }
    public bool FinalizeDatabase() { opened_ = null; return true; }
    public bool CloseDatabase() { opened_ = null; return true; }

    public string GetRXCAccress() { return text("RXCAccress"); }
    public string GetRXCPort() { return text("RXCPort"); }
    public string GetRTMPAccress() { return text("RTMPAccress"); }
    public string GetInstallDir() { return text("InstallDir"); }
    public int GetMachineMode() { return number("MachineMode"); }
    public int SdiBoardNum() { return number("SdiBoardNum"); }
    public string[] GetSupportDeviceName() { return texts("SupportDeviceName"); }
    public string GetLogFilePath() { return text("LogFilePath"); }
    public string GetRegistReceiverPath() { return text("RegistReceiverPath"); }
    public int GetProcessStartUpWaitTime() { return number("ProcessStartUpWaitTime"); }
    public string GetRxAuthenticationUsername() { return text("RxAuthenticationUsername"); }
    public string GetRxAuthenticationPassword() { return text("RxAuthenticationPassword"); }
    public string GetMp4OutputPath() { return text("Mp4OutputPath"); }
    public string GetMp4AuthUsername() { return text("Mp4AuthUsername"); }
    public string GetMp4AuthPassword() { return text("Mp4AuthPassword"); }
    public string GetHouseTcAppPath() { return text("HouseTcAppPath"); }
    public string GetLogoFilePath() { return text("LogoFilePath"); }
    public int GetEnableIntercomFunction() { return number("EnableIntercomFunction"); }
    public string GetDeviceChannelNum() { return text("DeviceChannelNum"); }
    public string GetDeviceName() { return text("DeviceName"); }
    public string[] GetMonoDeviceName() { return texts("MonoDeviceName"); }
    public string GetReceiverStatusCheckAddress() { return text("ReceiverStatusCheckAddress"); }
    public string GetReceiverStatusCheckPort() { return text("ReceiverStatusCheckPort"); }
    public string GetTransmitterStatusCheckAddress() { return text("TransmitterStatusCheckAddress"); }
    public string GetTransmitterStatusCheckPort() { return text("TransmitterStatusCheckPort"); }
    public string GetIntercomStatusCheckAddress() { return text("IntercomStatusCheckAddress"); }
    public string GetIntercomStatusCheckPort() { return text("IntercomStatusCheckPort"); }
    public int GetManagerConnectWaitTimeMS() { return number("ManagerConnectWaitTimeMS"); }
    public int GetManagerConnectMaxCount() { return number("ManagerConnectMaxCount"); }
    public string GetInputSDIPortNum() { return text("InputSDIPortNum"); }
    public string GetInputSDIPort() { return text("InputSDIPort"); }
    public string GetOutputSDIPortNum() { return text("OutputSDIPortNum"); }
    public string GetOutputSDIPort() { return text("OutputSDIPort"); }
    public string GetP2PAudioSGMode() { return text("P2PAudioSGMode"); }
    public string GetP2PVideoSGMode() { return text("P2PVideoSGMode"); }
    public string GetTxAuthUserName() { return text("TxAuthUserName"); }
    public string GetTxAuthPassword() { return text("TxAuthPassword"); }
    public string GetTXCPAddress() { return text("TXCPAddress"); }
    public string GetTXCPPort() { return text("TXCPPort"); }
    public int GetUseP2P() { return number("UseP2P"); }
    public string GetDefaultCCMAccessPort() { return kDefaultCCMAccessPort; }

    /// <summary>
    /// Each stored pair is an input and an output index, as KeyValuePair&lt;string, string&gt;.
    /// </summary>
    public ValueType[] GetIntercomDeviceIOPatch()
    {
        return values_["IntercomDeviceIOPatch"].ToObject<string[][]>()
            .Select(pair => (ValueType)new KeyValuePair<string, string>(pair[0], pair[1]))
            .ToArray();
    }

    public bool SetRXCAccress(string s) { return set("RXCAccress", s); }
    public bool SetRXCPort(string s) { return set("RXCPort", s); }
    public bool SetAuthUserName(string s) { return set("RxAuthenticationUsername", s); }
    public bool SetAuthPassword(string s) { return set("RxAuthenticationPassword", s); }
    public bool SetLogoFilePath(string s) { return set("LogoFilePath", s); }
    public bool SetEnableIntercomFunction(int value) { return set("EnableIntercomFunction", value); }
    public bool SetDeviceName(string s) { return set("DeviceName", s); }
    public bool SetDeviceChannelNum(string s) { return set("DeviceChannelNum", s); }
    public bool ClearIntercomDeviceIOPatch() { return set("IntercomDeviceIOPatch", new JArray()); }
    public bool AddIntercomDeviceIOPatch(string input_index, string output_index)
    {
        ((JArray)values_["IntercomDeviceIOPatch"]).Add(new JArray(input_index, output_index));
        return true;
    }
    public bool SetInputSDIPortNum(string s) { return set("InputSDIPortNum", s); }
    public bool SetInputSDIPort(string s) { return set("InputSDIPort", s); }
    public bool SetOutputSDIPortNum(string s) { return set("OutputSDIPortNum", s); }
    public bool SetOutputSDIPort(string s) { return set("OutputSDIPort", s); }
    public bool SetP2PAudioSGMode(string s) { return set("P2PAudioSGMode", s); }
    public bool SetP2PVideoSGMode(string s) { return set("P2PVideoSGMode", s); }
    public bool SetTxAuthUserName(string s) { return set("TxAuthUserName", s); }
    public bool SetTxAuthPassword(string s) { return set("TxAuthPassword", s); }
    public bool SetTXCPAddress(string s) { return set("TXCPAddress", s); }
    public bool SetTXCPPort(string s) { return set("TXCPPort", s); }

    /// <summary>
    /// The stored entries, newest first, as new objects on every call.
    /// </summary>
    public System.Collections.IEnumerable GetSettingHistory()
    {
        return settingHistory();
    }

    /// <summary>
    /// Puts the current address, port, user and key first in the history, in place of an entry
    /// with the same address.
    /// </summary>
    public bool SetSettingHistory()
    {
        var entry = new WSettingHistory { Name = GetRXCAccress() };
        entry.streaming_receiver_settings.ccm_address = GetRXCAccress();
        entry.streaming_receiver_settings.ccm_port = GetRXCPort();
        entry.streaming_receiver_settings.ccm_user_name = GetRxAuthenticationUsername();
        entry.streaming_receiver_settings.ccm_key = GetRxAuthenticationPassword();

        var history = settingHistory();
        history.RemoveAll(item => item.streaming_receiver_settings.ccm_address == entry.Name);
        history.Insert(0, entry);
        return set("SettingHistory", JArray.FromObject(history));
    }

    /// <summary>
    /// Keeps the entries whose address is a preset and the first in_num_history others, and
    /// writes the file.
    /// </summary>
    public bool ShrinkSettingHistory(string[] in_preset, int in_num_history)
    {
        int others = 0;
        var history = settingHistory()
            .Where(item => in_preset.Contains(item.streaming_receiver_settings.ccm_address) || others++ < in_num_history)
            .ToList();
        set("SettingHistory", JArray.FromObject(history));
        return Save();
    }
}
