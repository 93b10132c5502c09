/*
 * Stops the location service through an agent and passes the agent's stopped flag to an optional
 * callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class StopLocationServiceRequest : Request<IStopLocationServiceRequestAgent>
    {
        private readonly Action<bool> locationServiceStoppedCallback;
        /// <summary>
        /// False until the agent reports, so a false value alone does not show whether the agent
        /// has answered.
        /// </summary>
        private bool isLocationServiceStopped;

        public StopLocationServiceRequest(IBroadcastController broadcastController, IController owner, Action<bool> locationServiceStoppedCallback): base(broadcastController, owner)
        {
            this.locationServiceStoppedCallback = locationServiceStoppedCallback;
        }

	    /// <summary>
	    /// Without a callback, the stop still runs; only the result report is skipped.
	    /// </summary>
	    public StopLocationServiceRequest(IBroadcastController broadcastController, IController owner)
			: this(broadcastController, owner, null)
	    {
	    }

        public override void ExecuteRequest(IStopLocationServiceRequestAgent agent)
        {
            try
            {
                Action<bool> callback = (isStopped) =>
                {
                    isLocationServiceStopped = isStopped;
                    OnRequestExecuted();
                };

                agent.StopLocationService(OwningView, callback);
            }
            catch (Exception e)
            {
                // Only exceptions raised while the agent call runs are caught. They are rethrown
                // with this message and the original as the inner exception.
                throw new Exception("Could not stop location service.", e);
            }
        }

        public override void CompleteRequest()
        {
            if (locationServiceStoppedCallback != null)
            {
                locationServiceStoppedCallback(isLocationServiceStopped);
            }
        }
    }
}
