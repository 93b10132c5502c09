/*
 * Forwards a GetCurrentLocationMessage to the request manager as a GetCurrentLocationRequest,
 * copying the owner, wait flag and callback and adding the BroadcastController. The location
 * arrives later through the callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class GetCurrentLocationMessageHandler : BroadcastMessageHandler<GetCurrentLocationMessage>
    {
        private readonly IRequestManager requestManager;

        public GetCurrentLocationMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(GetCurrentLocationMessage message)
        {
            requestManager.PlaceRequest<IGetCurrentLocationRequestAgent>(new GetCurrentLocationRequest(BroadcastController, message.Owner, message.WaitForValidLocation, message.LocationDetermined));
        }
    }
}
