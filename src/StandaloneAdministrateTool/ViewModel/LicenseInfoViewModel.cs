/*
 * Shows the registered license's organization, code and keys, and replaces that license from a
 * file the user picks. Init copies each license key into YubiKeyList, flagging whether the current
 * settings use its prefix for an account, as a master key, or in the setting-tool allow list.
 * ReregisterLicense runs on a background task: it reads the file and checks that the new license
 * still lists every prefix in use. It then saves the license with the service paused and reports
 * the outcome through PushMessage. Prefixes that fail the check are shown through each row's Error
 * flag.
 */
using Misaria.Norterel.Standalone.Common;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key.Data;
using Misaria.Norterel.Standalone.Common.Util;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	public class LicenseInfoViewModel : BindableBase
	{
		private log4net.ILog logger;

		private StandaloneLicenseDefine licenseDefine;

		private bool _licenseFileEntered;


		private ObservableCollection<LicenseViewKeyItem> _yubiKeyList;

		/// <summary>
		/// One row of the key list; its three usage flags are fixed at construction from the
		/// settings that Init reads.
		/// </summary>
		public class LicenseViewKeyItem : ViewYubiKeyItem
		{
			public bool AccountUsed { get; private set; }
			/// <summary>
			/// Negated so that an ascending sort on this column puts used keys (false) before
			/// unused ones (true).
			/// </summary>
			public bool AccountUsedForSort { get { return !AccountUsed; } }
			public bool MasterKeyUsed { get; private set; }
			public bool MasterKeyUsedForSort { get { return !MasterKeyUsed; } }
			public bool AdminKeyUsed { get; private set; }
			public bool AdminKeyUsedForSort { get { return !AdminKeyUsed; } }

			private bool _error;
			/// <summary>
			/// Set by CheckLicenseContent for a used prefix the new license drops, and reset by
			/// ClearErrorState before each check.
			/// </summary>
			public bool Error
			{
				get
				{
					return _error;
				}
				set
				{
					SetProperty(ref _error, value);
				}
			}

			public LicenseViewKeyItem(string serialNo, string prefix, bool accountUsed, bool masterKeyUsed, bool adminKeyUsed) : base(serialNo, prefix)
			{
				AccountUsed = accountUsed;
				MasterKeyUsed = masterKeyUsed;
				AdminKeyUsed = adminKeyUsed;
				Error = false;
			}
		}


		public event ViewModelMessageEventHandler PushMessage;

		protected virtual void OnPushMessage(string messageId)
		{
			PushMessage?.Invoke(this, new ViewModelMessageIdEventArgs(messageId));
		}


		public string OrganizationId
		{
			get
			{
				return licenseDefine.OrganizationId;
			}

		}
		public string OrganizationName
		{
			get
			{
				return licenseDefine.OrganizationName;
			}

		}
		public string LicenseCode
		{
			get
			{
				return licenseDefine.LicenseCode;
			}

		}
		private string _licenseFilePath = "";

		public string LicenseFilePath
		{
			get
			{
				return _licenseFilePath;
			}
			set
			{
				SetProperty(ref _licenseFilePath, value);
				// Keeps LicenseFileEntered in step with the path, so a null or empty path makes it
				// false.
				LicenseFileEntered = (value != null && value != "");
			}
		}

		public bool LicenseFileEntered {
			get
			{
				return _licenseFileEntered;
			}
			set
			{
				SetProperty(ref _licenseFileEntered, value);
			}
		}


		public ObservableCollection<LicenseViewKeyItem> YubiKeyList
		{
			get
			{
				return _yubiKeyList;
			}
		}




		public LicenseInfoViewModel() : base()
		{
			logger = log4net.LogManager.GetLogger(GetType().Name);

			_yubiKeyList = new ObservableCollection<LicenseViewKeyItem>();

			Init();
		}
		/// <summary>
		/// Throws instead of leaving licenseDefine or the settings null, because the properties and
		/// the key list read them without checks.
		/// </summary>
		private void Init()
		{
			if(!StandaloneLicenseDefine.IsDefineValid) {
				throw new InvalidOperationException("License is not valid.");
			}
			licenseDefine = StandaloneLicenseDefine.Instance;
			if(licenseDefine == null) {
				throw new InvalidOperationException("Can't get LicenseDefine.");
			}
			var settingDefine = StandaloneSettingDefine.Instance;

			if(settingDefine == null) {
				throw new InvalidOperationException("Can't get SettingDefine.");
			}

			_yubiKeyList.Clear();
			// Each key's flags come only from prefix matching: account use needs a pair in
			// AccountPrefixPairList, and the other two need list membership.
			licenseDefine.KeyList.ForEach(x => {
				_yubiKeyList.Add(new LicenseViewKeyItem(
					x.SerialNo, 
					x.Prefix,
					settingDefine.AccountPrefixPairList.Exists(y => y.Prefix == x.Prefix),
					settingDefine.MasterKeyPrefixList.Contains(x.Prefix),
					settingDefine.SettingToolAllowPrefixList.Contains(x.Prefix)
				));
			});
		}
		
		/// <summary>
		/// ライセンスファイル読み込み
		/// </summary>
		public async void ReregisterLicense()
		{
			// The path is read once here, so later edits to LicenseFilePath don't affect the
			// running task.
			var licenseFile = LicenseFilePath;

			MainWindow.MainWindowHandle.StartProgress();

			await Task.Run(() => {
				try {
					string errorMsg = null;

					var fileFound = false;
					// A failing existence check is logged and then reported the same way as a
					// missing file.
					try {
						fileFound = File.Exists(licenseFile);
					} catch(Exception ex) {
						logger.Warn("File exists failed.", ex);
					}

					if(!fileFound) {
						errorMsg = "Msg.FileNotFound";
					} else {
						StandaloneLicenseDefine writingLicense;
						try {
							using(var fs = new FileStream(licenseFile, FileMode.Open)) {
								// The file is parsed from this in-memory copy, and the same stream
								// is what SaveLicenseDefine receives.
								using(var ms = fs.ConvertStreamToMemoryStream()) {
									writingLicense = StandaloneLicenseDefine.LoadLicenseDefine(ms);
									if(writingLicense == null) {
										throw new InvalidOperationException("Can't read LicenseDefine.");
									} else {
										// 登録するライセンス内容が登録内容を包含しているか確認

										errorMsg = CheckLicenseContent(writingLicense);
										if(errorMsg == null) {
											// Tracks whether this code stopped the service, so the
											// finally block restarts it only then, even when
											// saving throws.
											bool serviceStopped = false;
											try {
												
												// 登録中はサービスを停止し、登録後に再開させる
												if(StandaloneServiceController.Running) {
													StandaloneServiceController.Stop();
													serviceStopped = true;
												}

												StandaloneLicenseDefine.SaveLicenseDefine(ms);
											} finally {
												if(serviceStopped) {
													StandaloneServiceController.Start();
												}
											}
										}
									}
								}
							}
						} catch(Exception e) {
							logger.Warn("SaveLicenseDefine failed.", e);
							errorMsg = "Msg.FileIsNotLicenseFile";
						}
					}

					if(errorMsg != null) {
						OnPushMessage(errorMsg);
					} else {
						OnPushMessage("Msg.LicensedWithRestart");
						// If Restart throws, the failure is logged, RestartFailed is pushed and
						// the exception is rethrown out of the task; EndProgress still runs.
						try {
							MainWindow.MainWindowHandle.Restart();
						} catch(Exception x) {
							logger.Error("Restart failed.", x);
							OnPushMessage("Msg.RestartFailed");
							throw;
						}
					}
				} finally {
					// Pairs with the StartProgress call before the task, on every path out,
					// including exceptions.
					MainWindow.MainWindowHandle.EndProgress();
				}
			});
		}

		/// <summary>
		/// For example, with rows A (account used) and B (unused), a new license listing only B
		/// marks A with Error and returns ReregisterLicenseError. One listing only A returns null,
		/// since dropping an unused prefix is allowed.
		/// </summary>
		private string CheckLicenseContent(StandaloneLicenseDefine newLicense)
		{
			var missingKeyPrefixes = new List<string>();

			// Cleared first so that marks from an earlier failed attempt don't linger on rows that
			// now pass.
			ClearErrorState();

			foreach(var yubiKeyInfo in YubiKeyList) {
				if(!newLicense.KeyList.Exists(x => x.Prefix == yubiKeyInfo.Prefix)) {
					if( yubiKeyInfo.AccountUsed || yubiKeyInfo.MasterKeyUsed || yubiKeyInfo.AdminKeyUsed) {
						missingKeyPrefixes.Add(yubiKeyInfo.Prefix);
					}
				}
			}

			if(missingKeyPrefixes.Count == 0) {
				return null;
			} else {
				foreach(var yubiKeyInfo in YubiKeyList) {
					if(missingKeyPrefixes.Contains(yubiKeyInfo.Prefix)) {
						yubiKeyInfo.Error = true;
					}
				}
				return "Msg.ReregisterLicenseError";
			}
		}

		private void ClearErrorState()
		{
			foreach(var yubiKeyInfo in YubiKeyList) {
				yubiKeyInfo.Error = false;
			}
		}
	}
}
