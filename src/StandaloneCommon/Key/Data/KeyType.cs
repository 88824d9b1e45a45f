namespace Misaria.Norterel.Standalone.Common.Key.Data
{
    /// <summary>鍵の種類。</summary>
    public enum KeyType
    {
        /// <summary>YubiKey</summary>
        YubiKey
    }
}
