using Android.Content;

using SYNOLIO.Mobile.Client.Sync;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using SYNOLIO.Mobile.Client.Broadcast.Entity;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Client;

namespace SYNOLIO.Mobile.Client.Android.BroadcastReceiver
{
    /// <summary>
    /// Receiver the broadcast intent when the new outbound error notification was dismissed
    /// </summary>
    [global::Android.Content.BroadcastReceiver(Enabled = true, Exported = false)]
    public class NewOutboundErrorNotificationDismissedReceiver : NotificationDismissedReceiver
    {
        /// <summary>
        /// This is null unless the received parcel was a NewOutboundErrorNotificationBundle.
        /// </summary>
        protected NewOutboundErrorNotificationBundle NewOutboundErrorBundle
        {
            get { return Bundle as NewOutboundErrorNotificationBundle; }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            // The base call must run first because it fills Bundle from the intent extras.
            base.OnReceive(context, intent);

            var newOutboundErrorBundle = Bundle as NewOutboundErrorNotificationBundle;

            // Nothing is done if the application manager is not initialised, so a dismissal that
            // arrives before startup is lost.
            if (newOutboundErrorBundle != null && ApplicationManager.IsInitialised)
            {
                ApplicationManager.Instance.Broadcast(new GetAllEntitiesMessage(EntityQueue.OutboundError, false, (System.Action<IList<IMobileEntity>>)((outboundErrorItems) =>
                {
                    // A record is matched by its runtime type name and its id, both of which were
                    // stored when the notification was built.
                    var existingItem = outboundErrorItems.FirstOrDefault(e => e.GetType().Name == newOutboundErrorBundle.EntityType && e.GetId() == newOutboundErrorBundle.EntityId);

                    if (existingItem != null)
                    {
                        // Only the acknowledged flag is changed, and the record stays in the
                        // outbound error queue; saving it persists the flag.
                        existingItem.GetMetadata().SendFailIsAcknowledged = true;

                        ApplicationManager.Instance.Broadcast(new SaveEntityMessage(existingItem, () => { }, null));
                    }
                })));
            }
        }

        /// <summary>
        /// Notification bundle passed in the pending intent when the new outbound error notification is dismissed
        /// </summary>
        public class NewOutboundErrorNotificationBundle : NotificationDismissedBundle
        {
            /// <summary>
            /// The entity type associated with the new outbound error notification that was dismissed
            /// </summary>
            public string EntityType
            {
                get { return State.GetString(nameof(EntityType)); }
                set { State.PutString(nameof(EntityType), value); }
            }

            /// <summary>
            /// The entity ID associated with the new outbound error notification that was dismissed
            /// </summary>
            public int EntityId
            {
                get { return State.GetInt(nameof(EntityId)); }
                set { State.PutInt(nameof(EntityId), value); }
            }

            /// <summary>
            /// Describes the contents of an instance
            /// </summary>
            /// <returns>Returns an integer identifying a set of special object types that the object represents</returns>
            public override int DescribeContents()
            {
                // This returns a hash of the type name, not the Android content-flag bitmask.
                return nameof(NewOutboundErrorNotificationBundle).GetHashCode();
            }
        }
    }
}
