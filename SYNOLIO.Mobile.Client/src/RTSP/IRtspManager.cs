/*
 * Stream player contract: start and stop playback, watch the Playing and Disconnected events,
 * track failed attempts and take snapshots.
 */
namespace SYNOLIO.Mobile.Client.RTSP
{
    public interface IRtspManager
    {
        event EventHandler<EventArgs> Playing;
        event EventHandler<RtspDisconnectedEventArgs> Disconnected;

        bool IsPlaying { get; }
        int NumberOfFailedAttempts { get; }

        int? LiftPhotoCaptureDelay { get; }

        object StartPlayer();
        void StopPlayer();

        /// <summary>
        /// The byte array is nullable, so callers must allow for a null snapshot.
        /// </summary>
        Task<byte[]?> TakeSnapshot();
    }
}
