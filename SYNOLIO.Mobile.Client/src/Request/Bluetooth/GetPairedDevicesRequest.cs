/*
 * Fetches the list of paired Bluetooth devices through an agent. The list the agent returns is
 * kept and handed to the caller's callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class GetPairedDevicesRequest : Request<IGetPairedDevicesRequestAgent>
    {
	    private readonly Action<IList<BluetoothDevice>> callback;
		/// <summary>
		/// Null until the agent answers. The agent's list reference is passed on as is, so the
		/// caller receives that same object, which may itself be null.
		/// </summary>
		private IList<BluetoothDevice> devices;

        public GetPairedDevicesRequest(IBroadcastController broadcastController, IController owner, Action<IList<BluetoothDevice>> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        /// <summary>
        /// With no callback, the lookup runs but its result is dropped.
        /// </summary>
        public GetPairedDevicesRequest(IBroadcastController broadcastController, IController owner)
			: this(broadcastController, owner, null)
        {
        }

        public override void ExecuteRequest(IGetPairedDevicesRequestAgent agent)
        {
            try
            {
	            Action<IList<BluetoothDevice>> callback = (devices) =>
	            {
		            this.devices = devices;
		            OnRequestExecuted();
	            };

	            agent.GetPairedDevices(OwningView, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Error while retrieving paired bluetooth devices", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(devices);
	        }
        }
    }
}
