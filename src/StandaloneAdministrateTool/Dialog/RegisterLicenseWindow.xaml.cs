/*
 * Dialog that lets the user pick a license file, checks it with LoadLicenseDefine and, if it
 * parses as a license, stores its exact bytes as the registered license. Reading and saving share
 * one in-memory copy of the file, so the bytes checked are the bytes written. LicensePassed tells
 * the caller, after the window closes, whether a valid license is registered.
 */
using log4net;
using Microsoft.Win32;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Util;
using System;
using System.IO;
using System.Windows;

namespace Misaria.Norterel.Standalone.Administrate.Dialog
{
    /// <summary>
    /// Interaction logic for RegisterLicenseWindow.xaml
    /// </summary>
    public partial class RegisterLicenseWindow
    {
        /// <summary>ロガー</summary>
        private static readonly ILog logger = LogManager.GetLogger("RegisterLicenseWindow");

        /// <summary>有効なライセンスを登録できたかどうかを取得する。</summary>
        public bool LicensePassed { get; private set; }

        /// <summary>コンストラクタ</summary>
        public RegisterLicenseWindow()
        {
            InitializeComponent();
        }

        /// <summary>参照ボタンクリック時処理</summary>
        /// <remarks>ライセンスファイルを選択する。</remarks>
        private void ReferenceButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "All Files (*.*)|*.*"
            };
            if (dialog.ShowDialog(this) == true)
            {
                LicenseFilePathTextBox.Text = dialog.FileName;
            }
        }

        /// <summary>OKボタンクリック時処理</summary>
        /// <remarks>ライセンスファイルを読み込み、ライセンスであれば登録して閉じる。</remarks>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var licenseFile = LicenseFilePathTextBox.Text;
            // A missing or empty path ends here, before any read.
            if (!File.Exists(licenseFile))
            {
                MessageBox.Show(this, (string)FindResource("Msg.FileNotFound"));
                return;
            }

            StandaloneLicenseDefine license = null;
            try
            {
                using (var fs = new FileStream(licenseFile, FileMode.Open, FileAccess.Read))
                using (var ms = fs.ConvertStreamToMemoryStream())
                {
                    // null means the content is not a license, and then nothing is saved.
                    license = StandaloneLicenseDefine.LoadLicenseDefine(ms);
                    if (license != null)
                    {
                        // MemoryStream.ToArray returns the whole buffer regardless of position, so
                        // saving after reading still writes the full file.
                        StandaloneLicenseDefine.SaveLicenseDefine(ms);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Warn("License registration failed.", ex);
                // Any error while reading or saving is treated like an invalid file.
                license = null;
            }

            if (license == null)
            {
                MessageBox.Show(this, (string)FindResource("Msg.FileIsNotLicenseFile"));
                return;
            }

            // ライセンス登録結果
            LicensePassed = StandaloneLicenseDefine.IsDefineValid;
            logger.Info("License registered. LicensePassed=" + LicensePassed);
            Close();
        }
    }
}
