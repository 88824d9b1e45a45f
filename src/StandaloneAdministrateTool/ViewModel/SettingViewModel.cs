/*
 * Exposes the service switch for binding, reading and writing it directly on the shared setting
 * and saving the setting file on every change. Turning the service on is refused, with a message
 * to the view, while neither an account nor a master key is registered.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Prism.Mvvm;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	public class SettingViewModel : BindableBase
	{
		private log4net.ILog logger;

		/// <summary>
		/// viewに通知するメッセージイベント。
		/// </summary>
		public event ViewModelMessageEventHandler PushMessage;

		/// <summary>
		/// サービスによる制御が有効かどうか。設定すると保存する。
		/// アカウントもマスタキーも登録されていなければ有効にしない。
		/// </summary>
		public bool ServiceEnabled
		{
			get
			{
				return StandaloneSettingDefine.Instance.ServiceEnabled;
			}
			set
			{
				var settingDef = StandaloneSettingDefine.Instance;
				if(value && settingDef.AccountPrefixPairList.Count == 0 && settingDef.MasterKeyPrefixList.Count == 0) {
					logger.Info("ServiceEnabled refused: no account and no master key.");
					PushMessage?.Invoke(this, new ViewModelMessageIdEventArgs("Msg.ServiceNeedsAccountOrMasterKey"));
					// The change is raised even when refused, so a bound control that already
					// toggled goes back to the stored value.
					RaisePropertyChanged();
					return;
				}

				logger.Info("ServiceEnabled:" + value);
				settingDef.ServiceEnabled = value;
				StandaloneSettingDefine.SaveInstance();
				RaisePropertyChanged();
			}
		}

		public SettingViewModel() : base()
		{
			logger = log4net.LogManager.GetLogger(GetType().Name);
		}
	}
}
