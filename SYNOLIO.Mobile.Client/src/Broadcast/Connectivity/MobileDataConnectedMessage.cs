/*
 * Passes an owner controller and a callback taking a bool and a string to the request manager. The
 * handler wraps them with its BroadcastController in a MobileDataConnectedRequest placed under
 * IMobileDataConnectedRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Connectivity;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Connectivity
{
	public class MobileDataConnectedMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool, string> Callback { get; private set; }

		/// <summary>
		/// The two-argument callback is stored as given; this message neither calls it nor checks
		/// it for null.
		/// </summary>
		public MobileDataConnectedMessage(IController owner, Action<bool, string> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class MobileDataConnectedMessageHandler : BroadcastMessageHandler<MobileDataConnectedMessage>
	{
		private readonly IRequestManager requestManager;

		public MobileDataConnectedMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(MobileDataConnectedMessage message)
		{
			requestManager.PlaceRequest<IMobileDataConnectedRequestAgent>(new MobileDataConnectedRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
