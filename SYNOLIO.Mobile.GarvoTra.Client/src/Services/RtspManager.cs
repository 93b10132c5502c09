/*
 * Tracks whether an RTSP stream is playing and reacts to disconnects with a growing back-off
 * delay. A playing event sets the failure count to 1; end-of-stream and error events broadcast a
 * disconnect notice with the Wi-Fi state, raise Disconnected, then increment the count and wait.
 * StartPlayer creates the cancellation token source that the wait uses, and StopPlayer cancels it
 * so a pending wait ends quietly. Snapshots are read from a temporary file that is deleted after
 * reading.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Util;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.RTSP;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    using System.IO;
    using System.Runtime.InteropServices;

    public class RtspManager : IRtspManager
    {
        private const int FirstWaitInterval = 5;
        private const int SecondWaitInterval = 30;
        private const int ThirdWaitInterval = 300;

        private readonly IConnectivityService _connectivityService;

        public RtspManager(IConnectivityService connectivityService, string streamUrl, int? liftPhotoCaptureDelay)
        {
            this._connectivityService = connectivityService;
            this.StreamUrl = streamUrl;
            this.LiftPhotoCaptureDelay = liftPhotoCaptureDelay;
        }

        public event EventHandler<EventArgs> Playing;
        public event EventHandler<RtspDisconnectedEventArgs> Disconnected;

        public bool IsPlaying { get; private set; }
        public int NumberOfFailedAttempts { get; private set; }
        public int? LiftPhotoCaptureDelay { get; }
        /// <summary>
        /// Delay in seconds before the next reconnect: counts 1 to 3 give 5, 4 to 6 give 30,
        /// anything higher gives 300.
        /// </summary>
        private int NextWaitInterval
        {
            get
            {
                if (this.NumberOfFailedAttempts <= 3)
                {
                    return FirstWaitInterval;
                }

                if (this.NumberOfFailedAttempts <= 6)
                {
                    return SecondWaitInterval;
                }

                return ThirdWaitInterval;
            }
        }

        public string StreamUrl { get; }

        /// <summary>
        /// Only replaces the cancellation token source and returns null; it has to run before any
        /// disconnect handler, since ReplayIfNeeded reads this source's token.
        /// </summary>
        public object StartPlayer()
        {
            this._cancellationTokenSource = new CancellationTokenSource();
            return null;
        }

        private CancellationTokenSource _cancellationTokenSource;

        public void StopPlayer()
        {
            try
            {
                this._cancellationTokenSource?.Cancel();
                ApplicationManager.Instance.Broadcast(new NotificationMessage("RtspManager -> StopPlayer -> _libVlc set to null"));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public Task<byte[]> TakeSnapshot()
        {
            // A fresh GUID file name each call; if no file exists at that path the task returns
            // null instead of bytes.
            var fileName = $"{Guid.NewGuid()}.jpg";
            var tempFilePath = Path.Combine(ApplicationManager.Instance.GetFileDataDirectory(), fileName);
            return Task.Run(() =>
            {
                if (File.Exists(tempFilePath))
                {
                    var bytes = File.ReadAllBytes(tempFilePath);
                    File.Delete(tempFilePath);
                    return bytes;
                }
                else
                {
                    return null;
                }
            });
        }

        protected virtual void MediaPlayerOnPlaying(object sender, EventArgs e)
        {
            this.IsPlaying = true;
            // Reset to 1, not 0, so the first disconnect after playing raises it to 2, which still
            // maps to the 5-second interval.
            this.NumberOfFailedAttempts = 1;
            ApplicationManager.Instance.Broadcast(new NotificationMessage("#DVR: Connected to DVR"));
            this.Playing?.Invoke(sender, e);
        }


        private async void MediaPlayer_EndReached(object sender, EventArgs e)
        {
            // Disconnected is raised before ReplayIfNeeded increments the count, so handlers see
            // the count from before this failure.
            this.OnDisconnected();
            await this.ReplayIfNeeded();
        }

        private async void MediaPlayer_EncounteredError(object sender, EventArgs e)
        {
            this.OnDisconnected();
            await this.ReplayIfNeeded();
        }

        private void OnDisconnected()
        {
            this.IsPlaying = false;
            var rtspDisconnectedEventArgs = new RtspDisconnectedEventArgs()
            {
                NumberOfFailedAttempts = this.NumberOfFailedAttempts
            };

            // The Wi-Fi state is only logged with the disconnect notice; it does not affect the
            // retry delay.
            var wifiConnectionState = this._connectivityService.IsWifiConnected();
            var wifiText = wifiConnectionState.IsConnected
                ? "connected to network: " + wifiConnectionState.AdditionalInfo
                : "disconnected " + wifiConnectionState.AdditionalInfo;

            ApplicationManager.Instance.Broadcast(new NotificationMessage($"#DVR: Connection broken, Wifi {wifiText}"));
            this.Disconnected?.Invoke(this, rtspDisconnectedEventArgs);
        }

        /// <summary>
        /// Called internally when it is detected that the player has disconnected
        /// </summary>
        private async Task ReplayIfNeeded()
        {
            try
            {
                // Incremented before the delay is read, e.g. going from 3 to 4 waits 30 seconds
                // rather than 5.
                NumberOfFailedAttempts++;
                // Cancelling the source through StopPlayer ends the wait with
                // TaskCanceledException, which is swallowed, so no reconnect-attempt notice is
                // sent.
                await Task.Delay(TimeSpan.FromSeconds(this.NextWaitInterval), _cancellationTokenSource.Token);

                ApplicationManager.Instance.Broadcast(new NotificationMessage($"#DVR: Reconnect attempt {this.NumberOfFailedAttempts}, time: {DateTime.Now}"));
            }
            catch (TaskCanceledException)
            {
                /*  ignored */
            }
        }
    }
}
