/*
 * Checks through an agent whether Wi-Fi is connected. The agent reports a flag and an information
 * string; both are stored, then passed together to the caller's callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Connectivity
{
    public class WifiConnectedRequest : Request<IWifiConnectedRequestAgent>
    {
	    private readonly Action<bool, string> callback;

        private bool isConnected;
        /// <summary>
        /// Text supplied by the agent alongside the flag; null until the agent answers.
        /// </summary>
        private string resultInfo;

        public WifiConnectedRequest(IBroadcastController broadcastController, IController owner, Action<bool, string> callback)
			: base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        public override void ExecuteRequest(IWifiConnectedRequestAgent agent)
        {
            try
            {
	            // Both lambda parameters shadow fields, so "this." is needed on each assignment.
	            Action<bool, string> callback = (isConnected, resultInfo) =>
	            {
					this.isConnected = isConnected;
		            this.resultInfo = resultInfo;
					OnRequestExecuted();
	            };

	            agent.IsWifiConnected(OwningView, callback);
            }
            catch(Exception e)
            {
                throw new Exception("Error while checking for wifi connect status", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(callback != null)
	        {
		        callback(isConnected, resultInfo);
	        }
        }
    }
}
