/*
 * Answers synchronously with the view type the controller manager returns for a controller type,
 * passing it straight to the callback.
 */
using SYNOLIO.Broadcast;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Controller
{
	public class GetControllerViewTypeMessage : BroadcastMessage
	{
		public Type ControllerType { get; private set; }
		public Action<Type> Callback { get; private set; }

		public GetControllerViewTypeMessage(Type controllerType, Action<Type> callback)
		{
			this.ControllerType = controllerType;
			this.Callback = callback;
		}
	}

	public class GetControllerViewTypeMessageHandler : BroadcastMessageHandler<GetControllerViewTypeMessage>
	{
		private readonly IControllerManager controllerManager;

		public GetControllerViewTypeMessageHandler(IControllerManager controllerManager)
		{
			this.controllerManager = controllerManager;
		}

		public override void HandleBroadcastMessage(GetControllerViewTypeMessage message)
		{
			Type viewType = this.controllerManager.GetControllerViewType(message.ControllerType);
			// Unlike the controller-instance handler, Handled is set before and regardless of the
			// callback, so a message with no callback still counts as handled.
			message.Handled = true;

			if (message.Callback != null)
			{
				// Invoke callback once view type is established
				message.Callback.Invoke(viewType);
			}
		}
	}
}
