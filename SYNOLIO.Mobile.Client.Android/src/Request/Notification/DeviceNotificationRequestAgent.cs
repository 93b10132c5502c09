/*
 * Posts an Android system notification for a request when the owner is an Activity; other owners
 * get no notification. The title and message come from the caller, and the small icon reflects
 * isError. A delete intent makes Android broadcast to NotificationDismissedReceiver when the user
 * dismisses the notification.
 */
using SYNOLIO.Mobile.Client.Android.BroadcastReceiver;
using SYNOLIO.Mobile.Client.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Notification;
using System;
using Android.App;
using Android.Content;
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Android.Request.Notification
{
    public class DeviceNotificationRequestAgent : RequestAgent<DeviceNotificationRequest>, IDeviceNotificationRequestAgent
    {
        /// <summary>
        /// Used as both the notification id and the pending intent request code. Because it is
        /// fixed, each new notification replaces the one posted before.
        /// </summary>
        public const int NotificationDismissedNotificationId = 0;

        public DeviceNotificationRequestAgent(IBroadcastController broadcastController, IRequestManager requestManager) : base(broadcastController, requestManager)
        {
        }

        public void CreateDeviceNotification(object owner, string title, string message, bool isError, DateTime? timestamp, Action notificationAcknowledgedCallback)
        {
            if (owner is Activity)
            {
                var activity = owner as Activity;

                global::Android.App.Notification.Builder builder = new global::Android.App.Notification.Builder(activity);
                builder.SetContentTitle(title);
                builder.SetContentText(message);

                // Option to customise notification icon
                if (isError)
                {
                    builder.SetSmallIcon(global::Android.Resource.Drawable.IcDialogAlert);
                }
                else
                {
                    builder.SetSmallIcon(global::Android.Resource.Drawable.IcDialogInfo);
                }

                // Route to NotificationDismissedReceiver when the notification is dismissed.
                builder.SetDeleteIntent(createOnDismissedIntent(activity, NotificationDismissedNotificationId));

                NotificationManager notificationManager = activity.GetSystemService(Context.NotificationService) as NotificationManager;
                global::Android.App.Notification notification = builder.Build();

                notificationManager.Notify(NotificationDismissedNotificationId, notification);
            }
        }

        /// <summary>
        /// Stores the notification id in a NotificationDismissedBundle under the receiver's
        /// BundleKey. It then wraps the intent in a broadcast PendingIntent on the application
        /// context, using the same id as request code.
        /// </summary>
        private PendingIntent createOnDismissedIntent(Context context, int notificationId)
        {
            var intent = new Intent(context, typeof(NotificationDismissedReceiver));
            NotificationDismissedReceiver.NotificationDismissedBundle bundle = new NotificationDismissedReceiver.NotificationDismissedBundle { NotificationId = notificationId };
            intent.PutExtra(NotificationDismissedReceiver.BundleKey, bundle);

            return PendingIntent.GetBroadcast(context.ApplicationContext, notificationId, intent, 0);
        }
    }
}
