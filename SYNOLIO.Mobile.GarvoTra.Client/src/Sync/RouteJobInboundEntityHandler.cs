/*
 * Downloads route jobs through the WCF inbound handler and keeps what the driver has done on the
 * device when a download replaces local copies. Both pull overloads take the base handler's result
 * and pass it through PersistLocalOnlyProperties. That method broadcasts a request for every
 * stored route job, and in the reply callback MergeLocalProperties copies local values onto the
 * matching downloaded entities in place. The list handed back is the same instance the callback
 * changes, so it only holds the merged values once that callback has run. The download timeout
 * comes from the application configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// Handles any route job type T that derives from RouteJobEntity and has a parameterless
    /// constructor, and adds the local merge to the base handler's download.
    /// </summary>
    public class RouteJobInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : RouteJobEntity, new()
    {
        public RouteJobInboundEntityHandler(IBroadcastController broadcastController,
            ILocalDataManager localDataManager,
            string webServiceUrl,
           string device,
           string appVersion,
            AuthenticationToken authToken,
            IStringEncryptor encryptor) : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        {
        }

        /// <summary>
        /// Uses the configured RouteEntityDownloadTimeout only when it is 1 or more, and returns -1
        /// otherwise, so a setting of 30 gives 30 while 0 or a negative value gives -1.
        /// </summary>
        protected override int EntityDownloadTimeout
        {
            get
            {
                if (ApplicationManager.Instance.GetConfiguration().RouteEntityDownloadTimeout >= 1)
                {
                    return ApplicationManager.Instance.GetConfiguration().RouteEntityDownloadTimeout;
                }
				return -1;
            }
        }

        /// <summary>
        /// Pulls with no request parameters and returns the base result after the local merge, so
        /// callers get the downloaded entities with the device-side values laid over them.
        /// </summary>
        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            //added to keep the record route level properties changes
            return PersistLocalOnlyProperties(newEntities);
        }

        //added to keep the record route level properties changes when refreshing data
        public override IList<T> PullInboundEntities(object requestParameters)
        {
            var newEntities = base.PullInboundEntities(requestParameters);
            return PersistLocalOnlyProperties(newEntities);
        }

        /// <summary>
        /// Asks the broadcast system for all route jobs held in the RouteJob queue and merges
        /// inside the reply callback. No new list is built: the downloaded entities are changed in
        /// place and the same list is returned.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            Broadcast(new GetAllEntitiesMessage<RouteJobEntity>(EntityQueue.RouteJob, false, existingRouteJobItems =>
            {
                MergeLocalProperties(newEntities, existingRouteJobItems);
            }));
            return newEntities;
        }

        /// <summary>
        /// Works without instance state, so it can be called directly with any two lists. It
        /// returns with nothing changed when either list is null. Each downloaded item is matched
        /// by RouteJobId using Equals, and the first stored match wins if there are duplicates.
        /// </summary>
        internal static void MergeLocalProperties(IList<T> newEntities, IList<RouteJobEntity> existingRouteJobItems)
        {
            if (existingRouteJobItems == null || newEntities == null)
                return;

            foreach (var newItem in newEntities)
            {
                var existingRouteJobItem = existingRouteJobItems.FirstOrDefault(rj => rj.RouteJobId.Equals(newItem.RouteJobId));
                // Local values are only carried over when the server marks the job complete, when
                // the action has not changed, or when the driver modified the local copy. For
                // example, a server ActionId of 5 against a local 3, not complete and not
                // driver-modified, keeps the server version untouched. With IsModifiedByDriver
                // set, the local values replace the server's even though the action differs.
                if (existingRouteJobItem != null 
                    && (newItem.IsComplete
                    || newItem.ActionId == existingRouteJobItem.ActionId
                    || existingRouteJobItem.IsModifiedByDriver))
                {
                    // Completion comes from the local copy even when the server sent IsComplete as
                    // true, so it can be set back to the local value.
                    newItem.IsComplete = existingRouteJobItem.IsComplete;
                    newItem.IsParentGroupComplete = existingRouteJobItem.IsParentGroupComplete;
                    newItem.IsUnservicedOnComplete = existingRouteJobItem.IsUnservicedOnComplete;
                    newItem.QueuedByDriverTimestamp = existingRouteJobItem.QueuedByDriverTimestamp;
                    newItem.ActionedInformation = existingRouteJobItem.ActionedInformation;
                    newItem.RejectReasonId = existingRouteJobItem.RejectReasonId;
                    newItem.RejectReasonDescription = existingRouteJobItem.RejectReasonDescription;
                    newItem.RejectReasonAdditionalNotes = existingRouteJobItem.RejectReasonAdditionalNotes;
                    newItem.IsCallout = existingRouteJobItem.IsCallout;
                    newItem.IsCalloutAccepted = existingRouteJobItem.IsCalloutAccepted;
                    newItem.IsModifiedByDriver = existingRouteJobItem.IsModifiedByDriver;
                    newItem.StartTime = existingRouteJobItem.StartTime;
                    newItem.EndTime = existingRouteJobItem.EndTime;
                    newItem.DriverNotes = existingRouteJobItem.DriverNotes;
                    newItem.DriverFeedback = existingRouteJobItem.DriverFeedback;
                    newItem.PageIndex = existingRouteJobItem.PageIndex;
                    newItem.DistanceToNeighbour = existingRouteJobItem.DistanceToNeighbour;
                    newItem.GPSMatchingRange = existingRouteJobItem.GPSMatchingRange;
                    newItem.GPSMatchingRangeStatus = existingRouteJobItem.GPSMatchingRangeStatus;
                    newItem.CustomerSignature = existingRouteJobItem.CustomerSignature;
                    newItem.CustomerSignatureName = existingRouteJobItem.CustomerSignatureName;
                    newItem.CustomerNoSignatureReasonId = existingRouteJobItem.CustomerNoSignatureReasonId;
                    newItem.DriverName = existingRouteJobItem.DriverName;
                    newItem.DriverSignature = existingRouteJobItem.DriverSignature;
                    newItem.DriverSignatureName = existingRouteJobItem.DriverSignatureName;
                    newItem.DriverNoSignatureReasonId = existingRouteJobItem.DriverNoSignatureReasonId;
                    newItem.JobReasonId = existingRouteJobItem.JobReasonId;
                    newItem.InventoryStoreId = existingRouteJobItem.InventoryStoreId;
                    newItem.InventoryStoreDescription = existingRouteJobItem.InventoryStoreDescription;
                    newItem.ExpectedCharges = existingRouteJobItem.ExpectedCharges;
                    newItem.ActualCharges = existingRouteJobItem.ActualCharges;
                    newItem.TotalChargeAmount = existingRouteJobItem.TotalChargeAmount;
                    newItem.ChargeBreakdowns = existingRouteJobItem.ChargeBreakdowns;
                    newItem.TotalReceivedAmount = existingRouteJobItem.TotalReceivedAmount;
                    newItem.ExpectedConsumables = existingRouteJobItem.ExpectedConsumables;
                    newItem.ActualConsumables = existingRouteJobItem.ActualConsumables;
                    newItem.Payments = existingRouteJobItem.Payments;
                    newItem.AllowPaymentInput = existingRouteJobItem.AllowPaymentInput;
                    newItem.ContainerTypeMaterialCombinations = existingRouteJobItem.ContainerTypeMaterialCombinations;
                    newItem.VehicleOdometerData = existingRouteJobItem.VehicleOdometerData;
                    newItem.OriginalStartOdometerData = existingRouteJobItem.OriginalStartOdometerData;
                    newItem.OriginalEndOdometerData = existingRouteJobItem.OriginalEndOdometerData;
                    newItem.IsOdometerUpdated = existingRouteJobItem.IsOdometerUpdated;
                    newItem.LastStartOdometerData = existingRouteJobItem.LastStartOdometerData;
                    newItem.LastEndOdometerData = existingRouteJobItem.LastEndOdometerData;
                    // The local action and its description replace the server's. A driver-modified
                    // job therefore keeps the action the driver worked on, even when a different
                    // one was downloaded.
                    newItem.ActionId = existingRouteJobItem.ActionId;
                    newItem.ActionDescription = existingRouteJobItem.ActionDescription;
                    newItem.DisposalRequirementLevel = existingRouteJobItem.DisposalRequirementLevel;
                    newItem.Status = existingRouteJobItem.Status;
                    newItem.AccessTimes = existingRouteJobItem.AccessTimes;
                    newItem.IsScheduleDisposalEnabled = existingRouteJobItem.IsScheduleDisposalEnabled;
                    newItem.BarcodeRegex = existingRouteJobItem.BarcodeRegex;
                    newItem.IsWeightTicketNumberMandatory = existingRouteJobItem.IsWeightTicketNumberMandatory;
                    // Derived from the timestamp copied a few lines above, so this line must stay
                    // after that copy. It is true only when the local item had a
                    // QueuedByDriverTimestamp.
                    newItem.IsResentAfterCompletion = newItem.QueuedByDriverTimestamp.HasValue;
                    newItem.ImmidiateSyncCustomerSignature = existingRouteJobItem.ImmidiateSyncCustomerSignature;
                    // Material is filled from the local copy only when the server sent no material
                    // or one of 0 or below. A server MaterialId of 12 is kept, while null or 0
                    // takes the local material and its description.
                    if (newItem.MaterialId.GetValueOrDefault() <= 0)
                    {
                        newItem.MaterialId = existingRouteJobItem.MaterialId;
                        newItem.MaterialDescription = existingRouteJobItem.MaterialDescription;
                    }
                    // Each collection below follows the same rule. When the local list has
                    // entries, the downloaded item gets a new list holding the same elements. When
                    // the local list is empty, the downloaded list stays as the server sent it.
                    if(existingRouteJobItem.TimedEvents.Any())
                    {
                        newItem.TimedEvents = new List<TimedEvent>();
                        newItem.TimedEvents.AddRange(existingRouteJobItem.TimedEvents);
                    }
                    // Unlike the other collections, the local JobPrices is checked for null before
                    // its count is read, and it is only copied when it has at least one entry.
                    if (existingRouteJobItem.JobPrices?.Count > 0)
                    {
                        newItem.JobPrices = new List<JobPriceEntity>();
                        newItem.JobPrices.AddRange(existingRouteJobItem.JobPrices);
                    }

                    // Expected scans are copied alongside the scans already made, so a refresh
                    // keeps both what the driver must scan and what has been scanned.
                    if (existingRouteJobItem.ExpectedScannedItems.Any())
                    {
                        newItem.ExpectedScannedItems = new List<ExpectedScannedItem>();
                        newItem.ExpectedScannedItems.AddRange(existingRouteJobItem.ExpectedScannedItems);
                    }
                    if (existingRouteJobItem.ScannedItems.Any())
                    {
                        newItem.ScannedItems = new List<ScannedItem>();
                        newItem.ScannedItems.AddRange(existingRouteJobItem.ScannedItems);
                    }
                    if (existingRouteJobItem.ContainerWorkItems.Any())
                    {
                        newItem.ContainerWorkItems = new List<ContainerWorkEntity>();
                        newItem.ContainerWorkItems.AddRange(existingRouteJobItem.ContainerWorkItems);
                    }
                    if (existingRouteJobItem.ContainerRepairParts.Any())
                    {
                        newItem.ContainerRepairParts = new List<ContainerRepairPart>();
                        newItem.ContainerRepairParts.AddRange(existingRouteJobItem.ContainerRepairParts);
                    }
                    // Disposals and odometer readings recorded on the device replace the
                    // downloaded lists whenever the local lists hold anything.
                    if (existingRouteJobItem.Disposals.Any())
                    {
                        newItem.Disposals = new List<Disposal>();
                        newItem.Disposals.AddRange(existingRouteJobItem.Disposals);
                    }
                    if (existingRouteJobItem.OdometerItems.Any())
                    {
                        newItem.OdometerItems = new List<OdometerItem>();
                        newItem.OdometerItems.AddRange(existingRouteJobItem.OdometerItems);
                    }                    
                }
            }
        }
    }
}
