/*
 * A notification that carries a progress value with its own minimum and maximum; the two-argument
 * form fixes the range at 0 to 100.
 */
using SYNOLIO.Mobile.Broadcast.Notification;

// ReSharper disable CheckNamespace
namespace SYNOLIO.Mobile.Client.Broadcast.Notification
// ReSharper restore CheckNamespace
{
    public class ProgressNotificationMessage : NotificationMessage
    {
        public int ProgressMinValue { get; private set; }
        public int ProgressValue { get; private set; }
        public int ProgressMaxValue { get; private set; }

        public ProgressNotificationMessage(string message, int progressOutOf100) : base(message, null)
        {
            ProgressMinValue = 0;
            ProgressMaxValue = 100;
            ProgressValue = progressOutOf100;
        }

        public ProgressNotificationMessage(string message, int progressCurrentValue, int progressMinimumValue, int progressMaximumValue) : base(message, null)
        {
            ProgressMinValue = progressMinimumValue;
            ProgressMaxValue = progressMaximumValue;
            // Values are stored without clamping or checks, so a value of 150 against a maximum of
            // 100, or a minimum above the maximum, is kept as given.
            ProgressValue = progressCurrentValue;
        }
    }
}
