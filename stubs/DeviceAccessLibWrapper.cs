// Stand-in for the product's DeviceAccessLibWrapper, which lists the audio devices. The devices are
// hardware this machine lacks: it lists the names that the environment variables
// AUDIO_INPUT_DEVICES and AUDIO_OUTPUT_DEVICES give, separated by ';', each one enabled, and empty
// lists without them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceAccessLibWrapper
{
    public class DeviceAccessLibWrapper
    {
        public void GetAudioDeviceName(ref ValueType[] input_device_name, ref ValueType[] output_device_name)
        {
            input_device_name = deviceNames("AUDIO_INPUT_DEVICES");
            output_device_name = deviceNames("AUDIO_OUTPUT_DEVICES");
        }

        private static ValueType[] deviceNames(string variable)
        {
            string names = Environment.GetEnvironmentVariable(variable) ?? "";
            return names.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => (ValueType)new KeyValuePair<string, bool>(name, true))
                .ToArray();
        }
    }
}
