/*
 * Edits the list of key prefixes allowed to use the settings tool on the shared
 * StandaloneSettingDefine instance, and mirrors it into ViewYubiKeyItem objects for binding.
 * AddKey and DeleteKey change SettingToolAllowPrefixList in memory and report when the
 * SettingToolLimit flag gains its first key or loses its last one. Save writes the instance on a
 * worker thread and then rebuilds the view from settingDef.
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
	public class AdminKeySettingViewModel : BindableBase
	{
		private log4net.ILog logger;

		private readonly StandaloneLicenseDefine licenseDef;
		private StandaloneSettingDefine settingDef;

		private ObservableCollection<ViewYubiKeyItem> _adminKeyList;
		public ObservableCollection<ViewYubiKeyItem> AdminKeyList
		{
			get
			{
				return _adminKeyList;
			}
		}


		public List<string> AdminKeyPrefixListBase
		{
			get
			{
				return settingDef?.SettingToolAllowPrefixList;
			}
		}

		public AdminKeySettingViewModel() : base()
		{
			logger = log4net.LogManager.GetLogger(GetType().Name);

			licenseDef = StandaloneLicenseDefine.Instance;

			settingDef = StandaloneSettingDefine.Instance;

			_adminKeyList = new ObservableCollection<ViewYubiKeyItem>();
			SetAdminKeyView();

		}

		public void Reload()
		{
			StandaloneSettingDefine.ReloadInstance();
			settingDef = StandaloneSettingDefine.Instance;

			SetAdminKeyView();
		}

		private void SetAdminKeyView()
		{
			_adminKeyList.Clear();
			settingDef.SettingToolAllowPrefixList.ForEach(x => {
				_adminKeyList.Add(new ViewYubiKeyItem(x));
			});
		}

		/// <summary>
		/// 管理用鍵リストにキー追加
		/// </summary>
		/// <param name="prefix">プレフィックス</param>
		/// <returns>最初に追加した鍵ならtrue, そうでないならfalse</returns>
		public bool AddKey(string prefix)
		{
			// Evaluated before the add: true only when the limit is off and the list is empty. The
			// limit itself is switched on only through ChangeSettingToolLimitEnabled.
			bool firstAddedKey = (!settingDef.SettingToolLimit) && (settingDef.SettingToolAllowPrefixList.Count == 0);

			logger.Info("AddKey start. prefix:" + prefix + "/firstAdd:" + firstAddedKey);

			settingDef.SettingToolAllowPrefixList.Add(prefix);

			logger.Info("AddKey finished.");

			return firstAddedKey;
		}
		public void ChangeSettingToolLimitEnabled(bool settingToolLimitEnabled)
		{
			settingDef.SettingToolLimit = settingToolLimitEnabled;
		}
		/// <summary>
		/// 管理用鍵リストからキー削除
		/// </summary>
		/// <param name="prefix">プレフィクス</param>
		/// <returns>最後に削除した鍵ならtrue, そうでないならfalse</returns>
		public bool DeleteKey(string prefix)
		{
			logger.Info("DeleteKey start. prefix:" + prefix);

			// List.Remove drops only the first equal prefix and does nothing when it is absent.
			settingDef.SettingToolAllowPrefixList.Remove(prefix);

			// 管理用鍵がすべて無くなったら制限も解除する
			if(settingDef.SettingToolAllowPrefixList.Count == 0 && settingDef.SettingToolLimit) {
				logger.Info("Change SettingToolLimit to disabled.");
				settingDef.SettingToolLimit = false;
				logger.Info("DeleteKey finished.");
				return true;
			} else {
				logger.Info("DeleteKey finished.");
				return false;
			}
		}

		public async Task Save()
		{
			// A failed save propagates without a reload, so in-memory edits stay. On success the
			// view is rebuilt from settingDef without rereading storage.
			await Task.Run(() => {

				logger.Info("start AdminKeySetting");

				StandaloneSettingDefine.SaveInstance();

				logger.Info("finish AdminKeySetting");
			});
			SetAdminKeyView();
		}

	}

}
