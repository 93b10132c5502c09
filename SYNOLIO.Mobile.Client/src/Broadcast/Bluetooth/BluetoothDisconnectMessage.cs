/*
 * Passes an owner controller and an optional bool callback to the request manager. The handler
 * wraps them with its BroadcastController in a BluetoothDisconnectRequest placed under
 * IBluetoothDisconnectRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class BluetoothDisconnectMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool> Callback { get; private set; }

		/// <summary>
		/// The callback defaults to null, so a sender may skip asking for a result; that null is
		/// passed into the request as is.
		/// </summary>
		public BluetoothDisconnectMessage(IController owner, Action<bool> callback = null)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class BluetoothDisconnectMessageHandler : BroadcastMessageHandler<BluetoothDisconnectMessage>
	{
		private readonly IRequestManager requestManager;

		public BluetoothDisconnectMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(BluetoothDisconnectMessage message)
		{
			requestManager.PlaceRequest<IBluetoothDisconnectRequestAgent>(new BluetoothDisconnectRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
