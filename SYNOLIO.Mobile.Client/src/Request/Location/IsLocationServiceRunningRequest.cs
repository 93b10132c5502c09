/*
 * Asks an agent whether the location service is running and passes the answer to a required
 * callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class IsLocationServiceRunningRequest : Request<IIsLocationServiceRunningRequestAgent>
    {
        private readonly Action<bool> isLocationServiceRunningCallback;
        /// <summary>
        /// False until the agent's callback stores its answer.
        /// </summary>
        private bool isRunning;

        public IsLocationServiceRunningRequest(IBroadcastController broadcastController, IController owner, Action<bool> isLocationServiceRunningCallback): base(broadcastController, owner)
        {
	        // A null callback is rejected with InitialisationException before anything is stored.
	        if (isLocationServiceRunningCallback == null)
	        {
		        throw new InitialisationException("isLocationServiceRunningCallback must not be null.");
	        }

            this.isLocationServiceRunningCallback = isLocationServiceRunningCallback;
        }

        public override void ExecuteRequest(IIsLocationServiceRunningRequestAgent agent)
        {
            try
            {
	            // The answer is stored before OnRequestExecuted is called, so anything that call
	            // triggers already sees it.
	            Action<bool> callback = (isRunning) =>
				{
					this.isRunning = isRunning;
					OnRequestExecuted();
				};

	            agent.IsLocationServiceRunning(OwningView, callback);
            }
            catch(Exception e)
            {
                // Synchronous agent failures are rethrown wrapped in this message, keeping the
                // original as the inner exception.
                throw new Exception("Could not determine if location service is running.", e);
            }
        }

        public override void CompleteRequest()
        {
	        if (isLocationServiceRunningCallback != null)
	        {
		        isLocationServiceRunningCallback(isRunning);
	        }
        }
    }
}
