/*
 * Page for registering and removing account and key pairs. Each button validates input on the
 * page, changes the view model, may ask whether to turn the service on or report that it was
 * turned off, and then saves. Saving shows the main window's progress indicator and reports a
 * failed directory connection as a message.
 */
using Misaria.Norterel.Standalone.Administrate.ViewModel;
using Misaria.Norterel.Standalone.Common.ActiveDirectory;
using Misaria.Norterel.Standalone.Common.Key.Data;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Misaria.Norterel.Standalone.Administrate.View
{
	/// <summary>AccountSettingView.xaml の相互作用ロジック</summary>
	public partial class AccountSettingView : Page
	{
		private AccountSettingViewModel viewModel;
		private readonly log4net.ILog logger;

		public AccountSettingView()
		{
			InitializeComponent();
			logger = log4net.LogManager.GetLogger(GetType().Name);

			viewModel = new AccountSettingViewModel();
			DataContext = viewModel;
			// The account box is prefilled with the current logon name from the main window.
			AccountTextBox.Text = MainWindow.MainWindowHandle.CurrentLogonName;
		}

		private async void AddButton_Click(object sender, RoutedEventArgs e)
		{
			var account = AccountTextBox.Text.Trim();
			var key = AuthenticatorComboBox.SelectedItem as KeyInnerData;
			logger.Info("Add button clicked. account:" + account);

			if(string.IsNullOrEmpty(account)) {
				MessageBox.Show((string)FindResource("Msg.AccountIsEmpty"));
				return;
			}
			if(key == null) {
				MessageBox.Show((string)FindResource("Msg.KeyIsNotSelected"));
				return;
			}
			// The duplicate check ignores case for the account but needs an exact prefix match, so
			// one account can hold several keys.
			if(viewModel.AuthenticatorAccountPairListBase.Exists(x => string.Equals(x.Account, account, StringComparison.OrdinalIgnoreCase) && x.Prefix == key.Prefix)) {
				MessageBox.Show((string)FindResource("Msg.AccountAlreadyRegistered"));
				return;
			}

			// The service prompt follows only when AddAccount returns true; the save below runs
			// either way.
			if(viewModel.AddAccount(account, key.Prefix, key.KeyType)) {
				if(MessageBox.Show((string)FindResource("Msg.ServiceEnableConfirm"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
					viewModel.ChangeServiceEnabled(true);
				}
			}
			await Save();
		}

		private async void DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			// The button sits in a list row, so its DataContext is that row's pair.
			var pair = (ViewAccountPrefixPair)((FrameworkElement)sender).DataContext;
			logger.Info("Delete button clicked. account:" + pair.Account);

			if(viewModel.DeleteAccount(pair.Account, pair.Prefix)) {
				MessageBox.Show((string)FindResource("Msg.ServiceDisabled"));
			}
			await Save();
		}

		private async Task Save()
		{
			MainWindow.MainWindowHandle.StartProgress();
			try {
				// Only ActiveDirectoryConnectionException is handled here; EndProgress runs in
				// every case.
				await viewModel.Save();
			} catch(ActiveDirectoryConnectionException ex) {
				logger.Warn("Save failed.", ex);
				MessageBox.Show((string)FindResource("Msg.ActiveDirectoryConnectionError"));
			} finally {
				MainWindow.MainWindowHandle.EndProgress();
			}
		}
	}
}
