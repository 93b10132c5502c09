/*
 * Checks through an agent whether Wi-Fi is enabled and forwards the agent's answer to the caller's
 * callback when the request is completed.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public class WifiEnabledRequest : Request<IWifiEnabledRequestAgent>
    {
	    private readonly Action<bool> callback;

        /// <summary>
        /// Set by the agent's callback in ExecuteRequest and read by CompleteRequest; false before
        /// the agent answers.
        /// </summary>
        private bool isEnabled;

        public WifiEnabledRequest(IBroadcastController broadcastController, IController owner, Action<bool> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        public override void ExecuteRequest(IWifiEnabledRequestAgent agent)
        {
            try
            {
	            Action<bool> callback = (isEnabled) =>
	            {
		            this.isEnabled = isEnabled;
		            this.OnRequestExecuted();
	            };

	            agent.IsWifiEnabled(OwningView, callback);
            }
            catch(Exception e)
            {
                // Synchronous agent failures are rethrown wrapped, keeping the original as the
                // inner exception.
                throw new Exception("Error while checking for wifi enabled status", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(isEnabled);
	        }
        }
    }
}
