/*
 * Passes an owner controller and a bool callback to the request manager. The handler wraps them
 * with its BroadcastController in a BluetoothEnabledRequest placed under
 * IBluetoothEnabledRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class BluetoothEnabledMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//State Callback property
		public Action<bool> Callback { get; private set; }

		/// <summary>
		/// Unlike the disconnect message, the callback here has no default and must be passed,
		/// though nothing checks it for null.
		/// </summary>
		public BluetoothEnabledMessage(IController owner, Action<bool> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class BluetoothEnabledMessageHandler : BroadcastMessageHandler<BluetoothEnabledMessage>
	{
		private readonly IRequestManager requestManager;

		public BluetoothEnabledMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(BluetoothEnabledMessage message)
		{
			requestManager.PlaceRequest<IBluetoothEnabledRequestAgent>(new BluetoothEnabledRequest(BroadcastController, message.Owner, message.Callback));
		}
	}
}
