/*
 * Hosts the administration tool's main window: a startup sequence, a menu that swaps pages in a
 * content frame, and guarded shutdown and restart. Window_Loaded runs two phases, each behind the
 * Mask overlay. The first phase checks the license (and may show a registration dialog), starts
 * the Windows service if it is stopped, and requires a login, keeping the OTP and the started
 * flag. The second phase, on a worker thread, calls SetCurrentAccountInfo to pick the
 * ApplicationMode and CurrentLogonName, then opens the account settings page. Menu handlers pass
 * through SetSelected so only the last clicked MenuButton stays highlighted, and Window_Closing
 * asks for confirmation only once started is true.
 */
using log4net;
using Misaria.Norterel.Standalone.Administrate.Dialog;
using Misaria.Norterel.Standalone.Administrate.View;
using Misaria.Norterel.Standalone.Common;
using Misaria.Norterel.Standalone.Common.ActiveDirectory;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Environment;
using Misaria.Norterel.Standalone.Common.Key;
using Misaria.Norterel.Standalone.Common.Util;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using WindowsFormsApp = System.Windows.Forms.Application;

namespace Misaria.Norterel.Standalone.Administrate
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region プロパティ

        /// <summary>Application Mode を取得する。</summary>
        /// <value>ApplicationMode</value>
        /// <returns>ApplicationMode</returns>
        public ApplicationMode ApplicationMode { get; private set; } = ApplicationMode.LocalAccount;

        /// <summary>このアプリケーションで最後に認証したOTPを取得する。</summary>
        /// <value>OTP値</value>
        /// <returns>OTP値</returns>
        public string LoginOtp { get { return this.loginOtp; } }

        /// <summary>CultureCode依存関係プロパティ</summary>
        public static readonly DependencyProperty CultureCodeProperty;

        /// <summary>Culture Codeを取得・設定する。</summary>
        /// <returns>CultureCode</returns>
        public string CultureCode
        {
            // Reads the value stored in the dependency property system, so a value set through
            // XAML binding or styles is returned as well as one set through this property.
            get { return (string)GetValue(CultureCodeProperty); }
            // WPF runs OnCultureCodeChanged only when the new value differs from the current one,
            // so assigning the default "en" to a fresh window changes no culture resources.
            set { SetValue(CultureCodeProperty, value); }
        }

        /// <summary>Login名を取得する。</summary>
        /// <returns>Login名</returns>
        public string CurrentLogonName
        {
            // Written only by SetCurrentAccountInfo, so it stays null until the second startup
            // phase has run.
            get; private set;
        }
        #endregion プロパティ

        /// <summary>CultureCodeの依存性プロパティに変更があった場合の処理</summary>
        /// <param name="obj">DependencyObject</param>
        /// <param name="e">変更イベント</param>
        static void OnCultureCodeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // 言語設定を取得し画面に反映
            var cultureCode = e.NewValue as string;

            // CultureCode設定ログ
            logger.Info("Culture changed. newCulture=" + cultureCode);

            // CultureInfo再設定
            ((App)System.Windows.Application.Current).SetCultureResource(cultureCode);
        }

        #region ロガー初期化

        /// <summary>ロガー</summary>
        private static readonly ILog logger;

        #endregion

        #region メンバー変数

        /// <summary>自インスタンスをスタティック変数に格納する。</summary>
        private static MainWindow _mainWindow = null;

        /// <summary>最後に選択したボタン。</summary>
        private object lastSelected;

        /// <summary>最後に認証したOTP。</summary>
        private string loginOtp;

        /// <summary>コンストラクタ</summary>
        static MainWindow()
        {
            // Runs once, before the first instance is built, so CultureCodeProperty and the logger
            // exist before InitializeComponent can touch them; "en" is the default value and
            // OnCultureCodeChanged is the change callback.
            CultureCodeProperty = DependencyProperty.Register(
            "CultureCode", typeof(string), typeof(MainWindow), new FrameworkPropertyMetadata("en", OnCultureCodeChanged)); // 依存関係プロパティ拡張
            // The static OnCultureCodeChanged callback also writes through this logger, so it must
            // be set in this static constructor rather than per instance.
            logger = LogManager.GetLogger("MainWindow");
        }

        /// <summary>ログイン済みかどうか</summary>
        private bool started = false;

        #endregion

        /// <summary>親ウィンドウ設定。</summary>
        /// <param name="hWndChild">子ウィンドウハンドル</param>
        /// <param name="hWndNewParent">親ウィンドウハンドル</param>
        /// <returns>以前の親ウィンドウハンドル</returns>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>MainWindowHandle プロパティ</summary>
        public static MainWindow MainWindowHandle
        {
            // Returns the instance that was built most recently, or null before any MainWindow
            // exists; other code can reach the live window through it.
            get { return _mainWindow; }
        }

        /// <summary>コンストラクタ</summary>
        public MainWindow()
        {
            // Builds the XAML tree first, so named elements such as Mask, ContentFrame and the
            // menu buttons exist before any handler runs.
            InitializeComponent();
            // Each new MainWindow replaces the static reference, so MainWindowHandle always points
            // to the latest one.
            _mainWindow = this;
        }

        /// <summary>終了ボタンクリック時処理</summary>
        /// <remarks>ウィンドウを閉じる。</remarks>
        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // 終了ボタンログ
            logger.Info("Exit button is clicked.");

            // 選択状態を変更
            SetSelected(sender);

            // ウィンドウを閉じる
            Close();
        }

        /// <summary>バージョンボタンクリック時処理</summary>
        /// <remarks>バージョン情報ウィンドウを表示する。</remarks>
        private void VersionButton_Click(object sender, RoutedEventArgs e)
        {
            // バージョンボタンログ
            logger.Info("Version button is clicked.");

            // バージョン情報表示
            var versionWindow = new VersionWindow
            {
                Owner = this
            };
            // Modal: the handler does not return until the version window is closed, and Owner
            // keeps that window above this one.
            versionWindow.ShowDialog();
        }

        /// <summary>ウィンドウロード完了後処理（Applicationを実行中に1回実行される）。</summary>
        /// <remarks>Initializeに該当する処理を行う。</remarks>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 言語設定
            ((App)System.Windows.Application.Current).SetDefaultCulture();

            // メイン画面 通常表示
            WindowState = WindowState.Normal;

            // ウィンドウを最前面に表示する。
            Activate();

            // プログレス開始
            StartProgress();

            // The finally block hides the mask on every exit from this phase, including both early
            // returns after Shutdown and any exception from the dialogs.
            try
            {
                // ライセンスキー判定
                if (!StandaloneLicenseDefine.IsDefineValid)
                {
                    // ライセンスキー検証結果ログ
                    logger.Info("License is not valid.");

                    // ライセンス登録Dialog
                    var dialog = new RegisterLicenseWindow
                    {
                        Owner = this
                    };
                    // ShowDialog blocks until the registration window closes; only after that is
                    // LicensePassed read to decide whether startup goes on.
                    dialog.ShowDialog();

                    // ライセンスキー検証結果
                    if (!dialog.LicensePassed)
                    {
                        // ライセンスキー検証結果ログ
                        logger.Info("LicenseDlg failed.");

                        // 本アプリ終了
                        System.Windows.Application.Current.Shutdown();
                        // Shutdown only requests the application to end, so this return is what
                        // stops the service check and login from running; the finally block still
                        // hides the mask.
                        return;
                    }
                }

                // サービス稼動判定
                if (!StandaloneServiceController.Running)
                {
                    // 非同期処理
                    await Task.Run(() =>
                    {
                        // サービス稼動判定結果ログ（サービス実行中で停止している場合はサービスを起動する。）
                        logger.Info("Service is not running. Start service.");

                        // サービス実行 手動設定
                        try
                        {
                            // Sets the service's start mode before starting it, so the change is
                            // made even when Start then fails.
                            StandaloneServiceController.SetWakeupAutomaticStart();
                            // Any exception from these two calls is caught just below, so a
                            // service that fails to start still leads on to the login dialog.
                            StandaloneServiceController.Start();

                            // サービス起動成功ログ
                            logger.Info("service is runnning.");
                        }
                        catch (Exception ex)
                        {
                            // The failure is logged and swallowed; the awaited task completes
                            // normally and the UI thread resumes with the login step.
                            logger.Error("Service can't start.", ex);
                        }
                    });
                }

                // ログイン開始
                logger.Info("Start login.");
                // Setting Owner to this window keeps the login dialog above it and centred against
                // it while the modal loop runs.
                var authenticationDialog = new LoginWindow
                {
                    Owner = this
                };
                // Authenticated and Otp are read only after this modal call returns, when the user
                // has closed the dialog.
                authenticationDialog.ShowDialog();

                // 認証成否判定
                if (!authenticationDialog.Authenticated)
                {
                    // 認証失敗
                    logger.Info("Login failed.");

                    // 本アプリ終了
                    System.Windows.Application.Current.Shutdown();
                    // started is still false at this point, so when Shutdown closes the window,
                    // Window_Closing lets it close without the exit confirmation.
                    return;
                }

                // 最初に認証したOTP
                started = true;
                // From this point LoginOtp returns the value, and because started is now true,
                // closing the window asks for confirmation; only the prefix from
                // OtpUtils.GetPrefix reaches the log.
                this.loginOtp = authenticationDialog.Otp;

                //認証成功ログ
                logger.Info("Finish login. Prefix=" + OtpUtils.GetPrefix(this.loginOtp));
            }
            finally
            {
                // プログレス完了
                EndProgress();
            }

            // プログレス開始
            StartProgress();

            // 非同期処理
            await Task.Run(() =>
            {
                // This phase runs on a thread-pool thread, so every UI change below, including
                // message boxes, the started flag, the mask and navigation, is queued to the
                // Dispatcher instead of done here.
                try
                {
                    // Application Mode　判定
                    bool isAdMode = SetCurrentAccountInfo();

                    // アプリケーションモード判定
                    ApplicationMode = isAdMode ? ApplicationMode.ActiveDirectory : ApplicationMode.LocalAccount;

                    // アプリケーションモードログ
                    logger.Info("ApplicationMode:" + ApplicationMode.ToString());

                    // ドメイン参加済みかつローカルアカウントモードの場合
                    if (ActiveDirectoryUtils.IsDomainJoinedComputer && ApplicationMode == ApplicationMode.LocalAccount)
                    {
                        // ローカルアカウントモード通知
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            // BeginInvoke does not wait for the message box, so the task goes
                            // straight on to its finally block, which queues the navigation to the
                            // account settings page behind this message.
                            System.Windows.MessageBox.Show(
                                (string)System.Windows.Application.Current.Resources["Msg.ApplicationIsLocalAccountMode"]);
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // 不明なエラーが発生した場合
                    logger.Info("Startup error.", ex);

                    // エラーを通知
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // ログインしていない状態に戻す
                        started = false;

                        // エラー
                        System.Windows.MessageBox.Show(
                            (string)System.Windows.Application.Current.Resources["Msg.UnknownError"]);

                        // アプリを終了
                        System.Windows.Application.Current.Shutdown();
                    }));
                }
                finally
                {
                    // プログレス完了
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // プログレス完了
                        EndProgress();

                        // アカウント情報設定
                        MoveAccountSetting();
                    }));
                }
            });
        }

        #region public メソッド

        /// <summary>ドメインに参加し、かつ、ドメインユーザー判定する。</summary>
        /// <returns>ドメインに参加し、かつ、ドメインユーザーの場合はtrue</returns>
        public bool IsActiveDirectoryLogonUser
        {
            // True only when the computer is domain-joined and the down-level logon name holds a
            // backslash; the same test appears in CheckAdConnection and SetCurrentAccountInfo.
            get
            {
                // ログイン中のユーザ情報取得
                var logonUser = EnvironmentUtils.GetLogonUser();
                // DownLevel is the account name in the backslash-separated form that the Contains
                // test below checks.
                string logonUserName = logonUser.DownLevel;

                // A plain test that contacts no domain controller; CheckAdConnection adds a real
                // lookup on top of it.
                return ActiveDirectoryUtils.IsDomainJoinedComputer && logonUserName.Contains(@"\");
            }
        }

        /// <summary>ドメインとの通信を確認する。</summary>
        /// <returns>ドメイン通信可の場合はtrue</returns>
        public bool CheckAdConnection()
        {
            // ログイン中のユーザ情報取得
            var logonUser = EnvironmentUtils.GetLogonUser();
            // The same logon name that IsActiveDirectoryLogonUser tests, read again so the check
            // reflects the current session.
            string logonUserName = logonUser.DownLevel;

            // ドメインログインかどうか？
            if (ActiveDirectoryUtils.IsDomainJoinedComputer && logonUserName.Contains(@"\"))
            {
                // サーバが使用できるかどうか
                try
                {
                    // The using block disposes the converter even when the conversion throws.
                    using (var converter = new AccountNameConverter())
                    {
                        // The conversion result is discarded; the call is made only to learn
                        // whether it throws ActiveDirectoryConnectionException, and any other
                        // exception type goes up to the caller.
                        converter.ConvertSamToUpn(new string[] { logonUserName }, true);
                    }
                }
                catch (ActiveDirectoryConnectionException ex)
                {
                    // サーバが使用できない場合はログ出力
                    logger.Warn("upn convert failed.", ex);

                    // A connection failure counts as "no domain connection" and is logged as a
                    // warning rather than raised.
                    return false;
                }

                // Reached only when the lookup completed without a connection exception, whatever
                // names it returned.
                return true;
            }

            // Not domain-joined, or a logon name without a backslash: no lookup is tried.
            return false;
        }

        /// <summary>Account情報設定処理。</summary>
        /// <returns>Application Mode</returns>
        public bool SetCurrentAccountInfo()
        {
            // Account情報設定正常フラグ初期化
            bool ret = false;

            // Any exception here, other than the connection failure handled inside, is logged and
            // rethrown; in Window_Loaded that leads to the error message and application shutdown.
            try
            {
                // Standalone Server設定
                var setting = StandaloneSettingDefine.Instance;

                // ログイン中のユーザ情報取得（ドメイン\ログインアカウント）
                var logonUserName = EnvironmentUtils.GetLogonUser().DownLevel;

                // Account設定でMSアカウントを有効にしているかどうか
                string storedUserName = setting.UseMsAccount
                    ? StoredIdentitiesUtils.GetStoredUserNameByUserName(logonUserName)
                    : null;

                // ADログイン用
                string bindUpn = null;

                // ドメイン環境で実行しているか判定
                if (ActiveDirectoryUtils.IsDomainJoinedComputer && logonUserName.Contains(@"\"))
                {
                    // 正常フラグ
                    ret = true;

                    // upn変換結果
                    string[] convertResult = null;

                    // Only ActiveDirectoryConnectionException is caught here: ret drops back to
                    // false and convertResult stays null, so no UPN is bound, but CurrentLogonName
                    // is still set from the fallbacks below.
                    try
                    {
                        // サーバが使用できるかどうか
                        using (var converter = new AccountNameConverter())
                        {
                            // 変換
                            convertResult = converter.ConvertSamToUpn(new string[] { logonUserName }, true);
                        }
                    }
                    catch (ActiveDirectoryConnectionException ex)
                    {
                        //log
                        logger.Warn("upn convert failed.", ex);

                        // 正常フラグ
                        ret = false;
                    }

                    // upnログイン確認＆名前解決成功していたら
                    if (setting.UseAdUpn && convertResult != null && convertResult.Length > 0 && !string.IsNullOrEmpty(convertResult[0]))
                    {
                        // Account設定で保存情報が存在するか確認
                        var storedUserNames = StoredIdentitiesUtils.GetStoredUserNamesAll();

                        // The UPN is bound only when no stored identity already uses it, since a
                        // stored entry is taken to cover that account.
                        bool upnExist = false;
                        // A linear scan over every stored user name, stopping at the first match.
                        foreach (var name in storedUserNames)
                        {
                            // Case is ignored, so a stored name that differs from convertResult[0]
                            // only in letter case still counts as already present.
                            if (name.Equals(convertResult[0], StringComparison.OrdinalIgnoreCase))
                            {
                                // Once a match is found, bindUpn stays null and CurrentLogonName
                                // falls back to storedUserName or the down-level name.
                                upnExist = true;

                                // One match is enough, so the scan stops here.
                                break;
                            }
                        }

                        // 保存情報が存在しなかったら設定
                        if (!upnExist)
                        {
                            // When this is set it takes priority in CurrentLogonName; for example,
                            // a domain user whose name converts to a UPN not found among the
                            // stored names is shown under that UPN, not under DOMAIN\name or a
                            // stored Microsoft account name.
                            bindUpn = convertResult[0];
                        }
                    }
                }

                // CurrentLogonName設定（ConvertSamToUpnの結果を参照し、UPNに変換できたかで判定する）
                CurrentLogonName = bindUpn ?? storedUserName ?? logonUserName;

                // ログオンユーザーネームログ
                logger.Info("CurrentLogonName is " + CurrentLogonName + ".");
            }
            catch (Exception ex)
            {
                // エラーログ
                logger.Error("Account info check failed.", ex);

                // 例外通知
                throw;
            }

            // true means ActiveDirectory mode to Window_Loaded; it is true only when the domain
            // and backslash tests passed and the conversion raised no connection exception, even
            // when UseAdUpn is off.
            return ret;
        }

        #endregion public メソッド

        #region eventHandler

        /// <summary>AccountSettingボタンクリック時処理</summary>
        /// <remarks>AccountSettingViewインスタンスを生成しContentFrameのcontentをAccountSettingViewにする。</remarks>
        private void AccountSettingButton_Click(object sender, RoutedEventArgs e)
        {
            // AccountSetting Button遷移ログ
            logger.Info("AccountSettingButton clicked.");

            // AccountSettingに遷移
            MoveAccountSetting();
        }

        /// <summary>AccountSet画面へ遷移する。</summary>
        public void MoveAccountSetting()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(AccountSettingButton);

            // AccountSetting画面を表示
            ContentFrame.Navigate(new AccountSettingView());
        }

        /// <summary>MasterKeySettingボタンクリック時処理。</summary>
        /// <remarks>MasterKeySettingViewインスタンスを生成しContentFrameのcontentをMasterKeySettingViewにする。</remarks>
        private void MasterKeySetting_Click(object sender, RoutedEventArgs e)
        {
            // MasterKeySetting Button遷移ログ
            logger.Info("MasterKeySettingButton clicked.");


            // MasterKeySettingに遷移
            MoveMasterKeySetting();
        }

        /// <summary>ライセンス管理キー設定画面へ遷移する。</summary>
        public void MoveMasterKeySetting()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(MasterKeySettingButton);

            // MasterKeySetting画面を表示
            ContentFrame.Navigate(new MasterKeySettingView());
        }


        /// <summary>SettingButtonクリック時処理</summary>
        /// <remarks>SettingViewインスタンスを生成しContentFrameのcontentをSettingViewにする。</remarks>
        void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Button遷移ログ
            logger.Info("SettingButton clicked.");

            // 設定画面へ移動
            MoveSettings();
        }

        /// <summary>設定画面へ遷移する。</summary>
        public void MoveSettings()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(SettingsButton);

            // Setting画面を表示
            ContentFrame.Navigate(new SettingView());
        }

        /// <summary>AdminKeySettingButtonクリック時処理</summary>
        /// <remarks>AdminKeySettingViewインスタンスを生成しContentFrameのcontentをAdminKeySettingViewにする。</remarks>
        void AdminKeySettingButton_Click(object sender, RoutedEventArgs e)
        {
            // AdminKeySetting Button遷移ログ
            logger.Info("AdminKeySettingButton clicked.");

            // AdminKeySettingに遷移
            MoveAdminKeySetting();
        }

        /// <summary>管理キー設定画面へ遷移する。</summary>
        public void MoveAdminKeySetting()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(AdministratorSettingButton);

            // AdminKeySetting画面を表示
            ContentFrame.Navigate(new AdminKeySettingView());
        }

        /// <summary>LicenseInfoButtonクリック時処理</summary>
        /// <remarks>LicenseInfoViewインスタンスを生成しContentFrameのcontentをLicenseInfoViewにする。</remarks>
        void LicenseInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // LicenseInfo Button遷移ログ
            logger.Info("LicenseInfoButton clicked.");

            // LicenseInfoに遷移
            MoveLicenseInfo();
        }

        /// <summary>ライセンス情報表示画面へ遷移する。</summary>
        public void MoveLicenseInfo()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(LicenseInfoButton);

            // LicenseInfo画面を表示
            ContentFrame.Navigate(new LicenseInfoView());
        }

        /// <summary>ImportExportSettingsButtonクリック時処理</summary>
        /// <remarks>ImportExportSettingsViewインスタンスを生成しContentFrameのcontentをImportExportSettingsViewにする。</remarks>
        void ImportExportSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // ImportExportSettingsButton遷移ログ
            logger.Info("ImportExportSettingsButton clicked.");

            // ImportExportSettingsに遷移
            MoveImportExportSettings();
        }

        /// <summary>設定エクスポート/設定インポート画面へ遷移する。</summary>
        public void MoveImportExportSettings()
        {
            // 選択項目を最後に選択したボタンの状態に変更
            SetSelected(ImportExportSettingsButton);

            // 設定インポート・エクスポート画面を表示
            ContentFrame.Navigate(new ImportExportSettingsView());
        }

        /// <summary>最後に選択したボタンの状態変更時処理</summary>
        /// <param name="o">初期値はnull（Objectクラス）。 ボタンがクリックされたら、オブジェクトはクリックボタンの情報になる。</param>
        void SetSelected(object o)
        {
            // 最後に選択したボタンは前回選択したボタンであって、MenuButtonクラスならば
            if (lastSelected is MenuButton lastButton)
            {
                // 最後に選択したボタンの選択状態をnullにする。
                lastButton.Selected = false;
            }

            // 最後に選択したボタンに現在選択された情報を格納する。
            lastSelected = o;

            // 現在選択したボタンがnullではなく、MenuButtonクラスならば
            if (o is MenuButton button)
            {
                // 最後に選択したボタンに対しHighlightプロパティをtrueに設定する。
                button.Selected = true;
            }
        }

        /// <summary>MaskにVisibleを設定する。</summary>
        public void StartProgress()
        {
            // spawn thread
            if (!this.CheckAccess())
            {
                // Off the UI thread, the change is queued and the method returns at once, so the
                // mask is not yet visible when the caller goes on.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // 表示
                    this.Mask.Visibility = System.Windows.Visibility.Visible;
                }));

                // return
                return;
            }

            // 表示
            this.Mask.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>MaskにUinvisibleを設定する。</summary>
        public void EndProgress()
        {
            // spawn thread
            if (!this.CheckAccess())
            {
                // As in StartProgress, a call from another thread only queues the hide; the
                // overlay disappears once the Dispatcher reaches this item.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // 非表示
                    this.Mask.Visibility = System.Windows.Visibility.Hidden;
                }));

                // return
                return;
            }

            // 非表示
            this.Mask.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion eventHandler

        /// <summary>アプリケーション再起動を行います。</summary>
        public void Restart()
        {
            // エラー対策
            if (!this.CheckAccess())
            {
                // Either path runs Restart and then Kill on the UI thread; Kill ends the process
                // at once, so Window_Closing and its confirmation prompt are not reached.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // 本体再起動
                    WindowsFormsApp.Restart();

                    // 現在のプロセスを終了する。
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }));

                // return
                return;
            }

            // 本体再起動
            WindowsFormsApp.Restart();

            // 現在のプロセスを終了する。
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>closingの時に呼ばれます。</summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // ログインした場合
            if (started)
            {
                // 確認メッセージ表示
                var result = System.Windows.MessageBox.Show(
                    (string)System.Windows.Application.Current.Resources["Msg.ExitConfirmCaption"],
                    (string)System.Windows.Application.Current.Resources["Msg.ExitConfirmTitle"],
                    MessageBoxButton.OKCancel);

                // 確認OK以外
                if (result != MessageBoxResult.OK)
                {
                    // 終了取り消し
                    e.Cancel = true;
                }
            }
        }
    }
}
