namespace Misaria.Norterel.Standalone.Common.Key.Data
{
    /// <summary>ライセンスに含まれる鍵の情報。</summary>
    public class KeyInnerData
    {
        /// <summary>シリアル番号</summary>
        public string SerialNo { get; set; }

        /// <summary>プレフィックス（OTPの公開ID）</summary>
        public string Prefix { get; set; }

        /// <summary>鍵の種類</summary>
        public KeyType KeyType { get; set; }
    }
}
