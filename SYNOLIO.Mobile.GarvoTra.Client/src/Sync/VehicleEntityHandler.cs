/*
 * Pulls vehicles from the server and carries over the odometer data already held locally, because
 * the server response does not include it. Both pull overloads call the base pull and then pass
 * the result through the same merge step before returning it.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Security;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class VehicleEntityHandler : InboundWcfEntityHandler<VehicleEntity>
    {
        public VehicleEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, true)
        {
        }

        protected override IList<VehicleEntity> PullInboundEntities()
        {
            IList<VehicleEntity> newEntities = base.PullInboundEntities();
            return PersistLocalOnlyProperties(newEntities); ;
        }

        public override IList<VehicleEntity> PullInboundEntities(object requestParameters)
        {
            IList<VehicleEntity> newEntities = base.PullInboundEntities(requestParameters);
            return PersistLocalOnlyProperties(newEntities);
        }

        private IList<VehicleEntity> PersistLocalOnlyProperties(IList<VehicleEntity> newEntities)
        {
            // The merge runs in the GetAllEntitiesMessage callback, but the list is returned after
            // the broadcast, so the copied odometer data is in it only if the callback has already
            // run.
            Broadcast(new GetAllEntitiesMessage<VehicleEntity>(items =>
            {
                IList<VehicleEntity> existingVehicleItems = items;
                // If either the stored list or the pulled list is null, the entities come back
                // unchanged.
                if (existingVehicleItems != null && newEntities != null)
                {
                    foreach (VehicleEntity newItem in newEntities)
                    {
                        // Vehicles are matched by VehicleId, and a pulled vehicle with no stored
                        // match keeps whatever odometer data it arrived with.
                        var existingVehicle = existingVehicleItems.FirstOrDefault(v => v.VehicleId.Equals(newItem.VehicleId));
                        if (existingVehicle != null)
                        {
                            // Copy odometerdata, since this is not passed in from WCF.
                            newItem.OdometerData = existingVehicle.OdometerData;
                        }
                    }
                }
            }));
            return newEntities;
        }
    }
}
