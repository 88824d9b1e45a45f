/*
 * Writes objects to streams as XML and reads them back, creating a new XmlSerializer for the type
 * argument on each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace Misaria.Norterel.Standalone.Common.Util
{
    /// <summary>XmlSerializerによるXMLの読み書き。</summary>
    public static class SimpleXmlOperator
    {
        /// <summary>オブジェクトをXMLとしてストリームに書き込む。</summary>
        /// <param name="stream">書き込み先</param>
        /// <param name="value">書き込むオブジェクト</param>
        public static void WriteXml<T>(Stream stream, T value)
        {
            new XmlSerializer(typeof(T)).Serialize(stream, value);
        }

        /// <summary>ストリームのXMLからオブジェクトを読み込む。</summary>
        /// <param name="stream">読み込み元</param>
        /// <returns>読み込んだオブジェクト</returns>
        public static T ReadXml<T>(Stream stream)
        {
            // Malformed XML, or XML whose root does not match T, makes Deserialize throw
            // InvalidOperationException.
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
