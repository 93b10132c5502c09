/*
 * Passes an owner controller and an optional bool callback to the request manager. The handler
 * wraps them with its BroadcastController in an EnableBluetoothRequest placed under
 * IEnableBluetoothRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class EnableBluetoothMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool> Callback { get; private set; }

		/// <summary>
		/// The callback defaults to null, so the message can be sent without asking for the
		/// outcome.
		/// </summary>
		public EnableBluetoothMessage(IController owner, Action<bool> callback = null)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class EnableBluetoothMessageHandler : BroadcastMessageHandler<EnableBluetoothMessage>
	{
		private readonly IRequestManager requestManager;

		public EnableBluetoothMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(EnableBluetoothMessage message)
		{
			requestManager.PlaceRequest<IEnableBluetoothRequestAgent>(new EnableBluetoothRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
