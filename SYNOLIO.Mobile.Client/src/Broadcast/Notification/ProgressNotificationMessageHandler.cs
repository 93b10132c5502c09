/*
 * Forwards progress notifications to a callback supplied at construction. Messages already marked
 * handled are skipped. If the callback throws, the handler reports it through two notifications
 * and then rethrows the exception.
 */
using System;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;

// ReSharper disable CheckNamespace
namespace SYNOLIO.Mobile.Client.Broadcast.Notification
// ReSharper restore CheckNamespace
{
    public class ProgressNotificationMessageHandler : BroadcastMessageHandler<ProgressNotificationMessage>
    {
        public new Action<ProgressNotificationMessage> ProgressMessageReceivedCallback { get; private set; }

        public ProgressNotificationMessageHandler(Action<ProgressNotificationMessage> onProgressMessageReceivedCallback)
        {
            ProgressMessageReceivedCallback = onProgressMessageReceivedCallback;
        }

        public override void HandleBroadcastMessage(ProgressNotificationMessage message)
        {
            // With a null callback the handler does nothing. It never sets Handled itself, so
            // later handlers still see the message as unhandled.
            if (ProgressMessageReceivedCallback != null && !message.Handled)
            {
                try
                {
                    ProgressMessageReceivedCallback(message);
                }
                catch (Exception ex)
                {
                    // The failure is reported as plain notifications rather than as progress
                    // notifications.
                    BroadcastController.BroadcastMessage(new NotificationMessage("ProgressNotification Broadcast Message Callback threw an exception"));
                    BroadcastController.BroadcastMessage(new NotificationMessage(ex, "HandleBroadcastMessage"));
                    throw;
                }
            }
        }
    }
}
