/*
 * Account-prefix pair shaped for display. It adds the serial number of the licensed key with the
 * same prefix, and whether the pair may be deleted.
 */
using Misaria.Norterel.Standalone.Common.Define;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	public class ViewAccountPrefixPair : StandaloneSettingDefine.AccountPrefixPair
	{
		/// <summary>
		/// Read once when the type is first used, then kept for all instances.
		/// </summary>
		private static bool isDomainOperatable = MainWindow.MainWindowHandle.ApplicationMode == ApplicationMode.ActiveDirectory;

		public string SerialNo
		{
			get
			{
				return StandaloneLicenseDefine.Instance.KeyList.Find(x => x.Prefix == Prefix).SerialNo;
			}
		}

		public string SerialNoView
		{
			get
			{
				return SerialNo;
			}
		}

		public bool IsDeletable
		{
			get
			{
				// In Active Directory mode every pair is deletable; otherwise only pairs whose
				// IsDomain is false.
				return isDomainOperatable || !IsDomain;
			}
		}

		public ViewAccountPrefixPair()
		{
		}
	}
}
