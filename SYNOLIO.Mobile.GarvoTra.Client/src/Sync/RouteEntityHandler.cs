/*
 * Two-way WCF handler for routes. It pulls through a RouteInboundEntityHandler bound to an
 * optional route Id, and when a route is completed it also deletes that route's local messages and
 * exclusions. Both deletions query the route's children by broadcast and delete each returned
 * child with a further broadcast.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class RouteEntityHandler : StatusAwareTwoWayWcfEntityHandler<RouteEntity>
    {
        /// <summary>
        /// The route Id goes only to the inbound handler, where it narrows pulls that are made
        /// without explicit parameters.
        /// </summary>
        public RouteEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, int? routeId = null)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, sendSeparately, stringEncrypter, new RouteInboundEntityHandler<RouteEntity>(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, routeId))
        {
        }

        public override void Complete(RouteEntity item)
        {
            // The base completion runs first, and the child deletions are broadcast after it.
            base.Complete(item);

            RemoveMessages(item);
            RemoveExclusions(item);
        }

        protected void RemoveMessages(RouteEntity route)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteMessageEntity>(route, messages =>
            {
                foreach (var message in messages)
                    Broadcast(new DeleteEntityMessage<RouteMessageEntity>(message));
            }));
        }

        protected void RemoveExclusions(RouteEntity route)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteExclusionEntity>(route, exclusions =>
            {
                // A null exclusion result ends the callback without deleting anything.
                if (exclusions == null)
                    return;

                foreach (var exclusion in exclusions)
                    Broadcast(new DeleteEntityMessage<RouteExclusionEntity>(exclusion));
            }));
        }
    }
}
