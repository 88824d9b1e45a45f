/*
 * Login dialog that accepts an OTP, takes its prefix and lets the caller proceed only when that
 * prefix belongs to a licensed key. While the tool is limited, the prefix must also be in the
 * allow list. The caller reads Authenticated and Otp after the window closes.
 */
using log4net;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key;
using System.Windows;

namespace Misaria.Norterel.Standalone.Administrate.Dialog
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow
    {
        /// <summary>ロガー</summary>
        private static readonly ILog logger = LogManager.GetLogger("LoginWindow");

        /// <summary>認証できたかどうかを取得する。</summary>
        public bool Authenticated { get; private set; }

        /// <summary>認証したOTPを取得する。</summary>
        public string Otp { get; private set; }

        /// <summary>コンストラクタ</summary>
        public LoginWindow()
        {
            InitializeComponent();
        }

        /// <summary>OKボタンクリック時処理（YubiKeyはOTPに続けてEnterを入力する）</summary>
        /// <remarks>OTPのプレフィックスがライセンスの鍵であり、管理ツールの制限中は管理用鍵であれば認証する。</remarks>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var otp = OtpPasswordBox.Password.Trim();
            var prefix = OtpUtils.GetPrefix(otp);
            var license = StandaloneLicenseDefine.Instance;
            var setting = StandaloneSettingDefine.Instance;

            // An OTP too short to carry a prefix gives null, which counts as unlicensed.
            bool licensed = prefix != null && license.KeyList.Exists(x => x.Prefix == prefix);
            // With SettingToolLimit off, every licensed prefix is allowed.
            bool allowed = !setting.SettingToolLimit || setting.SettingToolAllowPrefixList.Contains(prefix);
            if (!licensed || !allowed)
            {
                logger.Info("Login refused. Prefix=" + prefix);
                MessageBox.Show(this, (string)FindResource("Msg.LoginFailed"));
                // Clearing the box lets the next key touch enter a fresh OTP.
                OtpPasswordBox.Clear();
                return;
            }

            // These are set before Close so that the caller sees them once the dialog returns.
            Authenticated = true;
            Otp = otp;
            Close();
        }
    }
}
