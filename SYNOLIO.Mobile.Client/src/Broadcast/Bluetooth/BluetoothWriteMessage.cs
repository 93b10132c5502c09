/*
 * Passes bytes to write, an owner controller and a bool callback to the request manager. The
 * handler wraps them with its BroadcastController in a BluetoothWriteRequest placed under
 * IBluetoothWriteRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class BluetoothWriteMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		/// <summary>
		/// Only Data has a public setter, so a sender may swap the bytes after construction; the
		/// handler reads it when it builds the request.
		/// </summary>
		public byte[] Data { get; set; }
		public Action<bool> Callback { get; private set; }

		public BluetoothWriteMessage(IController owner, byte[] data, Action<bool> callback)
		{
			this.Owner = owner;
			this.Data = data;
			this.Callback = callback;
		}
	}

	public class BluetoothWriteMessageHandler : BroadcastMessageHandler<BluetoothWriteMessage>
	{
		private readonly IRequestManager requestManager;

		public BluetoothWriteMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(BluetoothWriteMessage message)
		{
			requestManager.PlaceRequest<IBluetoothWriteRequestAgent>(new BluetoothWriteRequest(BroadcastController, message.Owner, message.Data, message.Callback));
		}
	}
}
