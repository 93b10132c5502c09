/*
 * Starts the location service through an agent, passing checkLocationMilliseconds. Whether it
 * started is reported to an optional callback in CompleteRequest.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class StartLocationServiceRequest : Request<IStartLocationServiceRequestAgent>
    {
		/// <summary>
		/// Handed to the agent unchanged; this class neither validates nor uses the value itself.
		/// </summary>
		private readonly int checkLocationMilliseconds;
		private readonly Action<bool> locationServiceStartedCallback;
	    private bool isLocationServiceStarted;

		public StartLocationServiceRequest(IBroadcastController broadcastController, IController owner, int checkLocationMilliseconds, Action<bool> locationServiceStartedCallback): base(broadcastController, owner)
        {
			this.checkLocationMilliseconds = checkLocationMilliseconds;
			this.locationServiceStartedCallback = locationServiceStartedCallback;
        }

	    /// <summary>
	    /// Callback-free form: the service is still started and OnRequestExecuted still signalled,
	    /// but the started flag is not reported.
	    /// </summary>
	    public StartLocationServiceRequest(IBroadcastController broadcastController, IController owner, int checkLocationMilliseconds)
			: this(broadcastController, owner, checkLocationMilliseconds, null)
	    {
	    }
	    
        public override void ExecuteRequest(IStartLocationServiceRequestAgent agent)
        {
            try
            {
	            // Stores the agent's flag before signalling OnRequestExecuted; the flag stays
	            // false if the agent never calls back.
	            Action<bool> callback = (isStarted) =>
	            {
		            isLocationServiceStarted = isStarted;
		            OnRequestExecuted();
	            };

	            agent.StartLocationService(OwningView, checkLocationMilliseconds, callback);
            }
            catch (Exception e)
            {
                throw new Exception("Could not start location service.", e);
            }
        }

        public override void CompleteRequest()
        {
	        if(locationServiceStartedCallback != null)
	        {
		        locationServiceStartedCallback(isLocationServiceStarted);
	        }
        }
    }
}
