using System;

namespace Misaria.Norterel.Standalone.Common.ActiveDirectory
{
    /// <summary>ドメインに接続できない場合の例外。</summary>
    public class ActiveDirectoryConnectionException : Exception
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="message">メッセージ</param>
        /// <param name="innerException">原因の例外</param>
        public ActiveDirectoryConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
