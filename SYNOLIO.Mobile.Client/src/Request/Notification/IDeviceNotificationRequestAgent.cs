/*
 * Raises a device notification with a title, a message, an error flag and an optional timestamp;
 * acknowledgement comes back through a callback with no arguments.
 */
namespace SYNOLIO.Mobile.Client.Request.Notification
{
    public interface IDeviceNotificationRequestAgent : IRequestAgent<DeviceNotificationRequest>
    {

        void CreateDeviceNotification(object owner, string title, string message, bool isError, DateTime? timestamp, Action notificationAcknowledgedCallback);
    }
}
