using Android.App;
using Android.Content;
using Android.OS;


namespace SYNOLIO.Mobile.Client.Android.BroadcastReceiver
{
    /// <summary>
    /// Receiver the broadcast intent when the notification was dismissed
    /// The intent will need to passed along the notification id and its name.
    /// The name is required to uniquely identified the Intent to register this receiver.        
    /// </summary>
    public abstract class NotificationDismissedReceiver : global::Android.Content.BroadcastReceiver
    {
        /// <summary>
        /// Both the sender and this receiver must use this key for the bundle extra.
        /// </summary>
        public const string BundleKey = nameof(NotificationDismissedReceiver) + "Bundle";

        /// <summary>
        /// Notification bundle passed in the pending intent when the notification is dismissed
        /// </summary>
        protected NotificationDismissedBundle Bundle;

        /// <summary>
        /// Receives the broadcast intent of notification dismissed by the user.
        /// It will instantiate a notificationDismissedBundle from the intent extras.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="intent"></param>
        public override void OnReceive(Context context, Intent intent)
        {
            // Bundle becomes null when the intent, its extras or the parcel is missing, or when
            // the parcel is of another type. Subclasses must check for null.
            Bundle = intent?.Extras?.GetParcelable(BundleKey) as NotificationDismissedBundle;
        }

        /// <summary>
        /// Notification bundle passed in the pending intent when the notification is dismissed
        /// </summary>
        public class NotificationDismissedBundle : Java.Lang.Object, IParcelable
        {
            /// <summary>
            /// The identifier of the notification that was dismissed
            /// </summary>
            public int NotificationId
            {
                // An unset key reads back as 0.
                get { return State.GetInt(nameof(NotificationId)); }
                set { State.PutInt(nameof(NotificationId), value); }
            }

            /// <summary>
            /// Describes the contents of an instance
            /// </summary>
            /// <returns>Returns an integer identifying a set of special object types that the object represents</returns>
            public virtual int DescribeContents()
            {
                return nameof(NotificationDismissedBundle).GetHashCode();
            }

            /// <summary>
            /// Store the custom object into the package for transfer to another process and location reference
            /// </summary>
            /// <param name="dest">The package in which the object is being written</param>
            /// <param name="flags">
            /// Any additional flags about how object should be written. It could be a combination of    
            /// <see cref="P:Android.OS.ParcelableWriteFlags.ReturnsOwnedCount" /> or<see cref="P:Android.OS.ParcelableWriteFlags.WriteReturnValue" />
            /// </param>
            public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
            {
                // Only the State bundle is written, so subclasses must keep every property they
                // add in State for it to survive the parcel.
                dest.WriteBundle(this.State);
            }

            /// <summary>
            /// All properties are backed by this Android Bundle under keys taken from their names.
            /// </summary>
            protected Bundle State = new Bundle();
        }
    }
}
