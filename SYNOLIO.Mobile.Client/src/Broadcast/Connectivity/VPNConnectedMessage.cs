/*
 * Passes an owner controller and a callback taking a bool and a string to the request manager. The
 * handler wraps them in a VPNConnectedRequest placed under IVPNConnectedRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Connectivity
{
	public class VPNConnectedMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool, string> Callback { get; private set; }

		public VPNConnectedMessage(IController owner, Action<bool, string> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class VPNConnectedMessageHandler : BroadcastMessageHandler<VPNConnectedMessage>
	{
		private readonly IRequestManager requestManager;

		public VPNConnectedMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		/// <summary>
		/// Handled is left as it is; the callback goes on unchanged.
		/// </summary>
		public override void HandleBroadcastMessage(VPNConnectedMessage message)
		{
			requestManager.PlaceRequest<IVPNConnectedRequestAgent>(new VPNConnectedRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
