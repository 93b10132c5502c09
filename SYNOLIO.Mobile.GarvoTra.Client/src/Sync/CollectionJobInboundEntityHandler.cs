/*
 * Pulls collection jobs from the server through the inherited WCF inbound handler, then carries
 * device-side values from jobs already held locally onto the freshly pulled copies. Both pull
 * overloads route their result through one private step. That step broadcasts a request for all
 * stored collection jobs and does the copying in its callback, matched on JobId. The same list
 * that came from the base pull is returned, with matched entries changed in place.
 */
using System.Collections.Generic;
using System.Linq;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Security;


namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// T must be a CollectionJobEntity with a parameterless constructor, so the base handler can
    /// create instances while the copying code can read and set the job fields directly.
    /// </summary>
    public class CollectionJobInboundEntityHandler<T> : InboundWcfEntityHandler<T> where T : CollectionJobEntity, new()
    {
        /// <summary>
        /// Every argument is handed unchanged to the base handler, together with a fixed true flag.
        /// </summary>
        public CollectionJobInboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, IStringEncryptor encryptor)
            : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        {
        }

        /// <summary>
        /// The parameterless pull is overridden too, so local values are kept whichever overload
        /// the sync machinery calls.
        /// </summary>
        protected override IList<T> PullInboundEntities()
        {
            IList<T> newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }

        public override IList<T> PullInboundEntities(object requestParams)
        {
            IList<T> newEntities = base.PullInboundEntities(requestParams);
            return PersistLocalOnlyProperties(newEntities);
        }

        /// <summary>
        /// Returns the list it was given, not a copy; entries with a JobId match are mutated inside
        /// the broadcast callback.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            // The request is typed on CollectionJobEntity rather than T, so the stored items
            // arrive as the base type and are compared only through their JobId.
            Broadcast(new GetAllEntitiesMessage<CollectionJobEntity>(existingRouteItems =>
            {
                // If either list is null, nothing is copied and the server entities are returned
                // as pulled.
                if (existingRouteItems != null && newEntities != null)
                {
                    foreach (T newItem in newEntities)
                    {
                        // A linear search runs for each new item. When several stored items share
                        // a JobId, only the first one found is used.
                        CollectionJobEntity existingItem = existingRouteItems.FirstOrDefault(j => j.JobId == newItem.JobId);
                        // An example: new jobs with JobIds 7 and 9 against stored JobIds 3 and 7.
                        // Job 7 takes the stored values, and job 9 keeps the server values because
                        // it has no match.
                        if (existingItem != null)
                        {
                            // Signatures, rejection details, timings, tags, weights, status,
                            // action, material and coordinates all overwrite what the server sent.
                            newItem.CustomerSignature = existingItem.CustomerSignature;
                            newItem.CustomerSignatureName = existingItem.CustomerSignatureName;
                            newItem.CustomerSignatureNotCapturedReasonId = existingItem.CustomerSignatureNotCapturedReasonId;
                            newItem.DriverSignature = existingItem.DriverSignature;
                            newItem.DriverSignatureName = existingItem.DriverSignatureName;
                            newItem.DriverSignatureNotCapturedReasonId = existingItem.DriverSignatureNotCapturedReasonId;
                            newItem.QueuedByDriverTimestamp = existingItem.QueuedByDriverTimestamp;
                            newItem.RejectedReasonId = existingItem.RejectedReasonId;
                            newItem.RejectedScheduleReasonId = existingItem.RejectedScheduleReasonId;
                            newItem.RejectedReasonAdditionalNotes = existingItem.RejectedReasonAdditionalNotes;
                            newItem.ProximityMeters = existingItem.ProximityMeters;
                            newItem.ContainerTypeId = existingItem.ContainerTypeId;
                            newItem.TimeInCustomerSite = existingItem.TimeInCustomerSite;
                            newItem.TimeOutCustomerSite = existingItem.TimeOutCustomerSite;
                            newItem.DriverNotes = existingItem.DriverNotes;
                            newItem.DeliveredTag = existingItem.DeliveredTag;
                            newItem.RemovedTag = existingItem.RemovedTag;
                            newItem.DeviceContainerTag = existingItem.DeviceContainerTag;
                            newItem.DeviceNoWeightReasonId = existingItem.DeviceNoWeightReasonId;
                            newItem.DeviceWeight = existingItem.DeviceWeight;
                            newItem.IsDocketPrinted = existingItem.IsDocketPrinted;
                            newItem.SendStatus = existingItem.SendStatus;
                            newItem.ActionId = existingItem.ActionId;
                            newItem.ActionDescription = existingItem.ActionDescription;
                            newItem.ActionTypeEnum = existingItem.ActionTypeEnum;
                            newItem.ContainerTypeId = existingItem.ContainerTypeId;
                            newItem.ContainerTypeDescription = existingItem.ContainerTypeDescription;
                            newItem.MaterialId = existingItem.MaterialId;
                            newItem.MaterialDescription = existingItem.MaterialDescription;
                            newItem.Position = existingItem.Position;
                            newItem.Latitude = existingItem.Latitude;
                            newItem.Longitude = existingItem.Longitude;
                            newItem.ActionedLatitude = existingItem.ActionedLatitude;
                            newItem.ActionedLongitude = existingItem.ActionedLongitude;
                            newItem.ContainerTypeMaterialCombinations = existingItem.ContainerTypeMaterialCombinations;

                        }
                    }
                }
            }));

            // Any null list from the base pull is passed back to the caller as null.
            return newEntities;
        }
    }
}
