/*
 * Shows a notification on the device through the platform agent and tells the caller when it has
 * been acknowledged. The agent is given OnRequestExecuted as its callback, so the request
 * completes only when the agent invokes it. CompleteRequest then runs the optional acknowledgement
 * callback.
 */
using System;
using SYNOLIO.Mobile.Client.Controller;

namespace SYNOLIO.Mobile.Client.Request.Notification
{
    public class DeviceNotificationRequest : Request<IDeviceNotificationRequestAgent>
    {
        private readonly IController owner;
        private readonly string title;
        private readonly string message;
        private readonly bool isError;
        /// <summary>
        /// Nullable and passed to the agent unchanged; this class supplies no default time.
        /// </summary>
        private readonly DateTime? timestamp;
        private readonly Action notificationAcknowledgedCallback;

        public DeviceNotificationRequest(SYNOLIO.Broadcast.IBroadcastController broadcastController, IController owner, string title, string message, bool isError, DateTime? timestamp, Action notificationAcknowledgedCallback) : base(broadcastController, owner)
        {
            this.owner = owner;
            this.title = title;
            this.message = message;
            this.isError = isError;
            this.timestamp = timestamp;
            this.notificationAcknowledgedCallback = notificationAcknowledgedCallback;
        }

        public override void ExecuteRequest(IDeviceNotificationRequestAgent agent)
        {
            try
            {
                // Method group conversion. When the agent calls it, the base class raises
                // RequestExecuted and the RequestManager then calls CompleteRequest.
                Action callback = OnRequestExecuted;

                agent.CreateDeviceNotification(OwningView, title, message, isError, timestamp, callback);
            }
            catch (Exception ex)
            {
                // Wraps any failure from the agent, keeping the original as the inner exception.
                throw new Exception("Could not Create Device Notification.", ex);
            }
        }

        public override void CompleteRequest()
        {
            // The acknowledgement callback is optional. Without it, completion only removes the
            // request from the manager.
            if (notificationAcknowledgedCallback != null)
            {
                notificationAcknowledgedCallback.Invoke();
            }
        }
    }
}
