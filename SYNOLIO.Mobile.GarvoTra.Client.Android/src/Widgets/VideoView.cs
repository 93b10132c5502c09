using Android.Content;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.Util;
using Android.Views;
using Android.Widget;


using Rectangle = Android.Graphics.Rect;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets;

/// <summary>
/// Disposable, so the owner disposes it once the view is no longer used.
/// </summary>
public interface IVideoView : IDisposable
{
    public event EventHandler<FeedDisconnectedEventArgs> FeedDisconnected;
    public event EventHandler<EventArgs> FeedPlaying;

    /// <summary>
    /// NumberOfCameras bounds the feeds offered, and FeedId reports the one currently selected.
    /// </summary>
    int NumberOfCameras { get; }
    bool IsStreamReady { get; }
    bool IsUsbMode { get; }
    int FeedId { get; }
    void Init();
    void Play();
    void Stop();
    /// <summary>
    /// Restarts the feed once we are back from usbsn querying page.
    /// </summary>
    void RestartAfterSnapshot();
    void SetFeed(int feed);
    void SwapFeed(int feed);
    int GetDefaultFeed();

    /// <summary>
    /// Completes asynchronously with the snapshot as raw bytes.
    /// </summary>
    Task<byte[]> TakeSnapshot();
}

public enum BitmapStretch
{
    /// <summary>
    /// No scaling, and any excess area is clipped.
    /// </summary>
    None,

    /// <summary>
    /// The image is stretched to fill the region it is displayed in.
    /// </summary>
    Fill,

    /// <summary>
    /// Scale the image to fit the region it is displayed in but maintain the image’s aspect ratio and position it within that region. Display any excess area outside the image as blank.
    /// </summary>
    Uniform,

    /// <summary>
    /// Scale the image to fill the region it is displayed but maintain the image’s aspect ratio and position it within that region. Clip any excess area outside the image
    /// </summary>
    UniformToFill,
    /// <summary>
    /// These aliases share values with Uniform and UniformToFill, so ToString may return either
    /// name for the same value.
    /// </summary>
    AspectFit = Uniform,
    AspectFill = UniformToFill
}

/// <summary>
/// Places the bitmap within its region when the stretch mode leaves spare space.
/// </summary>
public enum BitmapAlignment
{
    Start,
    Center,
    End,
}
