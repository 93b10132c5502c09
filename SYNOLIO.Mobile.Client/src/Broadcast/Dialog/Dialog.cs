/*
 * Carries a choice dialog's owner, title, text, cancel flags and choice callback to the request
 * manager. The handler packs them into a ShowChoiceDialogRequest placed under
 * IShowChoiceDialogRequestAgent and marks the message handled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Dialog;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Dialog
{
	public class ShowChoiceDialogMessage : BroadcastMessage, IAsyncMessage<DialogChoice>
	{
		public IController Owner { get; private set; }
		public string Title { get; private set; }
		public string Message { get; private set; }
		public bool AllowCancel { get; private set; }
		public Action<DialogChoice> ChoiceMade { get { return Callback; } }
		/// <summary>
		/// new hides the base Callback with a typed Action of DialogChoice; ChoiceMade only reads
		/// it, so setting Callback after construction changes what the request receives.
		/// </summary>
		public new Action<DialogChoice> Callback { get; set; }
		public bool IsCancelable { get; private set; }

		public ShowChoiceDialogMessage(IController owner, string title, string message, bool allowCancel, Action<DialogChoice> choiceMade = null, bool isCancelable = true)
		{
			this.Owner = owner;
			this.Title = title;
			this.Message = message;
			this.AllowCancel = allowCancel;
			this.Callback = choiceMade;
			this.IsCancelable = isCancelable;
		}

		/// <summary>
		/// This form sets AllowCancel to false and the callback to null, while IsCancelable keeps
		/// its default of true; the two flags are set independently.
		/// </summary>
		public ShowChoiceDialogMessage(IController owner, string title, string message) : this(owner, title, message, false, null)
		{
		}
	}

	public class ShowChoiceDialogMessageHandler : BroadcastMessageHandler<ShowChoiceDialogMessage>
	{
		private readonly IRequestManager requestManager;

		public ShowChoiceDialogMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(ShowChoiceDialogMessage message)
		{
			requestManager.PlaceRequest<IShowChoiceDialogRequestAgent>(
				new ShowChoiceDialogRequest(BroadcastController, message.Owner, message.Title, message.Message, message.AllowCancel, message.ChoiceMade, message.IsCancelable)
			);

			message.Handled = true;
		}
	}
}
