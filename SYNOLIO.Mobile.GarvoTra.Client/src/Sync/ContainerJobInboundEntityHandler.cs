/*
 * Pulls container jobs from the server and carries locally captured data over from jobs already
 * stored on the device before handing them on. Both pull overloads call the base pull and pass its
 * list to PersistLocalOnlyProperties. That method queries stored ContainerJobEntity records
 * through the broadcast controller. In the query callback it copies field values from each stored
 * job onto the new job with the same JobId. The list returned is the same instance the base
 * produced, with matched items altered in place, and unmatched new jobs keep the server's values.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Security;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    /// <summary>
    /// T may be any ContainerJobEntity subtype, but stored jobs are queried as ContainerJobEntity
    /// rather than T, and matching is by JobId only.
    /// </summary>
    public class ContainerJobInboundEntityHandler<T> : InboundWcfEntityHandler<T>
        where T : ContainerJobEntity, new()
    {
        public ContainerJobInboundEntityHandler(IBroadcastController broadcastController, ILocalDataManager localDataManager, string webServiceUrl, string device, string appVersion, AuthenticationToken authToken, IStringEncryptor encryptor) : base(broadcastController, localDataManager, webServiceUrl, device, appVersion, authToken, encryptor, true)
        {

        }
        protected override IList<T> PullInboundEntities()
        {
            var newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities);
        }
        /// <summary>
        /// Same merge as the parameterless overload; requestParams is passed to the base unchanged.
        /// </summary>
        public override IList<T> PullInboundEntities(object requestParams)
        {
            var newEntities = base.PullInboundEntities(requestParams);
            return PersistLocalOnlyProperties(newEntities);
        }
        /// <summary>
        /// This method is present because the logic that uses LocalDataManager is buggy. I need to incorporate the new change only into one page. If I made the LocalDataManager change, it would impact other pages.
        /// </summary>
        private IList<T> PersistLocalOnlyProperties(IList<T> newEntities)
        {
            /* When a route data is pulled from the server, it should set the fields that are locally populated like
             * HistoricalVisitRecords. The inbound collection handler doesn't do that. Instead, it will create new
             * route objects to store in the LocalDataManager. This will override previous routes, where local only
             * properties was stored in the LocalDataManager. In the new implementation, the new route object is just
             * updated with the next fields, if any other fields is added then it should included too.
             */
            Broadcast(new GetAllEntitiesMessage<ContainerJobEntity>(existingRouteItems =>
            {
                // With no stored jobs (null), the new list stays exactly as the server sent it.
                if(existingRouteItems != null)
                {
                    // A null pull result skips the merge, and null is what gets returned.
                    if(newEntities != null)
                    {
                        foreach(var newItem in newEntities)
                        {
                            // FirstOrDefault takes the first stored job with the same JobId, so
                            // with duplicate stored ids only the first contributes; stored jobs
                            // whose id is absent from the pull are left as they are.
                            var existingItem = existingRouteItems.FirstOrDefault(j => j.JobId == newItem.JobId);
                            // For a matched job, every field below takes the stored value, even
                            // when that value is null or the server sent something different. For
                            // example, pulled job 42 ends up with the device's DriverNotes for job
                            // 42 instead of the server's.
                            if(existingItem != null)
                            {
                                // JobEntity
                                newItem.CustomerSignature = existingItem.CustomerSignature;
                                newItem.CustomerSignatureName = existingItem.CustomerSignatureName;
                                newItem.CustomerSignatureNotCapturedReasonId = existingItem.CustomerSignatureNotCapturedReasonId;
                                newItem.DriverSignature = existingItem.DriverSignature;
                                newItem.DriverSignatureName = existingItem.DriverSignatureName;
                                newItem.DriverSignatureNotCapturedReasonId = existingItem.DriverSignatureNotCapturedReasonId;
                                newItem.QueuedByDriverTimestamp = existingItem.QueuedByDriverTimestamp;

                                // JobEntity - these fields were missing
                                newItem.RejectedReasonId = existingItem.RejectedReasonId;
                                // Rejection, proximity, site-time, tag, weight and docket values
                                // come from the stored job, so a pull does not clear them for a
                                // matched job.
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

                                // StatusAwareMobileEntity
                                newItem.SendStatus = existingItem.SendStatus;

                                //JobEntity but IMPORTANT
                                newItem.ActionId = existingItem.ActionId;
                                // Action, container type, material and position values, including
                                // both coordinate pairs, also come from the stored job, so the
                                // server's versions of these are discarded for a matched job.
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

                                // ContainerJobEntity/at least these fields
                                newItem.DeliveredSerialNo = existingItem.DeliveredSerialNo;
                                // Serial numbers, notes and type ids for delivered and removed
                                // containers, the removed tip location and the repair reason
                                // follow the same rule.
                                newItem.DeliveredContainerNotes = existingItem.DeliveredContainerNotes;
                                newItem.RemovedSerialNo = existingItem.RemovedSerialNo;
                                newItem.RemovedContainerNotes = existingItem.RemovedContainerNotes;
                                newItem.RemovedTipLocationId = existingItem.RemovedTipLocationId;
                                newItem.RemovedContainerTypeId = existingItem.RemovedContainerTypeId;
                                newItem.DeliveredContainerTypeId = existingItem.DeliveredContainerTypeId;
                                newItem.RepairReasonId = existingItem.RepairReasonId;
                                newItem.RepairReason = existingItem.RepairReason;

                                //JobEntity/missing
                                newItem.ContainerTypeMaterialCombinations = existingItem.ContainerTypeMaterialCombinations;
                                
                            }
                        }
                    }
                }
            }));
            // Returns the list it received; the merge changes the items, not the list, so order
            // and count stay as pulled.
            return newEntities;
        }

    }
}
