/*
 * Builds the logged-on user's down-level name from the process environment.
 */
namespace Misaria.Norterel.Standalone.Common.Environment
{
    /// <summary>実行環境の情報。</summary>
    public static class EnvironmentUtils
    {
        /// <summary>ログオン中のユーザーを取得する。</summary>
        /// <returns>ログオン中のユーザー</returns>
        public static LogonUser GetLogonUser()
        {
            var domain = System.Environment.UserDomainName;
            var user = System.Environment.UserName;
            var isLocal = string.Equals(domain, System.Environment.MachineName, System.StringComparison.OrdinalIgnoreCase);

            return new LogonUser { DownLevel = isLocal ? user : domain + @"\" + user };
        }
    }
}
