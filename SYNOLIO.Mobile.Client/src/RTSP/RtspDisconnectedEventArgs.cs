/*
 * Event data holding a count of failed attempts, set by the raiser.
 */
namespace SYNOLIO.Mobile.Client.RTSP
{
    public class RtspDisconnectedEventArgs : EventArgs
    {
        public int NumberOfFailedAttempts { get; set; }
    }
}
