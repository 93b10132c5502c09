/*
 * Wraps the message's owner and IsRunningDetermined callback in an IsLocationServiceRunningRequest
 * with the BroadcastController and places it with the request manager; the boolean answer arrives
 * through the callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class IsLocationServiceRunningMessageHandler : BroadcastMessageHandler<IsLocationServiceRunningMessage>
    {
        private readonly IRequestManager requestManager;

        public IsLocationServiceRunningMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(IsLocationServiceRunningMessage message)
        {
            requestManager.PlaceRequest<IIsLocationServiceRunningRequestAgent>(new IsLocationServiceRunningRequest(BroadcastController, message.Owner, message.IsRunningDetermined));
        }
    }
}
