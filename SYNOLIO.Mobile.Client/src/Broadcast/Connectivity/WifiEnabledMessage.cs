/*
 * Passes an owner controller and a bool callback to the request manager. The handler wraps them
 * with its BroadcastController in a WifiEnabledRequest placed under IWifiEnabledRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Connectivity
{
	public class WifiEnabledMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool> Callback { get; private set; }

		public WifiEnabledMessage(IController owner, Action<bool> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class WifiEnabledMessageHandler : BroadcastMessageHandler<WifiEnabledMessage>
	{
		private readonly IRequestManager requestManager;

		public WifiEnabledMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		/// <summary>
		/// Handled is left as it is; the callback goes on unchanged.
		/// </summary>
		public override void HandleBroadcastMessage(WifiEnabledMessage message)
		{
			requestManager.PlaceRequest<IWifiEnabledRequestAgent>(new WifiEnabledRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
