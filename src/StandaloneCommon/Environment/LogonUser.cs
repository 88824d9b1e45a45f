namespace Misaria.Norterel.Standalone.Common.Environment
{
    /// <summary>ログオン中のユーザー。</summary>
    public class LogonUser
    {
        /// <summary>ダウンレベルログオン名（ドメインアカウントは DOMAIN\user、ローカルアカウントは user）</summary>
        public string DownLevel { get; set; }
    }
}
