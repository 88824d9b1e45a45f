using System;
using System.DirectoryServices.AccountManagement;

namespace Misaria.Norterel.Standalone.Common.ActiveDirectory
{
    /// <summary>ドメインアカウント名の変換。</summary>
    public class AccountNameConverter : IDisposable
    {
        /// <summary>ドメインのコンテキスト（最初の変換で接続する）</summary>
        private PrincipalContext context;

        /// <summary>DOMAIN\user 形式のアカウント名をUPNに変換する。</summary>
        /// <param name="names">アカウント名</param>
        /// <param name="throwOnConnectionError">trueの場合、接続できなければActiveDirectoryConnectionExceptionを投げる</param>
        /// <returns>各アカウントのUPN。ない場合はnull</returns>
        public string[] ConvertSamToUpn(string[] names, bool throwOnConnectionError)
        {
            // Entries stay null for names without a backslash, for accounts not found, and for
            // names not reached when the server is down.
            var upns = new string[names.Length];
            try
            {
                if (context == null)
                {
                    // The context is kept across calls so that later conversions reuse the same
                    // connection.
                    context = new PrincipalContext(ContextType.Domain);
                }

                for (int i = 0; i < names.Length; i++)
                {
                    if (!names[i].Contains(@"\"))
                    {
                        continue;
                    }

                    using (var user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, names[i]))
                    {
                        upns[i] = user?.UserPrincipalName;
                    }
                }
            }
            catch (PrincipalServerDownException ex)
            {
                // When not throwing, the partly filled array is returned. For example, with three
                // names and a failure at the second, only the first may hold a UPN.
                if (throwOnConnectionError)
                {
                    throw new ActiveDirectoryConnectionException("Can't connect to the domain.", ex);
                }
            }

            return upns;
        }

        /// <summary>ドメインのコンテキストを破棄する。</summary>
        public void Dispose()
        {
            context?.Dispose();
        }
    }
}
