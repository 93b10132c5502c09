/*
 * Asks the platform agent to show a location on a map, as described by NavigationRequestOptions.
 * The caller's callback is given to the agent and is also invoked by CompleteRequest. This class
 * never raises RequestExecuted itself, so CompleteRequest runs only if something else does.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using SYNOLIO.Mobile.Entity.Mapping;

namespace SYNOLIO.Mobile.Client.Request.Map
{
    public class LocationViewRequest : Request<ILocationViewRequestAgent>
    {
        private readonly Action callback;
        private readonly NavigationRequestOptions options;

        public LocationViewRequest(IBroadcastController broadcastController, NavigationRequestOptions options, IController owner, Action callback) : base(broadcastController, owner)
        {
            this.callback = callback;
            this.options = options;
        }

        public override void ExecuteRequest(ILocationViewRequestAgent agent)
        {
            try
            {
                agent.RequestLocationView(this.OwningView, options, this.callback);
            }
            catch (MapsException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Exception("Could not execute location view request.", ex);
            }
        }

        public override void CompleteRequest()
        {
            // The callback is optional; null simply skips it.
            callback?.Invoke();
        }
    }
}
