using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;

namespace SYNOLIO.Mobile.GarvoTra.Client.Weighing
{
    /// <summary>
    /// Sends the device's work status to the server. The entity is never stored locally, so it is
    /// only posted.
    /// </summary>
    public class DeviceWorkStatusHelper
    {
        private readonly IBroadcaster broadcaster;

        public DeviceWorkStatusHelper(IBroadcaster broadcaster)
        {
            this.broadcaster = broadcaster;
        }

        public void SaveWorkStatus(DeviceWorkStatusEntity workStatusEntity, DeviceWorkStatusEntity.DeviceWorkItemStatusType statusType)
        {
            workStatusEntity.DeviceWorkStatusTypeId = (int)statusType;
            workStatusEntity.VehicleId ??= ApplicationManager.Instance.LoggedInVehicle?.VehicleId;
            workStatusEntity.TimeStamp = DateTime.UtcNow;

            broadcaster.Broadcast(new PostEntityMessage<DeviceWorkStatusEntity>(workStatusEntity));
        }
    }
}
