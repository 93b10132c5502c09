/*
 * Asks an agent whether location is available. The agent answers with a TestResultEnum and an
 * information string, which are stored and passed to the caller's callback in CompleteRequest.
 * Failures of the agent call are broadcast, not thrown.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity;
using System;
using TestResultEnum = SYNOLIO.Mobile.Entity.TestResultEnum;

namespace SYNOLIO.Mobile.Client.Request.Location
{
    public class LocationAvailableRequest : Request<ILocationAvailableRequestAgent>
    {
	    private readonly Action<TestResultEnum, string> callback;

	    /// <summary>
	    /// Holds the agent's TestResultEnum result; before the agent answers, it is the enum's zero
	    /// value.
	    /// </summary>
	    private TestResultEnum isConnected;
		private string resultInfo;

        public LocationAvailableRequest(IBroadcastController broadcastController, IController owner, Action<TestResultEnum, string> callback) : base(broadcastController, owner)
        {
	        this.callback = callback;
        }

        public override void ExecuteRequest(ILocationAvailableRequestAgent agent)
        {
            try
            {
	            Action<TestResultEnum, string> callback = (isConnected, resultInfo) =>
				{
					this.isConnected = isConnected;
					this.resultInfo = resultInfo;
                    OnRequestExecuted();
                };

                agent.IsLocationAvailable(OwningView, callback);
            }
            catch (Exception e)
            {
	            // The exception goes out through the base class's Broadcast as a
	            // NotificationMessage and is not rethrown.
	            Broadcast(new NotificationMessage(e, "ExecuteRequest"));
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
