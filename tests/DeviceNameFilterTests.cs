using System;
using System.Collections.Generic;
using System.Linq;
using InitializationTool.src.page.filter;
using Xunit;

namespace InitializationTool.Tests
{
    public class DeviceNameFilterTests
    {
        public DeviceNameFilterTests()
        {
            TestStore.Reset("{ \"MonoDeviceName\": [\"Headset\"] }");
        }

        private static ValueType[] devices(params string[] names)
        {
            // A name starting with '!' is a disabled device.
            return names.Select(name => (ValueType)new KeyValuePair<string, bool>(name.TrimStart('!'), !name.StartsWith("!"))).ToArray();
        }

        private static ValueType[] countDevices(DeviceNameFilter filter, ValueType[] input)
        {
            ValueType[] output = devices();
            filter.GetDeviceCount(ref input, ref output);
            return input;
        }

        [Fact]
        public void SuffixFilter_KeepsOnlySuffixesOfSupportedNamesOnce()
        {
            var suffixes = new DeviceNameSuffixFilter().GetSupportSuffix(
                devices("Mic 1 (Intercom A)", "Mic 2 (Intercom A)", "Speaker (USB Audio)", "Line (Intercom B)"),
                new[] { "Intercom" });

            Assert.Equal(new[] { " (Intercom A)", " (Intercom B)" }, suffixes);
        }

        [Fact]
        public void Filter_KeepsTheLastTwoMatchingDevicesReversed()
        {
            var filter = new DeviceNameFilter(" (Intercom A)");

            countDevices(filter, devices("Mic 1 (Intercom A)", "Other (USB Audio)", "Mic 2 (Intercom A)", "Mic 3 (Intercom A)"));

            Assert.Equal(2, filter.count_);
            Assert.Equal(new[] { new KeyValuePair<string, string>("2", "Mic 3"), new KeyValuePair<string, string>("1", "Mic 2") },
                filter.input_device_name_);
            Assert.Equal("Intercom A", filter.GetKey());
        }

        [Fact]
        public void Filter_SkipsADisabledDeviceButKeepsItsIndex()
        {
            var filter = new DeviceNameFilter(" (Intercom A)");

            countDevices(filter, devices("!Mic 1 (Intercom A)", "Mic 2 (Intercom A)"));

            Assert.Equal(new[] { new KeyValuePair<string, string>("1", "Mic 2") }, filter.input_device_name_);
        }

        [Fact]
        public void Filter_ShowsMonoDevicesUnderTheHeadsetName()
        {
            var filter = new DeviceNameFilter(" (Headset A)");

            countDevices(filter, devices("Mic 1 (Headset A)", "Mic 2 (Headset A)"));

            Assert.True(filter.is_mono_);
            Assert.Equal(new[] { "Headset 1-CH", "Headset 1-CH" }, filter.input_device_name_.Select(item => item.Value));
        }
    }
}
