/*
 * Passes an owner controller and a callback taking a bool and a string to the request manager. The
 * handler wraps them with its BroadcastController in a WifiConnectedRequest placed under
 * IWifiConnectedRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Connectivity
{
	public class WifiConnectedMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool, string> Callback { get; private set; }

		public WifiConnectedMessage(IController owner, Action<bool, string> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class WifiConnectedMessageHandler : BroadcastMessageHandler<WifiConnectedMessage>
	{
		private readonly IRequestManager requestManager;

		public WifiConnectedMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		/// <summary>
		/// Handled is left as it is; the callback goes on unchanged.
		/// </summary>
		public override void HandleBroadcastMessage(WifiConnectedMessage message)
		{
			requestManager.PlaceRequest<IWifiConnectedRequestAgent>(new WifiConnectedRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
