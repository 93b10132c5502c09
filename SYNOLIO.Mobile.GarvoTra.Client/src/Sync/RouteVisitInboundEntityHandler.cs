/*
 * Downloads route visit entities over the inbound WCF sync path and merges them with the route
 * visits already held on the device before handing them on. Both pull overloads call the base
 * download and then pass the result through PersistLocalOnlyProperties. That method asks the
 * broadcast controller for every stored RouteVisitEntity on the main queue and, in the callback,
 * copies state held on the device onto each downloaded item with the same RouteVisitId. Timeout
 * and resend behaviour are set through the base class.
 */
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
    /// Sync handler for any RouteVisitEntity type that can be built with a parameterless
    /// constructor; it adds merging of device-held fields onto the base download.
    /// </summary>
    public class RouteVisitInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : RouteVisitEntity, new()
    {
        /// <summary>
        /// Passes every argument straight to the base handler and turns on
        /// isResendOnPingCompleteSupported; the handler keeps no state of its own.
        /// </summary>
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
        /// Uses the configured RouteEntityDownloadTimeout only when it is 1 or more; any lower
        /// value becomes -1. A configured 45 gives 45, while 0 or -5 gives -1. The configuration is
        /// read twice, once for the test and once for the value.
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
        /// Same merge as the public overload, applied to a download made without request
        /// parameters.
        /// </summary>
        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }

        /// <summary>
        /// Downloads with the caller's parameters, then runs the merge on the result, so callers
        /// get the same merged list from both overloads.
        /// </summary>
        public override IList<T> PullInboundEntities(object requestParams)
        {
            var newEntities = base.PullInboundEntities(requestParams);
            return PersistLocalOnlyProperties(newEntities);
        }

        /// <summary>
        /// Returns the same list it was given, with matched items changed in place rather than
        /// replaced.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            // The request is sent with isBlocking set to false. The merge happens inside the
            // callback, so when it runs depends on how the controller handles non-blocking
            // messages.
            this.Broadcast(new GetAllEntitiesMessage<RouteVisitEntity>(EntityQueue.MainQueue,
                isBlocking: false,
                callbackAction: existingRouteItems =>
                {
                    // When either list is null, no merge happens and the downloaded items stay as
                    // they arrived.
                    if (existingRouteItems != null
                        && newEntities != null)
                    {
                        foreach (var newItem in newEntities)
                        {
                            // Matches on RouteVisitId alone and takes the first stored item if
                            // several share that id. Downloaded items with no stored match are
                            // left untouched.
                            var matchedExistingItem = existingRouteItems.FirstOrDefault(rv => rv.RouteVisitId == newItem.RouteVisitId);

                            if (matchedExistingItem != null)
                            {
                                // Only non-actionable items have their route, location, customer,
                                // container, quantity and service details replaced by the stored
                                // copy. Actionable items keep those details from the server.
                                if (!newItem.IsActionable)
                                {
                                    newItem.RouteVisitId = matchedExistingItem.RouteVisitId;
                                    newItem.RouteId = matchedExistingItem.RouteId;
                                    newItem.Position = matchedExistingItem.Position;

                                    // Location
                                    newItem.Latitude = matchedExistingItem.Latitude;
                                    newItem.Longitude = matchedExistingItem.Longitude;

                                    // CustomerSite
                                    newItem.CustomerSiteId = matchedExistingItem.CustomerSiteId;
                                    newItem.CustomerName = matchedExistingItem.CustomerName;
                                    newItem.CustomerSiteName = matchedExistingItem.CustomerSiteName;
                                    newItem.AddressLine1 = matchedExistingItem.AddressLine1;
                                    newItem.AddressLine2 = matchedExistingItem.AddressLine2;
                                    newItem.AddressLine3 = matchedExistingItem.AddressLine3;
                                    newItem.AddressLine4 = matchedExistingItem.AddressLine4;
                                    newItem.AddressLine5 = matchedExistingItem.AddressLine5;
                                    newItem.AddressLine6 = matchedExistingItem.AddressLine6;
                                    newItem.PostCode = matchedExistingItem.PostCode;
                                    newItem.ContactName = matchedExistingItem.ContactName;
                                    newItem.ContactPhone = matchedExistingItem.ContactPhone;
                                    newItem.ContainerTypeId = matchedExistingItem.ContainerTypeId;
                                    newItem.IsContainerBased = matchedExistingItem.IsContainerBased;
                                    newItem.IsCallout = matchedExistingItem.IsCallout;
                                    newItem.IsCalloutAccepted = false;

                                    // PlannedQuantity
                                    newItem.PlannedQuantity = matchedExistingItem.PlannedQuantity;

                                    // ContainerType
                                    newItem.ContainerTypeDescription = matchedExistingItem.ContainerTypeDescription;

                                    // Material
                                    newItem.MaterialDescription = matchedExistingItem.MaterialDescription;

                                    // Service
                                    newItem.ServiceId = matchedExistingItem.ServiceId;
                                }

                                // From here on, every matched item takes the driver's progress
                                // from the stored copy: notes, feedback, completion flags,
                                // timestamps, lift-event matches, containers, vehicle,
                                // GPS-matching data and signature. This means the download does
                                // not reset any of them.
                                newItem.AccessTimes = matchedExistingItem.AccessTimes;
                                newItem.DriverNotes = matchedExistingItem.DriverNotes;
                                newItem.DriverFeedback = matchedExistingItem.DriverFeedback;
                                newItem.IsCalloutAccepted = matchedExistingItem.IsCalloutAccepted;
                                newItem.IsComplete = matchedExistingItem.IsComplete;
                                newItem.IsUnservicedOnComplete = matchedExistingItem.IsUnservicedOnComplete;

                                var retainedRejectReasonId = matchedExistingItem.RejectReasonId;
                                // A server value that differs from the stored one is only reported
                                // through a notification. It is not treated as an error.
                                if (retainedRejectReasonId != newItem.RejectReasonId)
                                {
                                    this.Broadcast(new NotificationMessage($"Invalid RejectReasonId, RouteVisitId {newItem.RouteVisitId}, Status: {newItem.SendStatus}, NewRejectReasonId: {newItem.RejectReasonId}, OldRejectReasonId: {retainedRejectReasonId}", null));
                                }
                                // The stored reject reason is always kept, whether or not the
                                // server sent a different one.
                                newItem.RejectReasonId = retainedRejectReasonId;

                                newItem.CompletedTimestamp = matchedExistingItem.CompletedTimestamp;
                                newItem.ActionedInformation = matchedExistingItem.ActionedInformation;
                                newItem.RouteVisitActionSource = matchedExistingItem.RouteVisitActionSource;
                                newItem.RejectReasonDescription = matchedExistingItem.RejectReasonDescription;
                                newItem.QueuedByDriverTimestamp = matchedExistingItem.QueuedByDriverTimestamp;
                                newItem.MatchedLiftEvents = matchedExistingItem.MatchedLiftEvents;
                                newItem.HasLiftEventsMatched = matchedExistingItem.HasLiftEventsMatched;
                                newItem.AssociatedContainerIds = matchedExistingItem.AssociatedContainerIds;
                                newItem.AssociatedContainers = matchedExistingItem.AssociatedContainers;
                                newItem.VehicleId = matchedExistingItem.VehicleId;
                                newItem.IsSignatureRequired = matchedExistingItem.IsSignatureRequired;

                                // GPSMatching
                                newItem.DistanceToNeighbour = matchedExistingItem.DistanceToNeighbour;
                                newItem.GPSMatchingRange = matchedExistingItem.GPSMatchingRange;
                                newItem.GPSMatchingRangeStatus = matchedExistingItem.GPSMatchingRangeStatus;

                                // Signature
                                newItem.Signature = matchedExistingItem.Signature;
                                // Worked out after the stored QueuedByDriverTimestamp has been
                                // copied, so the flag is true exactly when the stored item has
                                // that timestamp set.
                                newItem.IsResentAfterCompletion = newItem.QueuedByDriverTimestamp.HasValue;

                                // Reports each merged item with its signature flags and entity id.
                                // The values are read from the stored copy, not the downloaded
                                // one.
                                this.Broadcast(new NotificationMessage($"#DriverActivity item updated, RouteVisitId: {matchedExistingItem.RouteVisitId}",
                                    new Dictionary<string, string>
                                    {
                                        { "HasSignautre", matchedExistingItem.IsSignatureCaptured.ToString() },
                                        { "IsSignatureRequired", matchedExistingItem.IsSignatureRequired.ToString() },
                                        { "EntityId", matchedExistingItem.GetId().ToString() },
                                        { "EntityType", typeof(RouteVisitEntity).Name }
                                    }));
                            }
                        }
                    }
                })
            );

            // Returns the downloaded list itself, which may be null when the base download
            // returned null.
            return newEntities;
        }
    }
}
