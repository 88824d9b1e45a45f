/*
 * Gives each test its own empty data folder, since xUnit builds a new test class instance per test
 * and disposes it afterwards.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Util;
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Misaria.Norterel.Standalone.Common.Tests
{
    /// <summary>Points the shared data folder at an empty temporary folder for one test.</summary>
    public abstract class TempDataFolder : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "standalone-tests-" + Guid.NewGuid().ToString("N"));

        protected TempDataFolder()
        {
            Directory.CreateDirectory(Folder);
            // Location and the setting singleton are static, so tests run one at a time and the
            // instance is reloaded from the new folder.
            DataFolder.Location = Folder;
            StandaloneSettingDefine.ReloadInstance();
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
