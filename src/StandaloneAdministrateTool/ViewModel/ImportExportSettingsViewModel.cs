/*
 * View model for a settings window that writes the shared StandaloneSettingDefine instance to an
 * XML file and reads one back. Text-box paths reach ExportSettings and ImportSettings through the
 * two path properties, and results reach the view only through the PushMessage and Confirm events.
 * Import runs a fixed chain of checks: path, file parse, license prefixes, domain accounts, then
 * two user confirmations. Only after every check passes is the file merged into the singleton,
 * saved and followed by an application restart, so a rejected file leaves the current settings
 * untouched.
 */
using log4net;
using Microsoft.Win32;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;

using System.IO;
using System.Linq.Expressions;

using Misaria.Norterel.Standalone.Administrate.Dialog;
using Misaria.Norterel.Standalone.Administrate.View;
using Misaria.Norterel.Standalone.Administrate.ViewModel;

using Misaria.Norterel.Standalone.Common.ActiveDirectory;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key;
using Misaria.Norterel.Standalone.Common.Key.Data;
using Misaria.Norterel.Standalone.Common.Util;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
    public class ImportExportSettingsViewModel : BindableBase
    {
        /// <summary>
        /// Logger named after the runtime class name, set once in the constructor.
        /// </summary>
        private ILog logger;
        /// <summary>
        /// The settings singleton captured at construction; ExportSettings serializes this object,
        /// while ImportSettings reads and writes through StandaloneSettingDefine.Instance directly.
        /// </summary>
        private StandaloneSettingDefine define;

        /// <summary>
        /// viewに通知するメッセージイベント。
        /// </summary>
        public event ViewModelMessageEventHandler PushMessage;

        /// <summary>
        /// viewに確認を促すメッセージイベント。
        /// </summary>
        public event ViewModelConfirmEventHandler Confirm;

        /// <summary>
        /// PushMessageイベントを発火する
        /// </summary>
        /// <param name="messageId">通知メッセージID</param>
        protected virtual void OnPushMessage(string messageId)
        {
            // Without a subscriber the message is dropped silently instead of throwing a
            // NullReferenceException.
            if(this.PushMessage != null)
            {
                this.PushMessage(this, new ViewModelMessageIdEventArgs(messageId));
            }
        }

        /// <summary>
        /// RawメッセージでPushMessageイベントを発火する
        /// </summary>
        /// <param name="message">通知メッセージ</param>
        protected virtual void OnPushMessageRaw(string message)
        {
            if(this.PushMessage != null)
            {
                this.PushMessage(this, new ViewModelMessageEventArgs(message));
            }
        }

        #region "プロパティ"

        private string _outputFilePath;
        public string OutputFilePath
        {
            get
            { 
                return this._outputFilePath;
            }
            set 
            {
                this.SetProperty(ref this._outputFilePath, value);
                // Recomputed on every assignment so the entered flag always follows the path; null
                // and empty both give false.
                OutputFileEntered = (!string.IsNullOrEmpty(this._outputFilePath));
            }
        }
        private bool _outputFileEntered;
        public bool OutputFileEntered
        {
            get
            {
                return this._outputFileEntered;
            }
            set
            {
                this.SetProperty(ref this._outputFileEntered, value);
            }
        }

        private string _inputFilePath;
        public string InputFilePath
        {
            get
            { 
                return this._inputFilePath;
            }
            set 
            {
                this.SetProperty(ref this._inputFilePath, value);
                // Same pairing as the output path: InputFileEntered is false for null or empty and
                // true for any other text, including whitespace.
                InputFileEntered = (!string.IsNullOrEmpty(this._inputFilePath));
            }
        }
        private bool _inputFileEntered;
        public bool InputFileEntered
        {
            get
            {
                return this._inputFileEntered;
            }
            set
            {
                this.SetProperty(ref this._inputFileEntered, value);
            }
        }
        #endregion

        /// <summary>
        /// viewに確認を促すメッセージイベント。
        /// </summary>
        /// <param name="messageId">確認メッセージID</param>
        protected virtual bool OnConfirm(string messageId)
        {
            // When no view handles Confirm, the method answers false, so every import step that
            // asks for confirmation aborts by default.
            if(this.Confirm != null)
            {
                ViewModelConfirmEventArgs e = new ViewModelConfirmEventArgs(messageId);
                this.Confirm(this, e);
                // The handler runs synchronously and sets Confirmed on the shared args object,
                // which is read back after the call returns.
                return e.Confirmed;
            }
            return false;
        }


        public ImportExportSettingsViewModel()
        {
            this.logger = LogManager.GetLogger(this.GetType().Name); //各クラスのクラス名で
            // Construction fails fast if the singleton is missing, so later methods can use define
            // without null checks.
            this.define = StandaloneSettingDefine.Instance;
            if(define == null)
            {
                throw new InvalidOperationException("Can't get SettingDefine.");
            }
        }

        /// <summary>
        /// 設定をエクスポートする
        /// </summary>
        public void ExportSettings()
        {
            this.logger.Info("start ExportSettings. OutputFilePath:" + this.OutputFilePath);

            // Path.IsPathRooted gives false for null or empty, so an unset path stops here with
            // the invalid-path message.
            if(!Path.IsPathRooted(OutputFilePath))
            {
                this.logger.Warn("Invalid filepath(not fullpath).");
                OnPushMessage("Msg.InvalidOutputFilePath");
                return;
            }

            // For a root such as C:\ GetDirectoryName returns null, and Directory.Exists(null) is
            // false, so a bare drive root is also rejected here.
            if(!Directory.Exists(Path.GetDirectoryName(OutputFilePath)))
            {
                this.logger.Warn("Invalid filepath(not exist directory).");
                OnPushMessage("Msg.InvalidOutputFilePath");
                return;
            }

            if(Directory.Exists(OutputFilePath))
            {
                this.logger.Warn("Invalid filepath(filepath is directory).");
                OnPushMessage("Msg.InvalidOutputFilePath");
                return;
            }

            try
            {
                // The singleton is wrapped in a model object, and that wrapper is what gets
                // serialized; ImportSettings reads the same wrapper type back.
                ImportExportSettingsModel exportSettings = new ImportExportSettingsModel();
                exportSettings.SettingDefine = define;
                // FileMode.Create overwrites an existing file without asking, which is why the
                // path checks above only reject a directory and not an existing file.
                using (FileStream fs = new FileStream(OutputFilePath, FileMode.Create))
                {
                    SimpleXmlOperator.WriteXml(fs, exportSettings);
                }
            }
            catch(Exception e)
            {
                // Any failure while opening or writing is logged and reported; Msg.ExportCompleted
                // is pushed only when this block finishes.
                this.logger.Warn("Export failed.", e);
                OnPushMessage("Msg.ExportFailed");
                return;
            }
            OnPushMessage("Msg.ExportCompleted");

            this.logger.Info("finish ExportSettings.");
        }

        public void ImportSettings()
        {
            this.logger.Info("start ImportSettings. InputFilePath:" + InputFilePath);

            // Unlike a bad path, a missing license is an exception to the caller rather than a
            // message, and it is raised before any path check.
            StandaloneLicenseDefine license = StandaloneLicenseDefine.Instance;
            if(license == null)
            {
                this.logger.Warn("License is null.");
                throw new InvalidOperationException("License is null.");
            }

            if(!Path.IsPathRooted(InputFilePath))
            {
                this.logger.Warn("Invalid filepath(not fullpath).");
                OnPushMessage("Msg.InvalidInputFilePath");
                return;
            }

            if(!Directory.Exists(Path.GetDirectoryName(InputFilePath)))
            {
                this.logger.Warn("Invalid filepath(not exist directory).");
                OnPushMessage("Msg.InvalidInputFilePath");
                return;
            }

            if(Directory.Exists(InputFilePath))
            {
                this.logger.Warn("Invalid filepath(filepath is directory).");
                OnPushMessage("Msg.InvalidInputFilePath");
                return;
            }

            // This file check comes last, after the rooted, directory and not-a-folder checks, so
            // each invalid case gives the same message but a distinct log line.
            if(!File.Exists(InputFilePath))
            {
                this.logger.Warn("Invalid filepath(file not found).");
                OnPushMessage("Msg.InvalidInputFilePath");
                return;
            }


            try
            {
                StandaloneSettingDefine outSettingDefine;
                using (FileStream fs = new FileStream(InputFilePath, FileMode.Open))
                {
                    outSettingDefine = SimpleXmlOperator.ReadXml<ImportExportSettingsModel>(fs).SettingDefine;
                }

                // A file that parses but has no SettingDefine element goes to the generic catch
                // below and is reported as Msg.ImportFailed.
                if(outSettingDefine == null)
                {
                    throw new InvalidOperationException("Bad file.");
                }

                System.Func<string, string> GetResourceString = (x) =>
                {
                    return (string)Application.Current.Resources[x];
                };

                // Each of the three prefix lists adds at most one entry because of the break; for
                // example, two unlicensed account prefixes and one unlicensed master-key prefix
                // give two strings, joined with the separator resource.
                List<string> notLicensedStrings = new List<string>();
                foreach (var pair in outSettingDefine.AccountPrefixPairList)
                {
                    if (license.KeyList.Find(x => x.Prefix == pair.Prefix) == null)
                    {
                        notLicensedStrings.Add(GetResourceString("Msg.SetAccountSetting"));
                        break;
                    }
                }
                foreach (var prefix in outSettingDefine.MasterKeyPrefixList)
                {
                    if (license.KeyList.Find(x => x.Prefix == prefix) == null)
                    {
                        notLicensedStrings.Add(GetResourceString("Msg.SetMasterKey"));
                        break;
                    }
                }
                foreach (var prefix in outSettingDefine.SettingToolAllowPrefixList)
                {
                    if (license.KeyList.Find(x => x.Prefix == prefix) == null)
                    {
                        notLicensedStrings.Add(GetResourceString("Msg.SetAdministrateYubiKey"));
                        break;
                    }
                }

                if(notLicensedStrings.Count > 0)
                {
                    string addString = string.Join(GetResourceString("Msg.ImportFileExistNotLicensedYubiKey_Separator"), notLicensedStrings.ToArray());
                    string notLicensedMessage = GetResourceString("Msg.ImportFileExistNotLicensedYubiKey_1") + addString + GetResourceString("Msg.ImportFileExistNotLicensedYubiKey_2");
                    OnPushMessageRaw(notLicensedMessage);
                    return;
                }

                // Here the imported accounts are merged with the current ones before building the
                // cache, because the file is saved into the current settings later on.
                if (MainWindow.MainWindowHandle.ApplicationMode == ApplicationMode.ActiveDirectory) // 通常モードだったらチェック
                {
                    // 現在設定
                    List<string> targetAccounts = new List<string>();
                    // The list is deduplicated, so an account present both in the current settings
                    // and in the file is passed to CreateUpnCache once.
                    Action<string> add = (x) => { if (!targetAccounts.Contains(x)) { targetAccounts.Add(x); } };
                    StandaloneSettingDefine.Instance.AccountPrefixPairList.ForEach(x => add(x.Account));

                    // 保存ファイル
                    // 保存ファイルはこの後保存するのでマージして計算
                    outSettingDefine.AccountPrefixPairList.ForEach(x => add(x.Account));

                    // An ActiveDirectoryConnectionException raised anywhere in this try block is
                    // caught near the end of the method and reported as a connection error, and no
                    // settings are imported.
                    AdUpnCacheUtils.CreateUpnCache(targetAccounts);
                }
                else // 常駐モードならそれは出来ないので、すでに登録されてるドメインユーザ（メールアドレスログインなユーザ）を調べて報告するだけ。
                {
                    // Only accounts marked IsDomain from the file are collected, deduplicated by
                    // account name; any such account blocks the import with an explanatory
                    // message.
                    var accounts = new List<string>(); // マージして調べてもいいけど、エラーメッセージが分かりにくくなるかなーと思ってる
                    foreach(var pair in outSettingDefine.AccountPrefixPairList)
                    {
                        if (pair.IsDomain && (!accounts.Contains(pair.Account)))
                        {
                            accounts.Add(pair.Account);
                        }
                    }
                    if(accounts.Count > 0)
                    {
                        // メッセージ上は4件に制限

                        int i = 0;
                        StringBuilder target = new StringBuilder();
                        // The loop appends at most four names, each on its own line: i reaches 4
                        // after the fourth name and i > 3 breaks. With six accounts, the first
                        // four are listed.
                        foreach(var account in accounts)
                        {
                            target.Append(account);
                            target.Append("\n");
                            i++;
                            if(i > 3)
                            {
                                break;
                            }
                        }
                        if(accounts.Count > 3)
                        {
                            // The total number of domain accounts, not the number left over, is
                            // passed as the format argument.
                            target.Append(String.Format(GetResourceString("Msg.ImportFileExistNetworkMailAddressUser_Other"), accounts.Count));
                        }

                        string outMessage = GetResourceString("Msg.ImportFileExistNetworkMailAddressUser_1") + target.ToString() + GetResourceString("Msg.ImportFileExistNetworkMailAddressUser_2");
                        OnPushMessageRaw(outMessage);
                        return;
                    }
                }

                if(outSettingDefine.SettingToolLimit)
                {
                    // The prefix of the OTP used to log in is compared with the file's allow list;
                    // if the current user is not allowed, importing could shut them out of the
                    // tool, so they are asked first.
                    string prefix = OtpUtils.GetPrefix(MainWindow.MainWindowHandle.LoginOtp);
                    if(!outSettingDefine.SettingToolAllowPrefixList.Contains(prefix))
                    {
                        // 不許可ならば、読み込むかどうか確認
                        if(!OnConfirm("Msg.ImportFileSettingToolLimitConfirm"))
                        {
                            OnPushMessage("Msg.ImportAborted");
                            return;
                        }
                    }
                }
                // Each confirmation prompt is independent, so a file with both the limit and
                // secure mode can prompt twice, and refusing either one aborts before anything is
                // changed.
                if(outSettingDefine.SecureMode)
                {
                    if(!OnConfirm("Msg.ImportFileSecureModeConfirm"))
                    {
                        OnPushMessage("Msg.ImportAborted");
                        return;
                    }
                }

                // This is the first step that changes state; every earlier return leaves the
                // in-memory and saved settings as they were.
                StandaloneSettingDefine.Instance.ImportFromOtherDefine(outSettingDefine);

                StandaloneSettingDefine.SaveInstance(true);

                this.logger.Info("finish ImportSettings.");

                // The completion message is pushed before the restart, so the user sees it even if
                // the restart fails.
                OnPushMessage("Msg.ImportCompleted");

                try
                {
                    MainWindow.MainWindowHandle.Restart();
                }
                catch(Exception exception)
                {
                    // The rethrow leaves this inner handler, and the outer catch (Exception) below
                    // also handles it and pushes Msg.ImportFailed after Msg.RestartFailed.
                    this.logger.Error("Restart failed.", exception);
                    OnPushMessage("Msg.RestartFailed");
                    throw;
                }
            }
            catch(ActiveDirectoryConnectionException e)
            {
                // This handler is listed before the general one because C# picks the first
                // matching catch, so AD connection errors get their own message.
                this.logger.Warn("ADConnection failed.", e);
                OnPushMessage("Msg.ActiveDirectoryConnectionError");
            }
            catch(Exception e)
            {
                this.logger.Warn("Import failed.", e);
                OnPushMessage("Msg.ImportFailed");
            }
        }
    }
}
