using System;
using System.IO;
using InitializationTool.src.control;
using Xunit;

// The settings store behind RegistryControl is one shared instance, so tests that use it run one at a
// time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InitializationTool.Tests
{
    /// <summary>
    /// Points the settings store at a file in a temporary folder and starts each test from a new
    /// store, optionally with some values written into it.
    /// </summary>
    internal static class TestStore
    {
        private static readonly string file_path_ = Path.Combine(Path.GetTempPath(), "InitializationTool.Tests." + Guid.NewGuid().ToString("N"), "RxSetting.json");

        public static void Reset(string json = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file_path_));
            Environment.SetEnvironmentVariable(RxSettingAccessLib.kFilePathVariable, file_path_);
            var reg = RegistryControl.Instance;
            Assert.True(reg.CreateDatabase());
            if (json != null)
            {
                File.WriteAllText(file_path_, json);
                Assert.True(reg.OpenDatabase());
                Assert.True(reg.Load());
            }
        }
    }
}
