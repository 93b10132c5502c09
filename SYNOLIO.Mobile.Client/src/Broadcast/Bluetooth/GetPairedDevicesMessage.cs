/*
 * Passes an owner controller and a callback that takes a list of BluetoothDevice to the request
 * manager. The handler wraps them in a GetPairedDevicesRequest placed under
 * IGetPairedDevicesRequestAgent.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Bluetooth;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Broadcast.Bluetooth
{
	public class GetPairedDevicesMessage : BroadcastMessage
	{
		public IController Owner { get; private set; }
		//Data Received Callback property
		public Action<IList<BluetoothDevice>> Callback { get; private set; }

		public GetPairedDevicesMessage(IController owner, Action<IList<BluetoothDevice>> callback)
		{
			this.Owner = owner;
			this.Callback = callback;
		}
	}

	public class GetPairedDevicesMessageHandler : BroadcastMessageHandler<GetPairedDevicesMessage>
	{
		private readonly IRequestManager requestManager;

		public GetPairedDevicesMessageHandler(IRequestManager requestManager)
		{
			this.requestManager = requestManager;
		}

		public override void HandleBroadcastMessage(GetPairedDevicesMessage message)
		{
			requestManager.PlaceRequest<IGetPairedDevicesRequestAgent>(new GetPairedDevicesRequest(BroadcastController, message.Owner, message.Callback));
			// Handled is set as soon as the request is placed, not when the device list reaches
			// the callback, so it marks that the message was passed on.
			message.Handled = true;
		}
	}
}
