using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;
using System.Linq;
using System.Collections.Generic;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Handles inbound route visits and layers device-recorded state onto each downloaded item
    /// before it is returned.
    /// </summary>
    public class RouteVisitInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : RouteVisitEntity, new()
    {
        public RouteVisitInboundEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager localDataManager,
            string webServiceUrl,
            string device,
            string appVersion,
            AuthenticationToken authToken,
            IStringEncryptor encryptor)
            : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, isResendOnPingCompleteSupported: true)
        {
        }

        /// <summary>
        /// A configured timeout below 1 falls back to -1. For example, 0 gives -1, and 30 stays 30.
        /// </summary>
        protected override int EntityDownloadTimeout => ApplicationManager
            .Instance
            .GetConfiguration()
            .RouteEntityDownloadTimeout >= 1 ?
            ApplicationManager
            .Instance
            .GetConfiguration()
            .RouteEntityDownloadTimeout : -1;

        /// <summary>
        /// Both pull paths run the same merge, so any new pull override should call
        /// PersistLocalOnlyProperties too.
        /// </summary>
        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            var newEntities = base.PullInboundEntities(requestParams);
            return PersistLocalOnlyProperties(newEntities);
        }

        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            // The merge runs inside the callback of a non-blocking request for the stored route
            // visits, and it changes the same item objects that are returned at the end.
            this.Broadcast(new GetAllEntitiesMessage<RouteVisitEntity>(EntityQueue.MainQueue,
                isBlocking: false,
                callbackAction: existingRouteItems =>
                {
                    // If either list is null, nothing is merged and the server items are returned
                    // as downloaded.
                    if (existingRouteItems != null
                        && newEntities != null)
                    {
                        foreach (var newItem in newEntities)
                        {
                            // Items are matched by RouteVisitId only. When stored items share an
                            // id, the first one wins. New items with no stored match keep all
                            // server values.
                            var matchedExisitingItem = existingRouteItems.FirstOrDefault(rv => rv.RouteVisitId == newItem.RouteVisitId);

                            if (matchedExisitingItem != null)
                            {
                                // A stop that can no longer be worked keeps the site, address,
                                // location and service data already on the device in place of the
                                // server's. Actionable stops take these fields from the server.
                                if (!newItem.IsActionable)
                                {
                                    newItem.RouteVisitId = matchedExisitingItem.RouteVisitId;
                                    newItem.RouteId = matchedExisitingItem.RouteId;
                                    newItem.Position = matchedExisitingItem.Position;

                                    // Location
                                    newItem.Latitude = matchedExisitingItem.Latitude;
                                    newItem.Longitude = matchedExisitingItem.Longitude;

                                    // CustomerSite
                                    newItem.CustomerSiteId = matchedExisitingItem.CustomerSiteId;
                                    newItem.CustomerName = matchedExisitingItem.CustomerName;
                                    newItem.CustomerSiteName = matchedExisitingItem.CustomerSiteName;
                                    newItem.AddressLine1 = matchedExisitingItem.AddressLine1;
                                    newItem.AddressLine2 = matchedExisitingItem.AddressLine2;
                                    newItem.AddressLine3 = matchedExisitingItem.AddressLine3;
                                    newItem.AddressLine4 = matchedExisitingItem.AddressLine4;
                                    newItem.AddressLine5 = matchedExisitingItem.AddressLine5;
                                    newItem.AddressLine6 = matchedExisitingItem.AddressLine6;
                                    newItem.PostCode = matchedExisitingItem.PostCode;
                                    newItem.ContactName = matchedExisitingItem.ContactName;
                                    newItem.ContactPhone = matchedExisitingItem.ContactPhone;
                                    newItem.ContainerTypeId = matchedExisitingItem.ContainerTypeId;
                                    newItem.IsContainerBased = matchedExisitingItem.IsContainerBased;
                                    newItem.IsCallout = matchedExisitingItem.IsCallout;
                                    newItem.IsCalloutAccepted = false;

                                    // PlannedQuantity
                                    newItem.PlannedQuantity = matchedExisitingItem.PlannedQuantity;

                                    // ContainerType
                                    newItem.ContainerTypeDescription = matchedExisitingItem.ContainerTypeDescription;

                                    // Material
                                    newItem.MaterialDescription = matchedExisitingItem.MaterialDescription;

                                    // Service
                                    newItem.ServiceId = matchedExisitingItem.ServiceId;
                                }

                                // From here on, device-recorded fields are copied for every
                                // matched item, actionable or not, so driver work is never
                                // overwritten by a download.
                                newItem.AccessTimes = matchedExisitingItem.AccessTimes;
                                newItem.DriverNotes = matchedExisitingItem.DriverNotes;
                                newItem.DriverFeedback = matchedExisitingItem.DriverFeedback;
                                newItem.IsCalloutAccepted = matchedExisitingItem.IsCalloutAccepted;
                                newItem.IsComplete = matchedExisitingItem.IsComplete;
                                newItem.IsUnservicedOnComplete = matchedExisitingItem.IsUnservicedOnComplete;

                                // The stored reject reason always wins. A differing server value
                                // is only logged, never applied.
                                var retainedRejectReasonId = matchedExisitingItem.RejectReasonId;
                                if (retainedRejectReasonId != newItem.RejectReasonId)
                                {
                                    this.Broadcast(new NotificationMessage($"Invalid RejectReasonId, RouteVisitId {newItem.RouteVisitId}, Status: {newItem.SendStatus}, NewRejectReasonId: {newItem.RejectReasonId}, OldRejectReasonId: {retainedRejectReasonId}", null));
                                }
                                // Assigned after the comparison so the log shows the server value
                                // that was discarded.
                                newItem.RejectReasonId = retainedRejectReasonId;

                                newItem.CompletedTimestamp = matchedExisitingItem.CompletedTimestamp;
                                newItem.ActionedInformation = matchedExisitingItem.ActionedInformation;
                                newItem.RouteVisitActionSource = matchedExisitingItem.RouteVisitActionSource;
                                newItem.RejectReasonDescription = matchedExisitingItem.RejectReasonDescription;
                                newItem.QueuedByDriverTimestamp = matchedExisitingItem.QueuedByDriverTimestamp;
                                newItem.MatchedLiftEvents = matchedExisitingItem.MatchedLiftEvents;
                                newItem.HasLiftEventsMatched = matchedExisitingItem.HasLiftEventsMatched;
                                newItem.AssociatedContainerIds = matchedExisitingItem.AssociatedContainerIds;
                                newItem.AssociatedContainers = matchedExisitingItem.AssociatedContainers;
                                newItem.VehicleId = matchedExisitingItem.VehicleId;
                                newItem.IsSignatureRequired = matchedExisitingItem.IsSignatureRequired;

                                // GPSMatching
                                newItem.DistanceToNeighbour = matchedExisitingItem.DistanceToNeighbour;
                                newItem.GPSMatchingRange = matchedExisitingItem.GPSMatchingRange;
                                newItem.GPSMatchingRangeStatus = matchedExisitingItem.GPSMatchingRangeStatus;

                                // Signature
                                newItem.Signature = matchedExisitingItem.Signature;
                                // This depends on QueuedByDriverTimestamp having just been copied
                                // from the stored item, so it must stay after that assignment. Any
                                // driver-queued stop is marked as resent after completion.
                                newItem.IsResentAfterCompletion = newItem.QueuedByDriverTimestamp.HasValue;

                                // Every matched item is logged, including whether the stored item
                                // had a signature captured or required.
                                this.Broadcast(new NotificationMessage($"#DriverActivity item updated, RouteVisitId: {matchedExisitingItem.RouteVisitId}",
                                    new Dictionary<string, string>
                                    {
                                        { "HasSignautre", matchedExisitingItem.IsSignatureCaptured.ToString() },
                                        { "IsSignatureRequired", matchedExisitingItem.IsSignatureRequired.ToString() },
                                        { "EntityId", matchedExisitingItem.GetId().ToString() },
                                        { "EntityType", typeof(RouteVisitEntity).Name }
                                    }));
                            }
                        }
                    }
                })
            );

            return newEntities;
        }
    }
}
