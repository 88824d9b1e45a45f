/*
 * Edits the shared StandaloneSettingDefine instance's list of account–key-prefix pairs and mirrors
 * it into an observable collection for binding. AddAccount and DeleteAccount change that list in
 * memory only. Save writes it, then Reload rereads stored settings and rebuilds the collection.
 * Add and delete also report when the service gains its first key or loses its last one, and the
 * delete path switches the service and secure mode off itself.
 */
using Misaria.Norterel.Standalone.Common;
using Misaria.Norterel.Standalone.Common.ActiveDirectory;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key;
using Misaria.Norterel.Standalone.Common.Key.Data;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	public class AccountSettingViewModel : BindableBase
	{
		private log4net.ILog logger;

		private readonly StandaloneLicenseDefine licenseDef;
		private StandaloneSettingDefine settingDef;

		private ObservableCollection<ViewAccountPrefixPair> _authenticatorAccountPair;
		public ObservableCollection<ViewAccountPrefixPair> AuthenticatorAccountPairList
		{
			get
			{
				return _authenticatorAccountPair;
			}
		}

		/// <summary>
		/// Returns the settings list itself, not the view copies, so changes through it alter
		/// settingDef.
		/// </summary>
		public List<StandaloneSettingDefine.AccountPrefixPair> AuthenticatorAccountPairListBase
		{
			get
			{
				return settingDef?.AccountPrefixPairList;
			}
		}

		public List<KeyInnerData> Authenticators
		{
			get
			{
				return licenseDef?.KeyList;
			}
		}

		public AccountSettingViewModel() : base()
		{
			logger = log4net.LogManager.GetLogger(GetType().Name);

			licenseDef = StandaloneLicenseDefine.Instance;

			settingDef = StandaloneSettingDefine.Instance;

			_authenticatorAccountPair = new ObservableCollection<ViewAccountPrefixPair>();
			SetAuthenticatorAccountPair();

		}

		public void Reload()
		{
			// Instance is read again after the reload so settingDef follows what Instance now
			// returns; this discards unsaved edits.
			StandaloneSettingDefine.ReloadInstance();
			settingDef = StandaloneSettingDefine.Instance;

			SetAuthenticatorAccountPair();
		}

		private void SetAuthenticatorAccountPair()
		{
			// The view items are new objects with copied fields, so editing them does not change
			// settingDef.
			_authenticatorAccountPair.Clear();
			settingDef.AccountPrefixPairList.ForEach(x => {
				_authenticatorAccountPair.Add(new ViewAccountPrefixPair() {
					Account = x.Account,
					Prefix = x.Prefix,
					KeyType = x.KeyType
				});
			});
		}

		/// <summary>
		/// Prefix-アカウントペアリストにペア追加
		/// </summary>
		/// <param name="account">アカウント</param>
		/// <param name="prefix">プレフィックス</param>
		/// <param name="keyType">鍵の種類</param>
		/// <returns>最初に追加した鍵ならtrue, そうでないならfalse</returns>
		public bool AddAccount(string account, string prefix , KeyType keyType)
		{
			// Evaluated before the add. Empty account and master key lists with ServiceEnabled
			// false give true; one existing master key gives false. Enabling the service is left
			// to ChangeServiceEnabled.
			bool firstAdd = (!settingDef.ServiceEnabled) && (settingDef.AccountPrefixPairList.Count == 0) && (settingDef.MasterKeyPrefixList.Count == 0);

			logger.Info("AddAcount start. account:" + account + "/prefix:" + prefix + "/firstAdd:" + firstAdd);

			// No duplicate check is made, so the same pair can be added twice.
			settingDef.AccountPrefixPairList.Add(new StandaloneSettingDefine.AccountPrefixPair() { Account = account, Prefix = prefix, KeyType = keyType });

			logger.Info("AddAcount finished.");
			return firstAdd;
		}
		public void ChangeServiceEnabled(bool serviceEnabled)
		{
			settingDef.ServiceEnabled = serviceEnabled;
		}
		/// <summary>
		/// Prefix-アカウントペアリストからペア削除
		/// </summary>
		/// <param name="account">アカウント</param>
		/// <param name="prefix">プレフィックス</param>
		/// <returns>最後に削除した鍵ならtrue, そうでないならfalse</returns>
		public bool DeleteAccount(string account, string prefix)
		{
			logger.Info("DeleteAcount start. account:" + account + "/prefix:" + prefix);

			var toDeleteItem = new List<StandaloneSettingDefine.AccountPrefixPair>();
			// Matches are collected first because removing from a List inside its foreach throws.
			// Every pair with the same account and prefix goes, and no match removes nothing.
			foreach(var item in settingDef.AccountPrefixPairList) {
				if(item.Account == account && item.Prefix == prefix) {
					toDeleteItem.Add(item);
				}
			}

			toDeleteItem.ForEach(x => {
				settingDef.AccountPrefixPairList.Remove(x);
			});


			// 認可アカウントリストが無くなったら制御も解除する
			if((settingDef.AccountPrefixPairList.Count == 0) && (settingDef.MasterKeyPrefixList.Count == 0) && (settingDef.ServiceEnabled == true)) {
				logger.Info("Change ServiceEnabled to disabled.");
				settingDef.ServiceEnabled = false;
				settingDef.SecureMode = false;
				logger.Info("DeleteAcount finished.");
				return true;
			} else {
				logger.Info("DeleteAcount finished.");
				return false;
			}
		}

		public async Task Save()
		{
			try {
				await Task.Run(() => {

					logger.Info("start RegistAccountSetting");

					// In Active Directory mode the account names go to CreateUpnCache first; a
					// connection failure is rethrown, so nothing is saved.
					if(MainWindow.MainWindowHandle.ApplicationMode == ApplicationMode.ActiveDirectory) {
						try {
							AdUpnCacheUtils.CreateUpnCache(settingDef.AccountPrefixPairList.Select(x => {
								return x.Account;
							}).ToList());
						} catch(ActiveDirectoryConnectionException ex) {
							logger.Warn("CreateUpnCache failed.", ex);
							throw;
						}
					}

					try { 
						StandaloneSettingDefine.SaveInstance();
					} catch(Exception ex) {
						logger.Warn("StandaloneSettingDefine.SaveInstance failed.", ex);
						throw;
					}

					logger.Info("finish RegistAccountSetting");
				});
			} finally {
				// Reload in finally means a failed save drops the unsaved edits and shows the
				// stored settings.
				Reload();
			}
		}
	}
}
