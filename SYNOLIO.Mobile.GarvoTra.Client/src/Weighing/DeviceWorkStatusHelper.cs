/*
 * Stamps a device work status entity in place with its status type, a vehicle id and the current
 * UTC time, then broadcasts it as a post message. The controller it broadcasts through is either
 * passed in directly or taken from a broadcaster.
 */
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
        private readonly IBroadcastController broadcastController;

        /// <summary>
        /// The broadcaster's controller is read once, here, and kept for the life of the helper.
        /// </summary>
        public DeviceWorkStatusHelper(IBroadcaster broadcaster) : this(broadcaster.BroadcastController)
        {
        }

        public DeviceWorkStatusHelper(IBroadcastController broadcastController)
        {
            this.broadcastController = broadcastController;
        }

        public void SaveWorkStatus(DeviceWorkStatusEntity workStatusEntity, DeviceWorkStatusEntity.DeviceWorkItemStatusType statusType)
        {
            workStatusEntity.DeviceWorkStatusTypeId = (int)statusType;
            // A vehicle id already on the entity is kept. Otherwise the logged-in vehicle's id is
            // used, and the field stays null when no vehicle is logged in.
            workStatusEntity.VehicleId ??= ApplicationManager.Instance.LoggedInVehicle?.VehicleId;
            workStatusEntity.TimeStamp = DateTime.UtcNow;

            broadcastController.BroadcastMessage(new PostEntityMessage<DeviceWorkStatusEntity>(workStatusEntity));
        }
    }
}
