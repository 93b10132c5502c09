/*
 * Checks through an agent whether Bluetooth is enabled. The agent's answer is stored and then
 * handed to the caller's callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class BluetoothEnabledRequest : Request<IBluetoothEnabledRequestAgent>
    {
	    private readonly Action<bool> callback;
		private bool isBluetoothEnabled;

        public BluetoothEnabledRequest(IBroadcastController broadcastController, IController owner, Action<bool> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        /// <summary>
        /// Without a callback, the check still runs and OnRequestExecuted is still signalled, but
        /// CompleteRequest delivers the result to no one.
        /// </summary>
        public BluetoothEnabledRequest(IBroadcastController broadcastController, IController owner)
			: this(broadcastController, owner, null)
        {
        }

        public override void ExecuteRequest(IBluetoothEnabledRequestAgent agent)
        {
            try
            {
	            // Shadows the callback field. This wrapper is what the agent calls, and it records
	            // the answer before signalling OnRequestExecuted.
	            Action<bool> callback = (isEnabled) =>
	            {
					isBluetoothEnabled = isEnabled;
					OnRequestExecuted();
	            };

	            agent.IsBluetoothEnabled(OwningView, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Error while checking bluetooth enabled status", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(isBluetoothEnabled);
	        }
        }
    }
}
