/*
 * Sends a LocationViewMessage on as a LocationViewRequest, placed under the location view agent
 * interface. The request is built from the message's navigation options, owner and fulfilment
 * callback, plus the BroadcastController.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Map;

namespace SYNOLIO.Mobile.Client.Broadcast.Map
{
    public class LocationViewMessageHandler : BroadcastMessageHandler<LocationViewMessage>
    {
        private readonly IRequestManager requestManager;

        public LocationViewMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(LocationViewMessage message)
        {
            // Either branch places a request built from the same four values; OwnerType and
            // OwnerId are not among them.
            if (message.OwnerType != null)
            {
                requestManager.PlaceRequest<ILocationViewRequestAgent>(new LocationViewRequest(BroadcastController, message.NavigationRequestOptions, message.Owner, message.RequestFulfilled));
            }
            else
            {
                requestManager.PlaceRequest<ILocationViewRequestAgent>(new LocationViewRequest(BroadcastController, message.NavigationRequestOptions, message.Owner, message.RequestFulfilled));
            }
        }
    }
}
