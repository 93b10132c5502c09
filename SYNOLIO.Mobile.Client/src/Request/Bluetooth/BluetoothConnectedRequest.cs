/*
 * Asks an agent whether Bluetooth is connected. ExecuteRequest stores the agent's answer and
 * signals OnRequestExecuted. CompleteRequest hands the stored value to the caller's callback, if
 * one was given.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class BluetoothConnectedRequest : Request<IBluetoothConnectedRequestAgent>
    {
        private bool isConnected;
		private readonly Action<bool> callback;

        public BluetoothConnectedRequest(IBroadcastController broadcastController, IController owner, Action<bool> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        public override void ExecuteRequest(IBluetoothConnectedRequestAgent agent)
        {
            try
            {
	            Action<bool> callback = (isConnected) =>
	            {
					// The lambda parameter shadows the field, so "this." is needed for the result
					// to reach CompleteRequest.
					this.isConnected = isConnected;
					this.OnRequestExecuted();
	            };

	            agent.IsBluetoothConnected(OwningView, callback);
            }
            catch(Exception e)
            {
                // Only exceptions thrown while the agent call itself runs are caught and
                // rewrapped; failures reported later fall outside this block.
                throw new Exception("Error while checking for bluetooth connect status", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(isConnected);
	        }
        }
    }
}
