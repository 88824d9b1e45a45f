/*
 * Buffers what remains of a stream into memory so it can be read again from the start.
 */
using System.IO;

namespace Misaria.Norterel.Standalone.Common.Util
{
    /// <summary>Streamの拡張メソッド。</summary>
    public static class StreamExtensions
    {
        /// <summary>ストリームの残りをMemoryStreamに読み込む。</summary>
        /// <param name="stream">読み込み元</param>
        /// <returns>先頭に位置付けたMemoryStream</returns>
        public static MemoryStream ConvertStreamToMemoryStream(this Stream stream)
        {
            var memoryStream = new MemoryStream();
            // Copies only from the source's current position to its end, and leaves the source at
            // its end.
            stream.CopyTo(memoryStream);
            // Without this rewind, callers would read the copy as empty.
            memoryStream.Position = 0;
            return memoryStream;
        }
    }
}
