/*
 * Carries how many connection attempts failed when a video feed disconnected.
 */
namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;

public class FeedDisconnectedEventArgs : EventArgs
{
    public FeedDisconnectedEventArgs(int numberOfFailedAttempts)
    {
        NumberOfFailedAttempts = numberOfFailedAttempts;
    }

    public int NumberOfFailedAttempts { get; }
}
