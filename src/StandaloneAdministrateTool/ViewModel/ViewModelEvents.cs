/*
 * Event types by which view models hand messages and confirmations to views. The message-id
 * variants look up their text in the application resources, so they return text in whichever
 * language App last loaded.
 */
using System;
using System.Windows;

namespace Misaria.Norterel.Standalone.Administrate.ViewModel
{
	/// <summary>
	/// viewに通知するメッセージイベントのハンドラ。
	/// </summary>
	public delegate void ViewModelMessageEventHandler(object sender, ViewModelMessageEventArgs e);

	/// <summary>
	/// viewに確認を促すメッセージイベントのハンドラ。
	/// </summary>
	public delegate void ViewModelConfirmEventHandler(object sender, ViewModelConfirmEventArgs e);

	/// <summary>
	/// viewに通知するメッセージ。
	/// </summary>
	public class ViewModelMessageEventArgs : EventArgs
	{
		public string Message { get; private set; }

		public ViewModelMessageEventArgs(string message)
		{
			Message = message;
		}
	}

	/// <summary>
	/// リソースのメッセージIDで指定した、viewに通知するメッセージ。
	/// </summary>
	public class ViewModelMessageIdEventArgs : ViewModelMessageEventArgs
	{
		/// <summary>
		/// An id missing from the resources gives a null message.
		/// </summary>
		public ViewModelMessageIdEventArgs(string messageId) : base((string)Application.Current.Resources[messageId])
		{
		}
	}

	/// <summary>
	/// viewに確認を促すメッセージと、その結果。
	/// </summary>
	public class ViewModelConfirmEventArgs : EventArgs
	{
		public string Message { get; private set; }
		public MessageBoxButton ButtonType { get; private set; } = MessageBoxButton.OKCancel;
		public MessageBoxResult ConfirmedMessageBoxResult { get; private set; } = MessageBoxResult.OK;
		/// <summary>
		/// Handlers set this to pass the user's answer back to the view model; it starts as false.
		/// </summary>
		public bool Confirmed { get; set; }

		public ViewModelConfirmEventArgs(string messageId)
		{
			Message = (string)Application.Current.Resources[messageId];
		}
	}
}
