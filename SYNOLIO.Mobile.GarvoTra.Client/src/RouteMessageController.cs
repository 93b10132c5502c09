/*
 * Shows a single route message and, on send, broadcasts a request to post a copy of it; a message
 * that is not a RouteMessageEntity is dropped without any notice or error.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RouteMessageController : MessageController<IRouteMessageView>
    {
        public RouteMessageController(IBroadcastController controller, IToaster toaster) : base(controller, toaster)
        {
        }

        protected override void SendMessage(IMessage message)
        {
            if (message is RouteMessageEntity routeMessage)
            {
                BroadcastController.BroadcastMessage(new PostCopyEntityMessage<RouteMessageEntity>(routeMessage, null));
            }
        }
    }
}
