/*
 * Handles stop lists pulled from the server. When the first received entity carries content and
 * hardware services are configured, that content is handed to the application manager for this
 * device. The outcome is then recorded as a stop-list update event and posted for sending.
 * Statistics notifications are broadcast around the update. The route id and device name given at
 * construction are stamped on the event.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Client.Sync.Handler.Wcf;
using SYNOLIO.Mobile.Client.Sync.Offline;
using SYNOLIO.Mobile.GarvoTra.Entity;
using SYNOLIO.Mobile.Entity.Util;
using SYNOLIO.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Sync
{
    public class StopListEntityHandler : InboundWcfEntityHandler<StopListEntity>
    {
        private string DeviceGuid { get; set; }
        private string WorkingDirectory { get; set; }
        private int RouteId { get; set; }
        /// <summary>
        /// Used only to build the stop-list name recorded on the event, and hh here is the 12-hour
        /// clock.
        /// </summary>
        private const string DATENAMINGFORMAT = "yyyy-MM-dd--hh-mm-ss";

        public StopListEntityHandler(IBroadcastController broadcastController, ILocalDataManager dataManager, string serverAddress, string deviceName, string applicationVersion, AuthenticationToken authToken, IStringEncryptor stringEncrypter, int routeId, string workingDirectory)
            : base(broadcastController, dataManager, serverAddress, deviceName, applicationVersion, authToken, stringEncrypter, true)
        {
            DeviceGuid = deviceName;
            RouteId = routeId;
            WorkingDirectory = workingDirectory;
        }

        protected override void PersistInboundEntities(IList<StopListEntity> newObjs)
        {
            // Only the first entity is used. A null or empty list, or blank content, ends the
            // method without broadcasting anything.
            if (!string.IsNullOrWhiteSpace(newObjs?.FirstOrDefault()?.Content))
            {
                Broadcast(new NotificationMessage($"#Stats: StopListHWSUpdate Start: {DateTime.UtcNow}"));
                // No file is written here; the name is only stored as StopListName in the event's
                // additional info.
                string filename = DateTime.Now.ToString(DATENAMINGFORMAT) + "_" + DeviceGuid + "_StopList.txt";
                if (ApplicationManager.Instance.IsHardwareServicesConfigured)
                {
                    // The returned status string is copied into both the event and the closing
                    // notification.
                    string updateStatus = ApplicationManager.Instance.UpdateStopList(newObjs?.FirstOrDefault()?.Content, DeviceGuid);
                    EventEntity eventEntity = new EventEntity()
                    {
                        Timestamp = DateTime.UtcNow,
                        OwnerId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                        OwnerType = SYNOLIO.Mobile.Entity.EntityOwnerType.CurrentVehicle,
                        VehicleCode = ApplicationManager.Instance.LoggedInVehicle.VehicleCode,
                        VehicleId = ApplicationManager.Instance.LoggedInVehicle.VehicleId,
                        EventType = EventEntityTypeEnum.StoplistUpdate,
                        DriverId = ApplicationManager.Instance.LoggedInUserId,
                        DriverName = ApplicationManager.Instance.LoggedInUsername,
                        AdditionalInfo = new SYNOLIO.Mobile.Entity.EventAdditionalInfo { StopListName = filename, StopListSendStatus = updateStatus, RouteId = RouteId }.ToJsonString()
                    };
                    // Nothing is posted when hardware services are not configured, although the
                    // start notification has already been broadcast by then.
                    Broadcast(new PostEntityMessage<EventEntity>(eventEntity, null));
                    Broadcast(new NotificationMessage($"#Stats: StopListHWSUpdate End: {DateTime.UtcNow}, Status: {updateStatus}"));
                }
            }
        }
    }
}
