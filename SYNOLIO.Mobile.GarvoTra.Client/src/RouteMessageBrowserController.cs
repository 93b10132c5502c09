/*
 * Lists, opens and sends the messages of one route by broadcasting request messages through the
 * shared broadcast controller. Fetching asks for every RouteMessageEntity and keeps only those for
 * this route, opening shows RouteMessageController with the message, and sending posts a copy.
 * RouteId should be set before messages are fetched or a new one is opened.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.View;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Controller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client
{
    public class RouteMessageBrowserController : MessageBrowserController<IRouteMessageBrowserView>
    {
        public int RouteId { get; set; }

        public RouteMessageBrowserController(IBroadcastController controller, IToaster toaster) : base(controller, toaster)
        {
        }

        protected override void GetMessages(Action<IList<IMessage>> callback)
        {
            // Without a callback no request is broadcast at all.
            if (callback != null)
            {
                BroadcastController.BroadcastMessage(new GetAllEntitiesMessage<RouteMessageEntity>(routeMessages =>
                {
                    // Filtering runs here after all entities arrive: with RouteId 5, entities for
                    // routes 3 and 5 yield only the route 5 ones.
                    var filteredMessages = routeMessages.Where(sm => sm.RouteId == RouteId).Cast<IMessage>().ToList();

                    callback(filteredMessages);
                }));
            }
        }

        protected override void OpenMessage(IMessage message, bool isNew)
        {
            // A null message is replaced only when isNew is true; otherwise null is passed on
            // unchanged.
            if (message == null && isNew)
            {
                message = new RouteMessageEntity
                {
                    MessageDirection = MessageDirectionEnum.Incoming,
                    RouteId = RouteId,
                    GUID = Guid.NewGuid()
                };
            }

            var parameters = new Dictionary<string, object>
            {
                { "IsNew", isNew },
                { "Message", message }
            };

            BroadcastController.BroadcastMessage(new ShowControllerMessage<RouteMessageController>(this, parameters));
        }

        protected override void SendMessage(IMessage message)
        {
            // Any IMessage that is not a RouteMessageEntity is silently ignored.
            if (message is RouteMessageEntity routeMessage)
            {
                BroadcastController.BroadcastMessage(new PostCopyEntityMessage<RouteMessageEntity>(routeMessage, null));
            }
        }
    }
}
