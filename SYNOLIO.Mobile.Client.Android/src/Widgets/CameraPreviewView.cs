using System;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.Runtime;
using Android.Views;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Client.Android.Widgets;
public class CameraPreviewView : SurfaceView, ISurfaceHolderCallback {

    readonly ISurfaceHolder _Holder;
    readonly Camera _Camera;
    readonly MobileActionBarActivity _context;
    /// <summary>
    /// Add a preview of the device camera to the container
    /// </summary>
    /// <param name="context"></param>
    /// <param name="camera"></param>
    public CameraPreviewView(MobileActionBarActivity context, Camera camera) : base(context) {
        _context = context;
        _Camera = camera;

        _Holder = Holder;
        // Without this registration the surface callbacks below never arrive.
        _Holder.AddCallback(this);
    }

    /// <summary>
    /// Restarts the camera preview on the created surface
    /// </summary>
    /// <param name="holder"></param>
    public void SurfaceCreated(ISurfaceHolder holder) {
        try {
            // The preview is stopped before being moved to the new surface. With no camera each
            // call does nothing.
            _Camera?.StopPreview();
            _Camera?.SetPreviewDisplay(holder);
            _Camera?.StartPreview();
        }
        catch (Exception ex) {
            ((IBroadcaster)ApplicationManager.Instance).Broadcast(new NotificationMessage("SurfaceCreated Exception", ex));
        }
    }

    /// <summary>
    /// Nothing to do when the surface is destroyed
    /// </summary>
    /// <param name="holder"></param>
    public void SurfaceDestroyed(ISurfaceHolder holder) {
    }

    /// <summary>
    /// Restarts the camera preview on the current surface holder when the surface changes
    /// </summary>
    /// <param name="holder"></param>
    /// <param name="format"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    public void SurfaceChanged(ISurfaceHolder holder, Format format, int w, int h) {
        // Returns when there is no surface yet to draw on.
        if (_Holder.Surface == null) return;
        try {
            _Camera?.StopPreview();
            // Uses the holder stored at construction, which is the one registered for these
            // callbacks.
            _Camera?.SetPreviewDisplay(_Holder);
            _Camera?.StartPreview();
        }
        catch (Exception ex) {
            ((IBroadcaster)ApplicationManager.Instance).Broadcast(new NotificationMessage("SurfaceCreated Exception", ex));
        }
    }

}
