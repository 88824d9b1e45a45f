namespace Misaria.Norterel.Standalone.Common.Util
{
    /// <summary>設定・ライセンス・UPNキャッシュの各ファイルを置くフォルダ。</summary>
    internal static class DataFolder
    {
        /// <summary>フォルダのパス（テストでは一時フォルダに差し替える）。</summary>
        internal static string Location = System.IO.Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
            "Misaria", "Norterel", "Standalone");
    }
}
