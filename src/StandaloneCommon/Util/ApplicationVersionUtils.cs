/*
 * Reports the version of the process's entry assembly as text.
 */
using System.Reflection;

namespace Misaria.Norterel.Standalone.Common.Util
{
    /// <summary>アプリケーションのバージョン情報。</summary>
    public static class ApplicationVersionUtils
    {
        /// <summary>実行中のアプリケーション（エントリアセンブリ）のバージョンを取得する。</summary>
        /// <returns>バージョン文字列</returns>
        public static string GetCurrentVersion()
        {
            // Returns null when there is no entry assembly or its name carries no version.
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
        }
    }
}
