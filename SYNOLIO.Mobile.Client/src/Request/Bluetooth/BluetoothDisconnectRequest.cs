/*
 * Disconnects Bluetooth through an agent and reports whether it worked. The agent's success flag
 * is stored when its callback fires, and CompleteRequest passes it on to the caller's callback, if
 * any.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class BluetoothDisconnectRequest : Request<IBluetoothDisconnectRequestAgent>
    {
	    private readonly Action<bool> callback;
	    /// <summary>
	    /// Stays false until the agent's callback stores its answer.
	    /// </summary>
	    private bool success;

        public BluetoothDisconnectRequest(IBroadcastController broadcastController, IController owner, Action<bool> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        public override void ExecuteRequest(IBluetoothDisconnectRequestAgent agent)
        {
            try
            {
	            Action<bool> callback = (success) =>
	            {
		            // "this." separates the field from the lambda parameter of the same name.
		            this.success = success;
		            OnRequestExecuted();
	            };

                agent.BluetoothDisconnect(OwningView, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Error while attempting bluetooth disconnect", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(success);
	        }
        }
    }
}
