/*
 * Inbound WCF handler for routes that can narrow pulls to one route and keeps device-only route
 * fields across refreshes. Both pull overloads send their results through
 * PersistLocalOnlyProperties. That method asks for all stored routes by broadcast and copies the
 * historical visit records and the odometer capture requirement level onto new routes with the
 * same RouteId.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class RouteInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : RouteEntity, new()
    {
        private readonly int? _routeId;

        public RouteInboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, IStringEncryptor encryptor, int? routeId) 
            : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        {
            _routeId = routeId;
        }

        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            object @params = requestParams;
            // A null or non-positive route Id makes this comparison false, so the caller's
            // parameters pass through, even null ones. For example, route Id 7 with null
            // parameters builds parameters for vehicle 0 and route 7.
            if (requestParams == null && _routeId > 0)
                @params = CollectionRouteHandlerParamHelper.PrepareVehicleInboundParams(0, _routeId);

            var newEntities = base.PullInboundEntities(@params);
            return PersistLocalOnlyProperties(newEntities);
        }

        IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            Broadcast(new GetAllEntitiesMessage<RouteEntity>(existingRoutes =>
            {
                if (existingRoutes != null && newEntities != null)
                {
                    foreach (var newItem in newEntities)
                    {
                        // Matches on RouteId, not the entity Id. A new route with no stored match
                        // keeps its downloaded values.
                        var existingRoute = existingRoutes.FirstOrDefault(r => r.RouteId == newItem.RouteId);

                        // restore local only properties so they don't get overriden when refreshing the routes and inner items
                        if (existingRoute != null)
                        {
                            newItem.HistoricalVisitRecords = existingRoute.HistoricalVisitRecords;
                            newItem.OdometerCaptureRequirementLevel = existingRoute.OdometerCaptureRequirementLevel;
                        }
                    }
                }
            }));

            // This is the same list the callback edits, so the restored values land on these
            // instances whenever the callback runs.
            return newEntities;
        }
    }

}
