/*
 * Carries a notification for display on the device. On top of the text and error flag held by
 * NotificationMessage, it records the owning controller, a title, an optional timestamp and an
 * acknowledgement action, all set once in the constructor.
 */
using SYNOLIO;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Broadcast;
using SYNOLIO.Mobile.Client.Controller;
using System;

namespace SYNOLIO.Mobile.Client.Broadcast.Notification
{
	public class DeviceNotificationMessage : NotificationMessage
	{
		public IController Owner { get; private set; }
		public String Title { get; private set; }
		public Nullable<DateTime> Timestamp { get; private set; }
		public Action AcknowledgedCallback { get; private set; }

		[Obsolete("Untested! - Will need time to verify works!")]
		public DeviceNotificationMessage(IController owner, String title, String message, Boolean isError, Nullable<DateTime> timestamp, Action acknowledgedCallback) : base(message,isError)
		{
			Owner = owner;
			Title = title;
			Timestamp = timestamp;
			AcknowledgedCallback = acknowledgedCallback;
		}
	}
}
