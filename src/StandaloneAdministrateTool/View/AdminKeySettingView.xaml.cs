/*
 * Page for choosing which licensed keys count as admin keys. Adding or deleting updates the view
 * model, may prompt to turn on the limit or report that it was turned off, and then saves with the
 * main window's progress indicator shown.
 */
using Misaria.Norterel.Standalone.Administrate.ViewModel;
using Misaria.Norterel.Standalone.Common.Define;
using Misaria.Norterel.Standalone.Common.Key.Data;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Misaria.Norterel.Standalone.Administrate.View
{
	/// <summary>AdminKeySettingView.xaml の相互作用ロジック</summary>
	public partial class AdminKeySettingView : Page
	{
		private AdminKeySettingViewModel viewModel;
		private readonly log4net.ILog logger;

		public AdminKeySettingView()
		{
			InitializeComponent();
			logger = log4net.LogManager.GetLogger(GetType().Name);

			viewModel = new AdminKeySettingViewModel();
			DataContext = viewModel;
			// The choices come straight from the registered license's key list.
			KeyComboBox.ItemsSource = StandaloneLicenseDefine.Instance.KeyList;
		}

		private async void AddButton_Click(object sender, RoutedEventArgs e)
		{
			var key = KeyComboBox.SelectedItem as KeyInnerData;
			if(key == null) {
				MessageBox.Show((string)FindResource("Msg.KeyIsNotSelected"));
				return;
			}
			logger.Info("Add button clicked. prefix:" + key.Prefix);
			// A prefix already in the list is rejected before AddKey is called.
			if(viewModel.AdminKeyPrefixListBase.Contains(key.Prefix)) {
				MessageBox.Show((string)FindResource("Msg.KeyAlreadyRegistered"));
				return;
			}

			// The limit prompt follows only when AddKey returns true; saving runs either way.
			if(viewModel.AddKey(key.Prefix)) {
				if(MessageBox.Show((string)FindResource("Msg.SettingToolLimitConfirm"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
					viewModel.ChangeSettingToolLimitEnabled(true);
				}
			}
			await Save();
		}

		private async void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			var item = (ViewYubiKeyItem)((FrameworkElement)sender).DataContext;
			logger.Info("Delete button clicked. prefix:" + item.Prefix);

			if(viewModel.DeleteKey(item.Prefix)) {
				MessageBox.Show((string)FindResource("Msg.SettingToolLimitDisabled"));
			}
			await Save();
		}

		private async Task Save()
		{
			MainWindow.MainWindowHandle.StartProgress();
			try {
				// No exception is caught here; finally still ends the progress indicator.
				await viewModel.Save();
			} finally {
				MainWindow.MainWindowHandle.EndProgress();
			}
		}
	}
}
