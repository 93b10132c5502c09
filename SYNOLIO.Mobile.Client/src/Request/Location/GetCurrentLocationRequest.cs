/*
 * Gets the current location through an agent and delivers it to a required callback. It does not
 * throw on failure. Exceptions in either step are broadcast as a NotificationMessage naming the
 * step, ExecuteRequest or CompleteRequest, and then go no further.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class GetCurrentLocationRequest : Request<IGetCurrentLocationRequestAgent>
    {
        /// <summary>
        /// Null until the agent's callback stores a value.
        /// </summary>
        private Location location;
	    private readonly bool waitForValidLocation;
        private readonly Action<Location> locationRequestCallback;

        /// <summary>
        /// Leaves waitForValidLocation false; the second constructor lets the caller set it. Both
        /// constructors reject a null callback with InitialisationException.
        /// </summary>
        public GetCurrentLocationRequest(IBroadcastController broadcastController, IController owner, Action<Location> locationRequestCallback): base(broadcastController, owner)
        {
            this.locationRequestCallback = locationRequestCallback;
	        this.waitForValidLocation = false;

            if (this.locationRequestCallback == null)
            {
                throw new InitialisationException("locationRequestCallback must not be null.");
            }
        }

	    public GetCurrentLocationRequest(IBroadcastController broadcastController, IController owner, bool waitForValidLocation, Action<Location> locationRequestCallback)
		    : base(broadcastController, owner)
	    {
		    this.locationRequestCallback = locationRequestCallback;
			this.waitForValidLocation = waitForValidLocation;

		    if (this.locationRequestCallback == null)
		    {
			    throw new InitialisationException("locationRequestCallback must not be null.");
		    }
	    }

        public override void ExecuteRequest(IGetCurrentLocationRequestAgent agent)
        {
            try
            {
				Action<Location> callback = (loc) =>
				{
					location = loc;
                    OnRequestExecuted();
				};

	            agent.GetCurrentLocation(OwningView, waitForValidLocation, callback);
			}
			catch (Exception e)
			{
				// A throw from the agent call is reported and not rethrown, so the caller of
				// ExecuteRequest sees no exception.
				BroadcastController.BroadcastMessage(new NotificationMessage(e, "ExecuteRequest"));
			}
        }

        public override void CompleteRequest()
        {
			// An exception from the caller's callback is caught too, so it is reported instead of
			// propagated.
			try
			{
				locationRequestCallback(location);
			}
			catch (Exception e)
			{
				BroadcastController.BroadcastMessage(new NotificationMessage(e, "CompleteRequest"));
			}
        }
    }
}
