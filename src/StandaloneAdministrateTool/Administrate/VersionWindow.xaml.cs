/*
 * Shows the current software version in a dialog window. The constructor reads the version once
 * and stores it in a dependency property that the window's markup can read. When the window
 * finishes loading it activates itself, and the OK button closes it. The class also declares
 * user32 window-style calls and two style constants.
 */
using Misaria.Norterel.Standalone.Common.Util;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Misaria.Norterel.Standalone.Administrate
{
    /// <summary>
    /// Interaction logic for VersionWindow.xaml
    /// </summary>
    public partial class VersionWindow
    {
        #region DependencyProperty 定義

        /// <summary>
        /// The registered default is an empty string, so the property reads "" until the
        /// constructor assigns the real version.
        /// </summary>
        public static readonly DependencyProperty SoftwareVersionProperty = DependencyProperty.Register("SoftwareVersion", typeof(string), typeof(VersionWindow), new PropertyMetadata(""));

        #endregion DependencyProperty 定義

        #region プロパティ

        /// <summary>ソフトウェアバージョンを取得します。</summary>
        /// <returns>ソフトウェアバージョン</returns>
        public string SoftwareVersion
        {
            get
            {
                return (string)GetValue(SoftwareVersionProperty);
            }

            // The setter is private, so only this window can change the displayed version; outside
            // code can only read it.
            private set
            {
                SetValue(SoftwareVersionProperty, value);
            }
        }

        #endregion プロパティ

        /// <summary>ウィンドウスタイル情報取得。</summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <param name="nIndex">オフセット</param>
        /// <returns>ウィンドウスタイル</returns>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>ウィンドウスタイル情報設定。</summary>
        /// <param name="hWnd">ウィンドウハンドル</param>
        /// <param name="nIndex">オフセット</param>
        /// <param name="dwNewLong">ウィンドウスタイル</param>
        /// <returns>理由</returns>
        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>ウィンドウスタイル情報取得時オフセット（ウィンドウスタイル）。</summary>
        private const int GWL_STYLE = -16;

        /// <summary>ウィンドウスタイル（クライアント領域にコントロールボタン追加）。</summary>
        private const int WS_SYSMENU = 0x80000;

        /// <summary>コンストラクタ</summary>
        public VersionWindow()
        {
            // InitializeComponent builds the markup's elements first; because SoftwareVersion is a
            // dependency property, anything bound to it is notified when it is set afterwards.
            InitializeComponent();

            // ソフトウェアバージョン設定
            SoftwareVersion = ApplicationVersionUtils.GetCurrentVersion();
        }

        /// <summary>ウィンドウハンドル取得完了後</summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // At this point the window has a native handle, but this override only runs the base
            // behavior.
            base.OnSourceInitialized(e);
        }

        /// <summary>ウィンドウロード完了後。</summary>
        /// <remarks>ウィンドウを最前面に表示する。</remarks>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ウィンドウを最前面に表示する。
            this.Activate();
        }

        /// <summary>OKボタンクリック時処理</summary>
        /// <remarks>ウィンドウを閉じる。</remarks>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing is the only action taken for the OK button; no result value is set before
            // the window closes.
            this.Close();
        }
    }
}
