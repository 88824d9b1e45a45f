/*
 * Holds the registered license and loads it lazily from the data folder. The same class is the XML
 * shape read from the file. LoadLicenseDefine both parses and validates, so any license it returns
 * has an organization id, a license code and at least one key. SaveLicenseDefine writes raw bytes
 * and drops the cached copy, so the next Instance read parses the new file.
 */
using Misaria.Norterel.Standalone.Common.Key.Data;
using Misaria.Norterel.Standalone.Common.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace Misaria.Norterel.Standalone.Common.Define
{
    /// <summary>ライセンス（組織と、使用を許可された鍵）。</summary>
    public class StandaloneLicenseDefine
    {
        /// <summary>ライセンスファイル名</summary>
        private const string FileName = "StandaloneLicense.xml";

        /// <summary>読み込み済みのライセンス</summary>
        private static StandaloneLicenseDefine instance;

        /// <summary>組織ID</summary>
        public string OrganizationId { get; set; }

        /// <summary>組織名</summary>
        public string OrganizationName { get; set; }

        /// <summary>ライセンスコード</summary>
        public string LicenseCode { get; set; }

        /// <summary>使用を許可された鍵のリスト</summary>
        public List<KeyInnerData> KeyList { get; set; } = new List<KeyInnerData>();

        /// <summary>ライセンスファイルのパス</summary>
        private static string FilePath
        {
            get { return Path.Combine(DataFolder.Location, FileName); }
        }

        /// <summary>登録済みのライセンスを取得する。ない場合、ライセンスでない場合はnull。</summary>
        public static StandaloneLicenseDefine Instance
        {
            get
            {
                // Only a successful load is cached; while the file is missing or invalid, every
                // access checks the file again.
                if (instance == null && File.Exists(FilePath))
                {
                    using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        instance = LoadLicenseDefine(stream);
                    }
                }

                return instance;
            }
        }

        /// <summary>有効なライセンスが登録されているかどうか。</summary>
        public static bool IsDefineValid
        {
            // Valid means the file exists and passes the checks in LoadLicenseDefine.
            get { return Instance != null; }
        }

        /// <summary>ストリームからライセンスを読み込む。</summary>
        /// <param name="stream">読み込み元</param>
        /// <returns>ライセンス。読めない場合、組織ID・ライセンスコード・鍵のいずれかがない場合はnull</returns>
        public static StandaloneLicenseDefine LoadLicenseDefine(Stream stream)
        {
            StandaloneLicenseDefine define;
            try
            {
                define = SimpleXmlOperator.ReadXml<StandaloneLicenseDefine>(stream);
            }
            catch (InvalidOperationException)
            {
                // Malformed content gives null instead of an exception.
                return null;
            }

            // OrganizationName is not required.
            if (define == null || string.IsNullOrEmpty(define.OrganizationId) || string.IsNullOrEmpty(define.LicenseCode)
                || define.KeyList == null || define.KeyList.Count == 0)
            {
                return null;
            }

            return define;
        }

        /// <summary>ストリームの全内容をライセンスファイルとして保存する。</summary>
        /// <param name="stream">ライセンスの内容</param>
        public static void SaveLicenseDefine(MemoryStream stream)
        {
            Directory.CreateDirectory(DataFolder.Location);
            // The bytes are written as received, not re-serialized.
            File.WriteAllBytes(FilePath, stream.ToArray());
            instance = null;
        }
    }
}
