namespace Misaria.Norterel.Standalone.Administrate
{
    /// <summary>アプリケーションモード</summary>
    public enum ApplicationMode
    {
        /// <summary>ドメインに接続できるActive Directoryモード</summary>
        ActiveDirectory,

        /// <summary>ローカルアカウントモード</summary>
        LocalAccount
    }
}
