/*
 * Handles two-way sync of a collection route together with its visit and job children. Child sync
 * goes to the two handlers passed in, and inbound route pulls go to a
 * CollectionRouteInboundEntityHandler built in the constructor. When a route is completed, the
 * base completion runs first. Then the route's messages and exclusions are looked up by the route
 * as parent, and each one is deleted through the broadcast controller.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class CollectionRouteHandler<ParentRouteType, ChildRouteVisitType, ChildRouteJobType>
        : ParentMultiChildStatusAwareTwoWayWcfEntityHandler<ParentRouteType, ChildRouteVisitType, ChildRouteJobType>
        where ParentRouteType : CollectionRouteEntity, new()
        where ChildRouteVisitType : RouteVisitEntity, new()
        where ChildRouteJobType : RouteJobEntity, new()
    {
        public CollectionRouteHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, bool sendSeparately, IStringEncryptor stringEncrypter, StatusAwareTwoWayWcfEntityHandler<ChildRouteVisitType> routeVisitHandler, StatusAwareTwoWayWcfEntityHandler<ChildRouteJobType> routeJobHandler, string username) : base(broadcastController,
            dataManager, serverAddress,
            deviceName, applicationVersion, authToken,
            sendSeparately, stringEncrypter,
            routeVisitHandler, routeJobHandler,
            new CollectionRouteInboundEntityHandler<ParentRouteType>(broadcastController,
                dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter))
        {
            // Inbound parameters are left null; when a null value reaches
            // CollectionRouteInboundEntityHandler.PullInboundEntities(object), that method builds
            // vehicle search parameters from the logged-in vehicle if its id is positive.
            this.InboundRequestParameters = null;
        }

        public override void Complete(ParentRouteType item)
        {
            base.Complete(item);
            // Each removal sends a query keyed on the completed route and issues one delete per
            // returned entity from inside the query callback.
            RemoveMessages(item);
            RemoveExclusions(item);
        }

        protected void RemoveMessages(CollectionRouteEntity route)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteMessageEntity>(route, (messages) =>
            {
                foreach(var message in messages)
                {
                    Broadcast(new DeleteEntityMessage<RouteMessageEntity>(message, false));
                }
            }, null));
        }

        protected void RemoveExclusions(ParentRouteType route)
        {
            Broadcast(new GetEntitiesByParentTemplateMessage<RouteExclusionEntity>(route, (exclusions) =>
            {
                // A null result means there is nothing to delete, so return before iterating.
                if(exclusions == null)
                {
                    return;
                }
                foreach (var exclusion in exclusions)
                {
                    Broadcast(new DeleteEntityMessage<RouteExclusionEntity>(exclusion, false));
                }
            }, null));
        }
    }
}
