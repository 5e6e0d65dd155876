using System.Linq;
using InitializationTool.Properties;
using InitializationTool.src.control;
using Microsoft.Win32;
using Xunit;

namespace InitializationTool.Tests
{
    public class RxSettingsTests
    {
        private readonly RxSettings settings_;
        private readonly string[] presets_;

        public RxSettingsTests()
        {
            // xUnit builds a new instance per test, so each test starts from an empty store.
            TestStore.Reset();
            settings_ = new RxSettings();
            // Names of the built-in presets, the fixed head of every history list.
            presets_ = settings_.CreatePresetSettings().Select(item => item.Name).ToArray();
        }

        private void addToHistory(string address, string user = "user", string key = "password")
        {
            settings_.RX_CCMAddress = address;
            settings_.RX_CCMPort = "443";
            settings_.RX_UserName = user;
            settings_.RX_Password = key;
            settings_.HistoryUpdated = true;
            settings_.UpdateSettingHistory();
        }

        private string[] historyNames()
        {
            return settings_.SettingHistory.Select(item => item.Name).ToArray();
        }

        private void storeHistoryEntry(string address, string user, string key)
        {
            var reg = RegistryControl.Instance;
            reg.SetCCMAddress(address);
            reg.SetCCMPort("443");
            reg.SetAuthUserName(user);
            reg.SetAuthPassword(key);
            reg.SetSettingHistory();
        }

        /// <summary>
        /// Config 0 swaps the roles of input and output, and only configs 3 and 4 turn the SG modes
        /// on.
        /// </summary>
        [Theory]
        [InlineData(0, "0", "0", "1,2", "2", "Off")]
        [InlineData(1, "1", "1", "2", "1", "Off")]
        [InlineData(2, "1,2", "2", "2", "1", "Off")]
        [InlineData(3, "1,2", "2", "2", "1", "SG1")]
        [InlineData(4, "1", "1", "2", "1", "SG1")]
        public void SetSdiIoInfo_WritesThePortLayoutOfEachConfig(int io_config, string input_port, string input_num, string output_port, string output_num, string sg_mode)
        {
            // A fresh IO_Param keeps values from another row from leaking into this one.
            settings_.IO_Param = new RxSettings.SdiInOutInfo();

            settings_.SetSdiIoInfo(io_config);

            Assert.Equal(io_config, settings_.IO_Config);
            Assert.Equal(new[] { input_port, input_num, output_port, output_num, sg_mode, sg_mode },
                new[] { settings_.IO_Param.inputPort, settings_.IO_Param.inputPortNum, settings_.IO_Param.outputPort,
                        settings_.IO_Param.outputPortNum, settings_.IO_Param.p2pAudioSGMode, settings_.IO_Param.p2pVideoSGMode });
        }

        /// <summary>
        /// Two servers are kept after the presets, newest first. Re-adding a moves it to the front,
        /// and adding c then drops b.
        /// </summary>
        [Fact]
        public void UpdateSettingHistory_PutsTheNewestServerFirstAfterThePresetsAndKeepsTwo()
        {
            settings_.SettingHistory = settings_.CreatePresetSettings();

            addToHistory("a.example.com");
            addToHistory("b.example.com");
            Assert.Equal(presets_.Concat(new[] { "b.example.com", "a.example.com" }), historyNames());

            addToHistory("a.example.com");
            Assert.Equal(presets_.Concat(new[] { "a.example.com", "b.example.com" }), historyNames());

            addToHistory("c.example.com");
            Assert.Equal(presets_.Concat(new[] { "c.example.com", "a.example.com" }), historyNames());
        }

        /// <summary>
        /// A preset is edited where it stands and is not added to the history list.
        /// </summary>
        [Fact]
        public void UpdateSettingHistory_UpdatesAPresetInPlace()
        {
            settings_.SettingHistory = settings_.CreatePresetSettings();
            addToHistory("a.example.com");

            addToHistory(presets_[1], "preset-user", "preset-key");

            Assert.Equal(presets_.Concat(new[] { "a.example.com" }), historyNames());
            Assert.Equal("preset-user", settings_.SettingHistory[1].streaming_receiver_settings.ccm_user_name);
            Assert.Equal("preset-key", settings_.SettingHistory[1].streaming_receiver_settings.ccm_key);
        }

        [Fact]
        public void CreateSettingHistoryList_GivesAPresetTheStoredCredentialsAndFollowsWithTwoOthers()
        {
            // Stored in order x, preset, y, z, the list gives presets then z, y; x falls off and
            // the preset takes the stored credentials.
            storeHistoryEntry("x.example.com", "x", "x-key");
            storeHistoryEntry(presets_[0], "preset-user", "preset-key");
            storeHistoryEntry("y.example.com", "y", "y-key");
            storeHistoryEntry("z.example.com", "z", "z-key");

            var history = settings_.CreateSettingHistoryList();

            Assert.Equal(presets_.Concat(new[] { "z.example.com", "y.example.com" }), history.Select(item => item.Name));
            Assert.Equal("preset-user", history[0].streaming_receiver_settings.ccm_user_name);
            Assert.Equal("preset-key", history[0].streaming_receiver_settings.ccm_key);
        }

        [Fact]
        public void PresetWrittenUnderTheToolsRegistryKey_ReplacesTheBuiltInOne()
        {
            // Parent of the tool's key, remembered so cleanup can tell whether this test created
            // it.
            string parent_key = Resources.kRegKeyInitializationTool.Substring(0, Resources.kRegKeyInitializationTool.LastIndexOf('\\'));
            bool parent_existed = Registry.LocalMachine.OpenSubKey(parent_key) != null;
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(Resources.kRegKeyInitializationTool))
                {
                    // The value is "address,port", and it replaces only the second preset.
                    key.SetValue(Resources.kRegKeyPresetSetting2, "ccm.example.com,8443");
                }

                var presets = settings_.CreatePresetSettings();

                Assert.Equal(presets_[0], presets[0].Name);
                Assert.Equal("ccm.example.com", presets[1].streaming_receiver_settings.ccm_address);
                Assert.Equal("8443", presets[1].streaming_receiver_settings.ccm_port);
                Assert.Equal(presets_[2], presets[2].Name);
            }
            finally
            {
                // An existing parent keeps its keys and loses only the value written here.
                if (parent_existed)
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(Resources.kRegKeyInitializationTool, true))
                    {
                        key.DeleteValue(Resources.kRegKeyPresetSetting2, false);
                    }
                }
                else
                {
                    // Otherwise the whole tree this test created is removed.
                    Registry.LocalMachine.DeleteSubKeyTree(parent_key, false);
                }
            }
        }
    }
}
