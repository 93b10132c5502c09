/*
 * Carries a message dialog's owner, title, text, error flag, cancel flag and acknowledgement
 * callback to the request manager. The handler packs them into a ShowMessageDialogRequest placed
 * under IShowMessageDialogRequestAgent and marks the message handled. The shorter constructors all
 * chain to the full one with defaults.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Dialog
{
	public class ShowMessageDialogMessage : BroadcastMessage, IAsyncMessage
	{
		public IController Owner { get; private set; }
		public string Title { get; private set; }
		public string Message { get; private set; }
		public bool IsError { get; private set; }
		/// <summary>
		/// IsCancelable has a public setter, so a sender can change it after construction; the
		/// handler reads it only when it builds the request.
		/// </summary>
		public bool IsCancelable { get; set; }

		public Action MessageAcknowledged { get { return Callback; } }
		/// <summary>
		/// new hides the base Callback with a plain Action; MessageAcknowledged only reads it, so
		/// reassigning Callback changes what the request receives.
		/// </summary>
		public new Action Callback { get; set; }

		public ShowMessageDialogMessage(IController owner, string title, string message, bool isError, Action messageAcknowledged, bool isCancelable = true)
		{
			this.Owner = owner;
			this.Title = title;
			this.Message = message;
			this.IsError = isError;
			this.Callback = messageAcknowledged;
			this.IsCancelable = isCancelable;
		}

		/// <summary>
		/// Leaves the acknowledgement callback null and the dialog cancelable.
		/// </summary>
		public ShowMessageDialogMessage(IController owner, string title, string message, bool isError) : this(owner, title, message, isError, null, true)
		{
		}

		/// <summary>
		/// Leaves IsError false, the callback null and the dialog cancelable.
		/// </summary>
		public ShowMessageDialogMessage(IController owner, string title, string message) : this(owner, title, message, false, null, true)
		{
		}

		/// <summary>
		/// fromAlertNotification is inverted into IsCancelable: passing true gives a dialog that
		/// cannot be cancelled, passing false one that can. IsError is false in this form.
		/// </summary>
		public ShowMessageDialogMessage(IController owner, string title, string message, Action completionCallback, bool fromAlertNotification) : this(owner, title, message, false, completionCallback, !fromAlertNotification)
		{
		}
	}

	public class ShowMessageDialogMessageHandler : BroadcastMessageHandler<ShowMessageDialogMessage>
	{
		private readonly IRequestManager requestManager;

		public ShowMessageDialogMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(ShowMessageDialogMessage message)
		{
			requestManager.PlaceRequest<IShowMessageDialogRequestAgent>(
				new ShowMessageDialogRequest(BroadcastController, message.Owner, message.Title, message.Message, message.IsError, message.MessageAcknowledged, message.IsCancelable)
			);

			message.Handled = true;
		}
	}
}
