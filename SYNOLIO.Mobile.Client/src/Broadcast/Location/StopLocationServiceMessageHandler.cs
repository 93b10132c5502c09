/*
 * Places a StopLocationServiceRequest with the owner, the LocationServiceStopped callback and the
 * BroadcastController; the callback is null when the message was built with only an owner.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class StopLocationServiceMessageHandler : BroadcastMessageHandler<StopLocationServiceMessage>
    {
        private readonly IRequestManager requestManager;

        public StopLocationServiceMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(StopLocationServiceMessage message)
        {
            requestManager.PlaceRequest<IStopLocationServiceRequestAgent>(new StopLocationServiceRequest(BroadcastController, message.Owner, message.LocationServiceStopped));
        }
    }
}
