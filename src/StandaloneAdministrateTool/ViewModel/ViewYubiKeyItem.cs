/*
 * Row item for one key, showing its prefix with the serial number found in the registered license.
 * The serial number is null when no licensed key has the prefix.
 */
using Misaria.Norterel.Standalone.Common.Define;
using Prism.Mvvm;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	/// <summary>
	/// 画面に表示するYubiKey。
	/// </summary>
	public class ViewYubiKeyItem : BindableBase
	{
		public string SerialNo { get; private set; }
		public string Prefix { get; private set; }

		/// <summary>
		/// シリアル番号はライセンスから取得する
		/// </summary>
		/// <param name="prefix">プレフィックス</param>
		public ViewYubiKeyItem(string prefix) : this(StandaloneLicenseDefine.Instance.KeyList.Find(x => x.Prefix == prefix)?.SerialNo, prefix)
		{
		}

		/// <summary>
		/// Takes both values as given, without looking at the license.
		/// </summary>
		public ViewYubiKeyItem(string serialNo, string prefix)
		{
			SerialNo = serialNo;
			Prefix = prefix;
		}
	}
}
