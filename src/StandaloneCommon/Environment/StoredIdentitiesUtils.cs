/*
 * Reads the identities Windows keeps in the local machine identity cache in the registry.
 * ForEachIdentity walks every SID key and every identity under its IdentityCache, handing each
 * UserName and SAMName to a callback. The public methods either collect all user names or pick the
 * first whose SAM name matches. Missing keys are skipped, so an absent cache gives an empty list
 * or null.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace Misaria.Norterel.Standalone.Common.Environment
{
    /// <summary>Windowsが保存しているID（Microsoftアカウント等）の情報。</summary>
    public static class StoredIdentitiesUtils
    {
        /// <summary>IDキャッシュのレジストリキー</summary>
        private const string CacheKeyPath = @"SOFTWARE\Microsoft\IdentityStore\Cache";

        /// <summary>保存されているすべてのIDのユーザー名を取得する。</summary>
        /// <returns>ユーザー名のリスト</returns>
        public static List<string> GetStoredUserNamesAll()
        {
            var userNames = new List<string>();
            // Identities without a UserName value are skipped by the walk.
            ForEachIdentity((userName, samName) => userNames.Add(userName));
            return userNames;
        }

        /// <summary>アカウント名のユーザー部分をSAM名とするIDのユーザー名を取得する。</summary>
        /// <param name="name">アカウント名（DOMAIN\user または user）</param>
        /// <returns>ユーザー名。見つからない場合はnull</returns>
        public static string GetStoredUserNameByUserName(string name)
        {
            var samName = name.Substring(name.LastIndexOf('\\') + 1);
            string found = null;
            ForEachIdentity((userName, storedSamName) =>
            {
                // Only the first match is kept, though the walk still visits the rest.
                if (found == null && string.Equals(storedSamName, samName, StringComparison.OrdinalIgnoreCase))
                {
                    found = userName;
                }
            });
            return found;
        }

        /// <summary>Cache\&lt;SID&gt;\IdentityCache\&lt;SID&gt; の各IDについて処理する。</summary>
        /// <param name="action">ユーザー名とSAM名を受け取る処理</param>
        private static void ForEachIdentity(Action<string, string> action)
        {
            // The 64-bit view is used so that a 32-bit process reads the same keys.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var cacheKey = baseKey.OpenSubKey(CacheKeyPath))
            {
                if (cacheKey == null)
                {
                    return;
                }

                foreach (var sid in cacheKey.GetSubKeyNames())
                {
                    using (var identityCache = cacheKey.OpenSubKey(sid + @"\IdentityCache"))
                    {
                        if (identityCache == null)
                        {
                            continue;
                        }

                        foreach (var identitySid in identityCache.GetSubKeyNames())
                        {
                            using (var identity = identityCache.OpenSubKey(identitySid))
                            {
                                var userName = identity.GetValue("UserName") as string;
                                if (userName != null)
                                {
                                    // SAMName may be missing, in which case null is passed.
                                    action(userName, identity.GetValue("SAMName") as string);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
