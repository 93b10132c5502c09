/*
 * Presents the shared RTSP player held by ApplicationManager as an IVideoView, relaying its
 * Playing and Disconnected events to this view's FeedPlaying and FeedDisconnected on the
 * activity's UI thread. Play attaches the relays. Stop removes them before stopping the player and
 * disposing the view, so the two calls should be paired. The playback, feed and snapshot methods
 * catch exceptions and broadcast them as notification messages instead of throwing, returning 0 or
 * null where a value is expected. Init must run before GetDefaultFeed because it creates the DVR
 * service.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Services;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Android;
using SYNOLIO.Mobile.Client.RTSP;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using View = global::Android.Views.View;
    public class RtspView: View, IVideoView
    {
        private IDvrService _dvrService;
        /// <summary>
        /// Set only by the MobileActionBarActivity constructor; the other constructors leave it
        /// null.
        /// </summary>
        private readonly MobileActionBarActivity _activityContext;
        public RtspView(MobileActionBarActivity context) : base(context)
        {
            _activityContext = context;
            // Sized to fill its parent in both directions.
            LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        }

        public RtspView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RtspView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected RtspView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<FeedDisconnectedEventArgs> FeedDisconnected;
        public event EventHandler<EventArgs> FeedPlaying;
        public bool IsStreamReady { get; private set; }
        public bool IsUsbMode => false;
        public int FeedId { get; private set; }

        public int NumberOfCameras => 2;

        public void Init()
        {
            _dvrService = new DvrService();
        }

        public void Play()
        {
            try
            {
                // Each call adds another subscription of each handler, so repeated Play calls
                // without Stop make each manager event raise the view's event once per call.
                ApplicationManager.Instance.RtspManager.Playing += MediaPlayerOnPlaying;
                ApplicationManager.Instance.RtspManager.Disconnected += MediaPlayerOnDisconnected;

                // If the shared player is not running, listeners get a disconnection at once,
                // carrying the manager's current failure count, instead of waiting for the next
                // manager event.
                if (!ApplicationManager.Instance.RtspManager.IsPlaying)
                {
                    OnDisconnected(ApplicationManager.Instance.RtspManager.NumberOfFailedAttempts);
                }

                // Marked ready once the relays are attached, whether or not the player is running.
                IsStreamReady = true;
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error starting while starting the camera feed: {0}", e));
            }
        }

        public void Stop()
        {
            try
            {
                // Detaching first means events the manager raises while stopping no longer reach
                // this view.
                ApplicationManager.Instance.RtspManager.Playing -= MediaPlayerOnPlaying;
                ApplicationManager.Instance.RtspManager.Disconnected -= MediaPlayerOnDisconnected;

                ApplicationManager.Instance.RtspManager.StopPlayer();
                // Releases this view after the shared player has been stopped.
                Dispose();

                IsStreamReady = false;
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error while stoping the camera feed: {0}", e));
            }
        }

        public void RestartAfterSnapshot()
        {
            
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
                // Only records the new id and stops the shared player; nothing here starts
                // playback of the new feed.
                ApplicationManager.Instance.RtspManager.StopPlayer();
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error while swapping the camera feed: {0}", e));
            }
        }

        public int GetDefaultFeed()
        {
            try
            {
                // Front covers Front, USB and any unlisted value; only Back selects the back
                // camera.
                int defaultCamera = _dvrService.FrontCameraId;

                switch (GarvoTraConfigurationCollection.Instance.DefaultCamera)
                {
                    case GarvoTraConfigurationCollection.CameraEnum.Front:
                        defaultCamera = _dvrService.FrontCameraId;
                        break;

                    case GarvoTraConfigurationCollection.CameraEnum.Back:
                        defaultCamera = _dvrService.BackCameraId;
                        break;

                    case GarvoTraConfigurationCollection.CameraEnum.USB:
                        defaultCamera = _dvrService.FrontCameraId;
                        break;
                }

                return defaultCamera;
            }
            catch (Exception e)
            {
                // Also reached if Init has not run, since _dvrService is then null; the caller
                // gets 0 instead of a camera id.
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error while getting the default camera feed: {0}", e));

                return 0;
            }
        }

        protected virtual void MediaPlayerOnPlaying(object sender, EventArgs e)
        {
            // Marshals to the activity's UI thread; unlike OnDisconnected this has no catch, so a
            // null activity context throws here.
            _activityContext.RunOnUiThread(() =>
            {
                FeedPlaying?.Invoke(this, new EventArgs());
            });
        }

        private void MediaPlayerOnDisconnected(object sender, RtspDisconnectedEventArgs e)
        {
            OnDisconnected(e.NumberOfFailedAttempts);
        }

        public Task<byte[]> TakeSnapshot()
        {
            try
            {
                // Returns the manager's task unawaited, so the catch only sees exceptions thrown
                // before the task is produced; faults inside the task reach the caller's await.
                return ApplicationManager.Instance.RtspManager.TakeSnapshot();
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error while capturing the camera feed: {0}", e));

                // Callers get null instead of a task and must check before awaiting.
                return null;
            }
        }

        private void OnDisconnected(int numberOfFailedAttempts)
        {
            try
            {
                // The args are built before dispatch, so the reported count is fixed at the time
                // of the call.
                var args = new FeedDisconnectedEventArgs(numberOfFailedAttempts);

                _activityContext.RunOnUiThread(() => { FeedDisconnected?.Invoke(this, args); });
            }
            catch (Exception e)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage(
                    $"Error while disconnecting the camera feed: {0}", e));
            }
        }
    }

   
}
