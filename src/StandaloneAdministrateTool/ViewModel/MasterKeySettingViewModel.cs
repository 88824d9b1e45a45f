/*
 * Edits the master key prefix list on the shared StandaloneSettingDefine instance and mirrors it
 * into ViewYubiKeyItem objects for binding. This list shares ServiceEnabled and SecureMode with
 * the account pairs. The first-add and last-delete checks therefore look at both lists. Save
 * writes the instance on a worker thread, then rebuilds the view.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key.Data;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	public class MasterKeySettingViewModel : BindableBase
	{
		private log4net.ILog logger;

		private readonly StandaloneLicenseDefine licenseDef;
		private StandaloneSettingDefine settingDef;

		private ObservableCollection<ViewYubiKeyItem> _masterKeyList;
		public ObservableCollection<ViewYubiKeyItem> MasterKeyList
		{
			get
			{
				return _masterKeyList;
			}
		}


		public List<string> MasterKeyPrefixListBase
		{
			get
			{
				return settingDef?.MasterKeyPrefixList;
			}
		}

		public MasterKeySettingViewModel() : base()
		{
			logger = log4net.LogManager.GetLogger(GetType().Name);

			licenseDef = StandaloneLicenseDefine.Instance;

			settingDef = StandaloneSettingDefine.Instance;

			_masterKeyList = new ObservableCollection<ViewYubiKeyItem>();
			SetMasterKeyView();
		}

		public void Reload()
		{
			StandaloneSettingDefine.ReloadInstance();
			settingDef = StandaloneSettingDefine.Instance;

			SetMasterKeyView();
		}

		private void SetMasterKeyView()
		{
			_masterKeyList.Clear();
			settingDef.MasterKeyPrefixList.ForEach(x => {
				_masterKeyList.Add(new ViewYubiKeyItem(x));
			});
		}

		/// <summary>
		/// マスタキーリストにキー追加
		/// </summary>
		/// <param name="prefix">プレフィックス</param>
		/// <returns>最初に追加した鍵ならtrue, そうでないならfalse</returns>
		public bool AddKey(string prefix)
		{
			// Same rule as AddAccount: the service's first key may be either a master key or an
			// account pair, so true needs both lists empty and the service disabled.
			bool firstAdd = (!settingDef.ServiceEnabled) && (settingDef.MasterKeyPrefixList.Count == 0) && (settingDef.AccountPrefixPairList.Count == 0);

			logger.Info("AddKey start. prefix:" + prefix + "/firstAdd:" + firstAdd);

			settingDef.MasterKeyPrefixList.Add(prefix);

			logger.Info("AddKey finished.");

			return firstAdd;
		}
		public void ChangeServiceEnabled(bool serviceEnabled)
		{
			settingDef.ServiceEnabled = serviceEnabled;
		}
		/// <summary>
		/// マスタキーリストからキー削除
		/// </summary>
		/// <param name="prefix">プレフィクス</param>
		/// <returns>最後に削除した鍵ならtrue, そうでないならfalse</returns>
		public bool DeleteKey(string prefix)
		{
			logger.Info("DeleteKey start. prefix:" + prefix);

			// Removes only the first equal prefix; an unknown prefix changes nothing.
			settingDef.MasterKeyPrefixList.Remove(prefix);

			// マスタキーがすべて無くなったら制御も解除する
			if((settingDef.MasterKeyPrefixList.Count == 0) && (settingDef.AccountPrefixPairList.Count == 0) && (settingDef.ServiceEnabled == true)) {
				logger.Info("Change CP to disabled.");
				settingDef.ServiceEnabled = false;
				settingDef.SecureMode = false;
				logger.Info("DeleteKey finished.");
				return true;
			} else {
				logger.Info("DeleteKey finished.");
				return false;
			}
		}

		public async Task Save()
		{
			// Without a reload, a failure leaves edits in memory. On success the view is rebuilt
			// from settingDef as it stands.
			await Task.Run(() => {

				logger.Info("start MasterKeySetting");

				StandaloneSettingDefine.SaveInstance();

				logger.Info("finish MasterKeySetting");
			});
			SetMasterKeyView();
		}

	}

}
