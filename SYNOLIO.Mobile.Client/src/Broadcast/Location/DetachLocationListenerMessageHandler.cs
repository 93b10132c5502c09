/*
 * Wraps a DetachLocationListenerMessage in a DetachLocationListenerRequest and places it under the
 * detach agent interface, passing the BroadcastController; the handler does not mark the message
 * handled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class DetachLocationListenerMessageHandler : BroadcastMessageHandler<DetachLocationListenerMessage>
    {
        private readonly IRequestManager requestManager;

        public DetachLocationListenerMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(DetachLocationListenerMessage message)
        {
            requestManager.PlaceRequest<IDetachLocationListenerRequestAgent>(new DetachLocationListenerRequest(BroadcastController, message.Owner, message.OnLocationChanged, message.OnDetached));
        }
    }
}
