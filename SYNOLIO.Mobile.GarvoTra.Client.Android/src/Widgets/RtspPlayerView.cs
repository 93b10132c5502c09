/*
 * Shows a camera feed behind the IVideoView contract and, when playback ends or fails, raises
 * FeedDisconnected and retries after a delay that grows with the count of failed attempts. Play
 * arms a fresh cancellation source and Stop cancels it. ReplayIfNeeded waits on that token, so a
 * Stop during the wait ends the retry without calling Play. Init must run before GetDefaultFeed,
 * since it creates the DVR service that supplies camera ids.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.IO;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using View = global::Android.Views.View;
    public class RtspPlayerView : View, IVideoView
    {
        /// <summary>
        /// Only the single-Context constructor sets this, and only when the context is a
        /// MobileActionBarActivity; the other constructors leave it null.
        /// </summary>
        private readonly MobileActionBarActivity _activityContext;
        private IDvrService _dvrService;
        private const int FirstWaitInterval = 5;
        private const int SecondWaitInterval = 30;
        private const int ThirdWaitInterval = 300;
        private CancellationTokenSource _reconnectCancellationToken;
        /// <summary>
        /// Set to 1 when playback starts and raised by one before each retry wait; its value picks
        /// the wait in NextWaitInterval.
        /// </summary>
        private int _numberOfFailedAttempts;
        public bool AutoReconnect { get; set; } = true;
        public RtspPlayerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RtspPlayerView(Context context) : base(context)
        {
            _activityContext = context as MobileActionBarActivity;
        }

        public RtspPlayerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RtspPlayerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public RtspPlayerView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public int NumberOfCameras => 2;

        public bool IsStreamReady { get; private set; }

        public bool IsUsbMode => false;

        public int FeedId { get; private set; }

        /// <summary>
        /// Maps the failure count to a delay in seconds: up to 3 gives 5, 4 to 6 gives 30, and
        /// above 6 gives 300. After a start the count is 1, so the first two retries wait 5 s and
        /// the third waits 30 s.
        /// </summary>
        private int NextWaitInterval
        {
            get
            {
                if (_numberOfFailedAttempts <= 3)
                {
                    return FirstWaitInterval;
                }

                if (_numberOfFailedAttempts <= 6)
                {
                    return SecondWaitInterval;
                }

                return ThirdWaitInterval;
            }
        }

        public void Init()
        {
            _dvrService = new DvrService();
        }

        public void Play()
        {
            // Replaces the source on each call, so Stop only cancels waits started since the
            // latest Play.
            _reconnectCancellationToken = new CancellationTokenSource();
        }

        public void Stop()
        {
            IsStreamReady = false;
            // Cancelling ends a pending retry delay; the resulting TaskCanceledException is caught
            // in ReplayIfNeeded, so no Play follows.
            _reconnectCancellationToken?.Cancel();
        }

        /// <inheritdoc />
        public void RestartAfterSnapshot()
        {
        }

        /// <summary>
        /// Hides rather than overrides the base Dispose, so a call through a base-typed reference
        /// skips this method.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
        }

        public void SetFeed(int feed)
        {
            FeedId = feed;
        }

        public void SwapFeed(int feed)
        {
            try
            {
                FeedId = feed;
                // Play renews the cancellation source; any exception is swallowed, so a swap does
                // not throw to the caller.
                Play();
            }
            catch (Exception)
            {
            }
        }

        public int GetDefaultFeed()
        {
            // Front is the fallback for any configured value other than Back.
            int defaultCamera = _dvrService.FrontCameraId;

            switch (GarvoTraConfigurationCollection.Instance.DefaultCamera)
            {
                case GarvoTraConfigurationCollection.CameraEnum.Front:
                   defaultCamera = _dvrService.FrontCameraId;
                    break;
                case GarvoTraConfigurationCollection.CameraEnum.Back:
                    defaultCamera = _dvrService.BackCameraId;
                    break;
            }

            return defaultCamera;
        }

        public async Task<byte[]> TakeSnapshot()
        {
            // A GUID name gives each call its own path under the app data directory, and the file
            // is removed after its bytes are read.
            var fileName = $"{Guid.NewGuid()}.jpg";
            var tempFilePath = Path.Combine(ApplicationManager.Instance.GetFileDataDirectory(),fileName);

            var helper = await File.ReadAllBytesAsync(tempFilePath);
            File.Delete(tempFilePath);

            return helper;
        }

        protected virtual void MediaPlayerOnPlaying(object sender, EventArgs e)
        {
            // Resets the failure count so the next outage starts from the shortest retry delay.
            _numberOfFailedAttempts = 1;
            _activityContext.RunOnUiThread(() =>
            {
                FeedPlaying?.Invoke(this, new EventArgs());
            });
        }
        public event EventHandler<FeedDisconnectedEventArgs> FeedDisconnected;
        public event EventHandler<EventArgs> FeedPlaying;
        private async void MediaPlayerOnEndReached(object sender, EventArgs e)
        {
            OnDisconnected();

            await ReplayIfNeeded();
        }

        private async void MediaPlayerOnEncounteredError(object sender, EventArgs e)
        {
            OnDisconnected();

            await ReplayIfNeeded();
        }

        private void OnDisconnected()
        {
            // Reports the count as it stands before ReplayIfNeeded raises it.
            var args = new FeedDisconnectedEventArgs(_numberOfFailedAttempts);
            _activityContext.RunOnUiThread(() =>
            {
                FeedDisconnected?.Invoke(this, args);
            });
        }

        private async Task ReplayIfNeeded()
        {
            try
            {
                if (AutoReconnect)
                {
                    // Raised before NextWaitInterval is read, so a count of 3 becomes 4 and the
                    // wait is 30 s.
                    _numberOfFailedAttempts++;
                    await Task.Delay(TimeSpan.FromSeconds((double) NextWaitInterval), _reconnectCancellationToken.Token);

                    Play();
                }
            }
            catch (TaskCanceledException)
            {
            }
        }
    }
}
