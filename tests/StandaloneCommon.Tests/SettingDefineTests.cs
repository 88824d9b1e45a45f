/*
 * Round-trips every field of StandaloneSettingDefine through the singleton's save and reload, the
 * backup save and the export model, each against a fresh temporary data folder from the base
 * class.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key.Data;
using Misaria.Norterel.Standalone.Common.Util;
using System.IO;
using Xunit;

namespace Misaria.Norterel.Standalone.Common.Tests
{
    public class SettingDefineTests : TempDataFolder
    {
        /// <summary>
        /// Sets all five flags and puts one tagged entry into each of the three lists, so a test
        /// can tell which fill a loaded value came from.
        /// </summary>
        private static void Fill(StandaloneSettingDefine define, string tag)
        {
            define.ServiceEnabled = true;
            define.SecureMode = true;
            define.SettingToolLimit = true;
            define.UseMsAccount = true;
            define.UseAdUpn = true;
            define.AccountPrefixPairList.Add(new StandaloneSettingDefine.AccountPrefixPair { Account = @"CORP\" + tag, Prefix = "cccccc" + tag, KeyType = KeyType.YubiKey });
            define.MasterKeyPrefixList.Add("master" + tag);
            define.SettingToolAllowPrefixList.Add("admin" + tag);
        }

        private static void AssertFilled(StandaloneSettingDefine define, string tag)
        {
            Assert.True(define.ServiceEnabled && define.SecureMode && define.SettingToolLimit && define.UseMsAccount && define.UseAdUpn);
            // Assert.Single fails when the list holds more or fewer than one entry, so duplicated
            // entries are caught too.
            var pair = Assert.Single(define.AccountPrefixPairList);
            Assert.Equal((@"CORP\" + tag, "cccccc" + tag, KeyType.YubiKey), (pair.Account, pair.Prefix, pair.KeyType));
            Assert.Equal(new[] { "master" + tag }, define.MasterKeyPrefixList);
            Assert.Equal(new[] { "admin" + tag }, define.SettingToolAllowPrefixList);
        }

        [Fact]
        public void WithoutFileInstanceIsEmpty()
        {
            var define = StandaloneSettingDefine.Instance;
            // With no file in the folder the instance holds defaults: every flag false and every
            // list empty.
            Assert.False(define.ServiceEnabled || define.SecureMode || define.SettingToolLimit || define.UseMsAccount || define.UseAdUpn);
            Assert.Empty(define.AccountPrefixPairList);
            Assert.Empty(define.MasterKeyPrefixList);
            Assert.Empty(define.SettingToolAllowPrefixList);
        }

        [Fact]
        public void SavedSettingsComeBackAfterReload()
        {
            Fill(StandaloneSettingDefine.Instance, "a");
            StandaloneSettingDefine.SaveInstance();

            // The check after ReloadInstance is what ties the result to the saved file rather than
            // to the object Fill changed.
            StandaloneSettingDefine.ReloadInstance();

            AssertFilled(StandaloneSettingDefine.Instance, "a");
        }

        [Fact]
        public void SaveWithBackupKeepsReplacedFile()
        {
            StandaloneSettingDefine.SaveInstance();
            // The first save must leave exactly one file in the folder; its text is what the
            // backup must keep.
            var before = File.ReadAllText(Assert.Single(Directory.GetFiles(Folder)));
            Fill(StandaloneSettingDefine.Instance, "a");

            StandaloneSettingDefine.SaveInstance(true);

            // Saving with true after changing the settings must leave exactly one .bak file,
            // holding the earlier text.
            var backup = Assert.Single(Directory.GetFiles(Folder, "*.bak"));
            Assert.Equal(before, File.ReadAllText(backup));
        }

        [Fact]
        public void ExportedFileImportsEverySetting()
        {
            var exported = new StandaloneSettingDefine();
            Fill(exported, "b");
            var stream = new MemoryStream();
            SimpleXmlOperator.WriteXml(stream, new ImportExportSettingsModel { SettingDefine = exported });
            // After writing, the stream position is at its end; ReadXml must start from zero.
            stream.Position = 0;

            var imported = SimpleXmlOperator.ReadXml<ImportExportSettingsModel>(stream).SettingDefine;
            StandaloneSettingDefine.Instance.ImportFromOtherDefine(imported);

            AssertFilled(StandaloneSettingDefine.Instance, "b");
        }

        [Theory]
        [InlineData(@"CORP\user", true)]
        [InlineData("user@corp.example", true)]
        [InlineData("user", false)]
        public void PairIsDomainForDomainAccountForms(string account, bool isDomain)
        {
            Assert.Equal(isDomain, new StandaloneSettingDefine.AccountPrefixPair { Account = account }.IsDomain);
        }
    }
}
