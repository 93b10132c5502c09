/*
 * Places a StartLocationServiceRequest with the request manager, carrying the owner, the
 * CheckLocationMilliseconds value, the LocationServiceStarted callback and the
 * BroadcastController. A null callback from the short message constructor is passed through as is.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class StartLocationServiceMessageHandler : BroadcastMessageHandler<StartLocationServiceMessage>
    {
        private readonly IRequestManager requestManager;

        public StartLocationServiceMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(StartLocationServiceMessage message)
        {
            requestManager.PlaceRequest<IStartLocationServiceRequestAgent>(new StartLocationServiceRequest(BroadcastController, message.Owner, message.CheckLocationMilliseconds, message.LocationServiceStarted));
        }
    }
}
