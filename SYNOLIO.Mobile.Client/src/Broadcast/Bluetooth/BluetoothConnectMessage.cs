/*
 * Carries a connect request for one Bluetooth device, given by address and name, with two
 * callbacks: one for the bool connect result and one for received bytes. Its handler copies these
 * fields, together with its BroadcastController, into a BluetoothConnectRequest. It places that
 * request with the request manager under the IBluetoothConnectRequestAgent type.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class BluetoothConnectMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		public string DeviceAddress { get; private set; }
		public string DeviceName { get; private set; }
		//State Callback property
		public Action<bool> ConnectResult { get; private set; }
		//Data Received Callback property
		public Action<byte[]> OnDataReceived { get; private set; }

		public BluetoothConnectMessage(IController owner, string deviceAddress, string deviceName, Action<bool> connectResult, Action<byte[]> onDataReceived)
		{
			this.Owner = owner;
			this.DeviceAddress = deviceAddress;
			this.DeviceName = deviceName;
			this.ConnectResult = connectResult;
			this.OnDataReceived = onDataReceived;
		}
	}

	public class BluetoothConnectMessageHandler : BroadcastMessageHandler<BluetoothConnectMessage>
	{
		private readonly IRequestManager requestManager;

		public BluetoothConnectMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(BluetoothConnectMessage message)
		{
			// This handler leaves Handled as it is, and both callbacks go into the request
			// unchanged, including when either one is null.
			requestManager.PlaceRequest<IBluetoothConnectRequestAgent>(new BluetoothConnectRequest(
				BroadcastController,
				message.Owner,
				message.DeviceAddress,
				message.DeviceName,
				message.ConnectResult,
				message.OnDataReceived));
		}
	}
}
