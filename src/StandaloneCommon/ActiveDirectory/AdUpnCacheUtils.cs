/*
 * Builds the UPN cache file. It picks the domain-style accounts, resolves them to UPNs in one
 * converter session and writes the pairs that resolved as XML in the data folder. Accounts with no
 * UPN are left out of the file.
 */
using Misaria.Norterel.Standalone.Common.Util;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Misaria.Norterel.Standalone.Common.ActiveDirectory
{
    /// <summary>ドメインに接続できないときにログオンサービスが使うUPNキャッシュ。</summary>
    public static class AdUpnCacheUtils
    {
        /// <summary>UPNキャッシュファイル名</summary>
        private const string FileName = "AdUpnCache.xml";

        /// <summary>アカウントとUPNの組。</summary>
        public class UpnCacheItem
        {
            /// <summary>アカウント（DOMAIN\user）</summary>
            public string Account { get; set; }

            /// <summary>UPN</summary>
            public string Upn { get; set; }
        }

        /// <summary>DOMAIN\user 形式のアカウントをUPNに変換し、UPNキャッシュファイルに書き込む。</summary>
        /// <param name="accounts">アカウントのリスト</param>
        public static void CreateUpnCache(List<string> accounts)
        {
            // Distinct compares case-sensitively, so names that differ only in case are both
            // looked up.
            var domainAccounts = accounts.Where(x => x.Contains(@"\")).Distinct().ToArray();
            string[] upns;
            using (var converter = new AccountNameConverter())
            {
                // Passing true makes a connection failure throw, so the existing cache file is
                // left as it was.
                upns = converter.ConvertSamToUpn(domainAccounts, true);
            }

            var cache = new List<UpnCacheItem>();
            for (int i = 0; i < domainAccounts.Length; i++)
            {
                if (upns[i] != null)
                {
                    cache.Add(new UpnCacheItem { Account = domainAccounts[i], Upn = upns[i] });
                }
            }

            Directory.CreateDirectory(DataFolder.Location);
            // FileMode.Create replaces any earlier cache entirely.
            using (var stream = new FileStream(Path.Combine(DataFolder.Location, FileName), FileMode.Create))
            {
                SimpleXmlOperator.WriteXml(stream, cache);
            }
        }
    }
}
