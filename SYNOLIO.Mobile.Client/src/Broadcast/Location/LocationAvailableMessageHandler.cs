/*
 * Handles only the non-generic LocationAvailableMessage. It places a LocationAvailableRequest
 * under the availability agent interface, built from the owner, the two-argument callback and the
 * BroadcastController.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class LocationAvailableMessageHandler : BroadcastMessageHandler<LocationAvailableMessage>
    {
        private readonly IRequestManager requestManager;

        public LocationAvailableMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(LocationAvailableMessage message)
        {
            requestManager.PlaceRequest<ILocationAvailableRequestAgent>(new LocationAvailableRequest(BroadcastController, message.Owner, message.Callback));
        }
    }
}
