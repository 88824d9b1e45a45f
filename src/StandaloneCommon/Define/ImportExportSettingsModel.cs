namespace Misaria.Norterel.Standalone.Common.Define
{
    /// <summary>設定エクスポートファイル（.sstx）の内容。</summary>
    public class ImportExportSettingsModel
    {
        /// <summary>設定</summary>
        public StandaloneSettingDefine SettingDefine { get; set; }
    }
}
