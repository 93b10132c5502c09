/*
 * Turns each DeviceNotificationMessage into a DeviceNotificationRequest and places it with the
 * request manager for an IDeviceNotificationRequestAgent. It copies every message field across and
 * passes the handler's own BroadcastController.
 */
using SYNOLIO;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Notification;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast.Notification
{
    public class DeviceNotificationMessageHandler : BroadcastMessageHandler<DeviceNotificationMessage>
    {
        private readonly IRequestManager requestManager;

        public DeviceNotificationMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }

        public override void HandleBroadcastMessage(DeviceNotificationMessage message)
        {
            // The handler keeps no reference to the message; everything the request needs,
            // including the acknowledgement action, travels in the constructor arguments.
            requestManager.PlaceRequest<IDeviceNotificationRequestAgent>(new DeviceNotificationRequest(BroadcastController, message.Owner, message.Title, message.Message, message.IsError, message.Timestamp, message.AcknowledgedCallback));
        }
    }
}
