/*
 * Passes an owner controller and a bool callback to the request manager. The handler wraps them
 * with its BroadcastController in a BluetoothConnectedRequest and places it under
 * IBluetoothConnectedRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class BluetoothConnectedMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool> Callback { get; private set; }

		public BluetoothConnectedMessage(IController owner, Action<bool> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class BluetoothConnectedMessageHandler : BroadcastMessageHandler<BluetoothConnectedMessage>
	{
		private readonly IRequestManager requestManager;

		public BluetoothConnectedMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(BluetoothConnectedMessage message)
		{
			// The callback goes on unchanged; the handler returns nothing itself and leaves
			// Handled as it is.
			requestManager.PlaceRequest<IBluetoothConnectedRequestAgent>(new BluetoothConnectedRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
