/*
 * Wraps one video view in a frame, adding it as the only child. Subscriptions to the feed events
 * are forwarded straight to that view, so handlers attach to the video view itself.
 */
using Android.Content;
using Android.Widget;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;

/// <summary>
/// Frame that shows one video view and passes on its feed events.
/// </summary>
public class VideoFeedView : FrameLayout
{
    private readonly IVideoView videoView;

    public VideoFeedView(Context context, IVideoView videoView) : base(context)
    {
        this.videoView = videoView;
        AddView((global::Android.Views.View)videoView);
    }

    public event EventHandler<FeedDisconnectedEventArgs> FeedDisconnected
    {
        add { videoView.FeedDisconnected += value; }
        remove { videoView.FeedDisconnected -= value; }
    }

    public event EventHandler<EventArgs> FeedPlaying
    {
        add { videoView.FeedPlaying += value; }
        remove { videoView.FeedPlaying -= value; }
    }

    /// <summary>
    /// True only with two or more cameras.
    /// </summary>
    public bool CanSwitchCameras => videoView.NumberOfCameras > 1;

    /// <summary>
    /// Hides rather than overrides Dispose, so only a call through a VideoFeedView reference also
    /// disposes the video view.
    /// </summary>
    public new void Dispose()
    {
        videoView.Dispose();
        base.Dispose();
    }
}
