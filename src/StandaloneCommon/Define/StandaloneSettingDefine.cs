/*
 * Holds the shared settings as one lazily loaded instance backed by an XML file in the data
 * folder. Callers change Instance in place and then call SaveInstance to write it. ReloadInstance
 * replaces the instance from disk, so references taken earlier keep the old values. A missing file
 * counts as empty settings, with every flag off and empty lists.
 */
using Misaria.Norterel.Standalone.Common.Key.Data;
using Misaria.Norterel.Standalone.Common.Util;
using System.Collections.Generic;
using System.IO;

namespace Misaria.Norterel.Standalone.Common.Define
{
    /// <summary>ログオンサービスと管理ツールが共有する設定。</summary>
    public class StandaloneSettingDefine
    {
        /// <summary>設定ファイル名</summary>
        private const string FileName = "StandaloneSetting.xml";

        /// <summary>読み込み済みの設定</summary>
        private static StandaloneSettingDefine instance;

        /// <summary>アカウントとプレフィックスの組。</summary>
        public class AccountPrefixPair
        {
            /// <summary>アカウント</summary>
            public string Account { get; set; }

            /// <summary>プレフィックス</summary>
            public string Prefix { get; set; }

            /// <summary>鍵の種類</summary>
            public KeyType KeyType { get; set; }

            /// <summary>ドメインアカウント（DOMAIN\user または user@domain）かどうか</summary>
            public bool IsDomain
            {
                get { return Account != null && (Account.Contains(@"\") || Account.Contains("@")); }
            }
        }

        /// <summary>サービスによる制御が有効かどうか</summary>
        public bool ServiceEnabled { get; set; }

        /// <summary>セキュアモード</summary>
        public bool SecureMode { get; set; }

        /// <summary>管理ツールを管理用鍵に限定するかどうか</summary>
        public bool SettingToolLimit { get; set; }

        /// <summary>Microsoftアカウントを使用するかどうか</summary>
        public bool UseMsAccount { get; set; }

        /// <summary>ADのUPNでログインするかどうか</summary>
        public bool UseAdUpn { get; set; }

        /// <summary>アカウントとプレフィックスの組のリスト</summary>
        public List<AccountPrefixPair> AccountPrefixPairList { get; set; } = new List<AccountPrefixPair>();

        /// <summary>マスタキーのプレフィックスのリスト</summary>
        public List<string> MasterKeyPrefixList { get; set; } = new List<string>();

        /// <summary>管理ツールを使用できる鍵のプレフィックスのリスト</summary>
        public List<string> SettingToolAllowPrefixList { get; set; } = new List<string>();

        /// <summary>設定ファイルのパス</summary>
        private static string FilePath
        {
            get { return Path.Combine(DataFolder.Location, FileName); }
        }

        /// <summary>設定を取得する（初回は設定ファイルから読み込む）。</summary>
        public static StandaloneSettingDefine Instance
        {
            get
            {
                if (instance == null)
                {
                    // The file is loaded once; later changes to it are seen only after
                    // ReloadInstance.
                    ReloadInstance();
                }

                return instance;
            }
        }

        /// <summary>設定ファイルから設定を読み直す。ファイルがなければ空の設定とする。</summary>
        public static void ReloadInstance()
        {
            if (!File.Exists(FilePath))
            {
                // These empty settings are not written to disk until SaveInstance is called.
                instance = new StandaloneSettingDefine();
                return;
            }

            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                instance = SimpleXmlOperator.ReadXml<StandaloneSettingDefine>(stream);
            }
        }

        /// <summary>設定を設定ファイルに書き込む。</summary>
        /// <param name="backup">trueの場合は置き換える前のファイルを.bakとして残す</param>
        public static void SaveInstance(bool backup = false)
        {
            // Going through Instance loads the file first if nothing was loaded yet, so saving
            // without changes rewrites the same content.
            var define = Instance;
            Directory.CreateDirectory(DataFolder.Location);

            if (backup && File.Exists(FilePath))
            {
                // The copy, StandaloneSetting.bak, overwrites any older .bak, so only the previous
                // version is kept.
                File.Copy(FilePath, Path.ChangeExtension(FilePath, ".bak"), true);
            }

            // FileMode.Create truncates the file before writing.
            using (var stream = new FileStream(FilePath, FileMode.Create))
            {
                SimpleXmlOperator.WriteXml(stream, define);
            }
        }

        /// <summary>他の設定の内容をすべて取り込む。</summary>
        /// <param name="other">取り込む設定</param>
        public void ImportFromOtherDefine(StandaloneSettingDefine other)
        {
            ServiceEnabled = other.ServiceEnabled;
            SecureMode = other.SecureMode;
            SettingToolLimit = other.SettingToolLimit;
            UseMsAccount = other.UseMsAccount;
            UseAdUpn = other.UseAdUpn;
            // New lists are made, but the AccountPrefixPair objects in them are shared with other.
            AccountPrefixPairList = new List<AccountPrefixPair>(other.AccountPrefixPairList);
            MasterKeyPrefixList = new List<string>(other.MasterKeyPrefixList);
            SettingToolAllowPrefixList = new List<string>(other.SettingToolAllowPrefixList);
        }
    }
}
