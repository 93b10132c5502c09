using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Inbound handler for route entities that keeps values captured on the device when the server
    /// sends a fresh copy of a route, matched by RouteId.
    /// </summary>
    public class CollectionRouteInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : RouteEntity, new()
    {
        public CollectionRouteInboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, IStringEncryptor encryptor) : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        {
        }

        /// <summary>
        /// Both pull overloads pass the server result through PersistLocalOnlyProperties, so a
        /// refresh with or without parameters keeps the device values.
        /// </summary>
        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            // This should never happen as the ApplicationManager.Instance.LoggedInVehicle would have been logged in for sync to occur.
            // This happens when a vehicle has only route plans and no routes from the previous day. So on actualisation service will 400 as the vehicleid param is missing.
            // The requestParams will cause actualise to return a list of offline plans.
            if (requestParams is null && ApplicationManager.Instance?.LoggedInVehicle?.VehicleId > 0)
                requestParams = CollectionRouteHandlerParamHelper.PrepareVehicleInboundParams(ApplicationManager.Instance.LoggedInVehicle.VehicleId);

            var newEntities = base.PullInboundEntities(requestParams);
            return PersistLocalOnlyProperties(newEntities);
        }

        /// <summary>
        /// This method is present because the logic that uses LocalDataManager is buggy. I need to incorporate the new
        /// change only into one page. If I made the LocalDataManager change, it would impact other pages.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            /* When a route data is pulled from the server, it should set the fields that are locally populated like
             * HistoricalVisitRecords. The inbound collection handler doesn't do that. Instead, it will create new
             * route objects to store in the LocalDataManager. This will override previous routes, where local only
             * properties was stored in the LocalDataManager. In the new implementation, the new route object is just
             * updated with the next fields, if any other fields is added then it should included too.
             */
            Broadcast(new GetAllEntitiesMessage<CollectionRouteEntity>(existingRoutes =>
            {
                if (existingRoutes != null)
                {
                    if (newEntities != null)
                    {
                        foreach (var newItem in newEntities)
                        {
                            // Routes are matched only by RouteId; a new route with no stored
                            // counterpart keeps the server values untouched, and if RouteIds
                            // repeat the first stored match wins.
                            var existingItem = existingRoutes.FirstOrDefault(r => r.RouteId == newItem.RouteId);
                            if (existingItem != null)
                            {
                                // These fields are filled on the device and would be lost when the
                                // new route object replaces the stored one, so they are copied
                                // across before returning.
                                newItem.HistoricalVisitRecords = existingItem.HistoricalVisitRecords;
                                newItem.HideTipLocationMapMarkers = existingItem.HideTipLocationMapMarkers;
                                newItem.GPSRecalculateRanges = existingItem.GPSRecalculateRanges;
                                newItem.StartRouteTime = existingItem.StartRouteTime;
                                newItem.RejectedReasonId = existingItem.RejectedReasonId;
                                newItem.DisposalRequirementLevel = existingItem.DisposalRequirementLevel;
                                newItem.IsFirstSyncInProgress = existingItem.IsFirstSyncInProgress;
                                newItem.IsFirstSyncComplete = existingItem.IsFirstSyncComplete;
                                // Group progress is carried over per WorkItemId; groups that are
                                // new from the server, or a stored route with no groups, leave
                                // IsStarted and IsComplete as sent.
                                if (newItem.RouteGroups != null)
                                {
                                    newItem.RouteGroups.ForEach(group =>
                                    {
                                        var old = existingItem.RouteGroups?.FirstOrDefault(p => p.WorkItemId == group.WorkItemId);
                                        if (old is not null)
                                        {
                                            group.IsStarted = old.IsStarted;
                                            group.IsComplete = old.IsComplete;
                                        }
                                    });
                                }
                                // Cleared on every route that matched a stored one, so it is not
                                // taken from either the server copy or the stored copy.
                                newItem.TotalItemCount = null;
                            }
                        }
                    }
                }
            }));
            // The same list instance is returned, updated in place by the callback, whether or not
            // any stored routes were found.
            return newEntities;
        }

    }
}
