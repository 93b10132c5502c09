/*
 * Turns an AttachLocationListenerMessage into an AttachLocationListenerRequest and places it with
 * the request manager under the attach agent interface, passing along this handler's
 * BroadcastController. Results reach the caller only through the message's callbacks.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Location;

namespace SYNOLIO.Mobile.Client.Broadcast.Location
{
    public class AttachLocationListenerMessageHandler : BroadcastMessageHandler<AttachLocationListenerMessage>
    {
        private readonly IRequestManager requestManager;

        public AttachLocationListenerMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }


        public override void HandleBroadcastMessage(AttachLocationListenerMessage message)
        {
            requestManager.PlaceRequest<IAttachLocationListenerRequestAgent>(new AttachLocationListenerRequest(BroadcastController, message.Owner, message.OnlyCallbackValidLocations, message.OnLocationChanged, message.OnAttached));
        }
    }
}
