/*
 * Asks an agent to turn Bluetooth on. The enabled state the agent reports is stored and passed to
 * an optional caller callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Bluetooth
{
    public class EnableBluetoothRequest : Request<IEnableBluetoothRequestAgent>
    {
	    private readonly Action<bool> callback;
	    /// <summary>
	    /// Holds the state the agent reports, not whether this request succeeded; it is false until
	    /// the agent answers.
	    /// </summary>
	    private bool isBluetoothEnabled;

        public EnableBluetoothRequest(IBroadcastController broadcastController, IController owner, Action<bool> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        /// <summary>
        /// Callback-free form: the request still runs and signals OnRequestExecuted, but nothing
        /// receives the state.
        /// </summary>
        public EnableBluetoothRequest(IBroadcastController broadcastController, IController owner)
			: this(broadcastController, owner, null)
        {
        }

        public override void ExecuteRequest(IEnableBluetoothRequestAgent agent)
        {
            try
            {
	            Action<bool> callback = (isEnabled) =>
	            {
					isBluetoothEnabled = isEnabled;
					OnRequestExecuted();
	            };

	            agent.EnableBluetooth(OwningView, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Error while attempting to enable bluetooth", e);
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
