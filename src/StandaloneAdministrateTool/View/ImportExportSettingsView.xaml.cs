/*
 * Code-behind for a WPF page that imports or exports the settings file. File dialogs write the
 * chosen path into the view model. The import and export buttons run the view model's
 * ImportSettings or ExportSettings on a worker thread while the main window shows progress. The
 * view model reports back through its PushMessage and Confirm events, which this page shows as
 * message boxes.
 */
using Microsoft.Win32;
using Misaria.Norterel.Standalone.Administrate.ViewModel;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Misaria.Norterel.Standalone.Administrate.View
{
	/// <summary>ImportExportSettingsView.xaml の相互作用ロジック</summary>
	public partial class ImportExportSettingsView : Page
	{
		private ImportExportSettingsViewModel viewModel;
		private readonly log4net.ILog logger;

		public ImportExportSettingsView()
		{
			InitializeComponent();
			logger = log4net.LogManager.GetLogger(GetType().Name);

			viewModel = new ImportExportSettingsViewModel();
			viewModel.PushMessage += ViewModel_PushMessage;
			viewModel.Confirm += ViewModel_Confirm;
			DataContext = viewModel;
		}

		private void ViewModel_Confirm(object sender, ViewModelConfirmEventArgs e)
		{
			// Confirmed is set only when the clicked button equals the result the view model
			// expects, so any other choice leaves it unchanged for the raiser to read.
			if(MessageBox.Show(e.Message, "", e.ButtonType) == e.ConfirmedMessageBoxResult) {
				e.Confirmed = true;
			}
		}

		private void ViewModel_PushMessage(object sender, ViewModelMessageEventArgs e)
		{
			MessageBox.Show(e.Message);
		}

		private void InputFileReferenceButton_Click(object sender, RoutedEventArgs e)
		{

			OpenFileDialog dialog = new OpenFileDialog();
			dialog.FilterIndex = 1;
			dialog.Filter = "Standalone Setting Files (*.sstx)|*.sstx|All Files (*.*)|*.*";


			// ShowDialog returns a nullable bool, so a cancelled dialog keeps the previous path.
			if(dialog.ShowDialog() == true) {
				viewModel.InputFilePath = dialog.FileName;
			}
		}

		private void OutputFileReferenceButton_Click(object sender, RoutedEventArgs e)
		{

			SaveFileDialog dialog = new SaveFileDialog();
			dialog.FilterIndex = 1;
			dialog.Filter = "Standalone Setting Files (*.sstx)|*.sstx|All Files (*.*)|*.*";
			dialog.FileName = "winlogon_standalone_settings.sstx";


			if(dialog.ShowDialog() == true) {
				viewModel.OutputFilePath = dialog.FileName;
			}
		}

		private async void ExportButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow.MainWindowHandle.StartProgress();
			try {
				// The finally block ends progress even when ExportSettings throws, and the
				// exception then leaves this async void handler.
				await Task.Run(() => {
					viewModel.ExportSettings();
				});

			} finally {
				MainWindow.MainWindowHandle.EndProgress();
			}
		}

		private async void ImportButton_Click(object sender, RoutedEventArgs e)
		{
			MainWindow.MainWindowHandle.StartProgress();
			try {
				await Task.Run(() => {
					viewModel.ImportSettings();
				});

			} finally {
				MainWindow.MainWindowHandle.EndProgress();
			}
		}
	}
}
