using System.Reflection;
using InitializationTool.src.command;
using InitializationTool.src.control;
using Xunit;

namespace InitializationTool.Tests
{
    public class ResetCommandTests
    {
        [Fact]
        public void Reset_WritesTheDefaultSgModesAndChannelCountToTheStore()
        {
            // Seeding non-default values shows that the reset overwrites them rather than leaving
            // them untouched.
            TestStore.Reset("{\"P2PAudioSGMode\": \"SG1\", \"P2PVideoSGMode\": \"SG1\", \"DeviceChannelNum\": \"4\"}");
            var settings = new RxSettings
            {
                IO_Param = new RxSettings.SdiInOutInfo(),
                Audio12 = new RxSettings.DeviceChannelInfo(),
                Audio34 = new RxSettings.DeviceChannelInfo(),
            };

            // The reset step's own writes. Its caller initRxSetting logs first, and Logger can't run under Mono.
            var set_rx_setting = typeof(ResetCommand).GetMethod("setRxSetting", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)set_rx_setting.Invoke(new ResetCommand(), new object[] { settings }));

            // Reopening and loading reads back what was written to the store, not the in-memory
            // settings.
            var reg = RegistryControl.Instance;
            Assert.True(reg.OpenDatabase());
            Assert.True(reg.Load());
            // Both SG modes reset to Off, the channel count is cleared, and the output is two
            // ports, 1 and 2.
            Assert.Equal(new[] { "Off", "Off", "", "2", "1,2" },
                new[] { reg.GetP2PAudioSGMode(), reg.GetP2PVideoSGMode(), reg.GetDeviceChannelNum(), reg.GetOutputSDIPortNum(), reg.GetOutputSDIPort() });
            reg.FinalizeDatabase();
        }
    }
}
