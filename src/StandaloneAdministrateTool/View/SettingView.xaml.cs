/*
 * Code-behind for the settings menu page. It binds a SettingViewModel and shows its PushMessage
 * texts in message boxes. Its two link handlers log the click and ask the main window to navigate
 * to the account settings page or the administrator key settings page.
 */
using Misaria.Norterel.Standalone.Administrate.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Misaria.Norterel.Standalone.Administrate.View
{
	/// <summary>SettingView.xaml の相互作用ロジック</summary>
	public partial class SettingView : Page
	{
		private SettingViewModel viewModel;
		private readonly log4net.ILog logger;
		public SettingView()
		{
			InitializeComponent();
			logger = log4net.LogManager.GetLogger(GetType().Name);

			viewModel = new SettingViewModel();
			viewModel.PushMessage += ViewModel_PushMessage;
			DataContext = viewModel;
		}

		private void ViewModel_PushMessage(object sender, ViewModelMessageEventArgs e)
		{
			MessageBox.Show(e.Message);
		}

		private void SetAccountSetting_Click(object sender, RoutedEventArgs e)
		{
			logger.Info("AccountSetting link clicked.");
			MainWindow.MainWindowHandle.MoveAccountSetting();
		}
		private void SetAdministrateYubiKey_Click(object sender, RoutedEventArgs e)
		{
			logger.Info("AdminKey link clicked.");
			MainWindow.MainWindowHandle.MoveAdminKeySetting();
		}
	}
}
