/*
 * Page that shows license details and keys, sorts the key list by column and re-registers a
 * license from a chosen file. Messages raised by the view model through PushMessage are shown as
 * message boxes. The chosen file path goes into the view model, which does the registration.
 */
using Microsoft.Win32;
using Misaria.Norterel.Standalone.Administrate.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Misaria.Norterel.Standalone.Administrate.View
{
	/// <summary>LicenseInfoView.xaml の相互作用ロジック</summary>
	public partial class LicenseInfoView : Page
	{
		private LicenseInfoViewModel viewModel;
		private readonly log4net.ILog logger;

		public LicenseInfoView()
		{
			InitializeComponent();
			logger = log4net.LogManager.GetLogger(GetType().Name);

			viewModel = new LicenseInfoViewModel();
			viewModel.PushMessage += ViewModel_PushMessage;
			DataContext = viewModel;
		}

		private void ViewModel_PushMessage(object sender, ViewModelMessageEventArgs e)
		{
			MessageBox.Show(e.Message);
		}

		/// <summary>
		/// 列見出しクリックで並べ替える（使用中の鍵は ...ForSort で先頭に来る）
		/// </summary>
		private void ColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			// Each sortable header carries a property name in its Tag; a header without one does
			// nothing.
			var member = (e.OriginalSource as GridViewColumnHeader)?.Tag as string;
			if(member == null) {
				return;
			}

			var view = CollectionViewSource.GetDefaultView(YubiKeyListView.ItemsSource);
			var direction = ListSortDirection.Ascending;
			// Clicking the column that is already sorted ascending flips it to descending; any
			// other click sorts that column ascending.
			if(view.SortDescriptions.Count > 0 && view.SortDescriptions[0].PropertyName == member && view.SortDescriptions[0].Direction == ListSortDirection.Ascending) {
				direction = ListSortDirection.Descending;
			}
			// Only one sort key is kept at a time.
			view.SortDescriptions.Clear();
			view.SortDescriptions.Add(new SortDescription(member, direction));
		}

		private void LicenseFileReferenceButton_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "All Files (*.*)|*.*";

			if(dialog.ShowDialog() == true) {
				viewModel.LicenseFilePath = dialog.FileName;
			}
		}

		private void RegisterButton_Click(object sender, RoutedEventArgs e)
		{
			logger.Info("Register button clicked.");
			viewModel.ReregisterLicense();
		}
	}
}
