/*
 * Hosts a USB Video Class camera inside a FrameLayout and exposes it through the IVideoView
 * contract. Play finds the first attached device with a video interface and asks for USB
 * permission if needed; the answer arrives through a broadcast receiver that Init registers.
 * StartUvcCamera then adds a UsbPreviewView, takes a partial wake lock, starts a stall watchdog
 * and opens the camera on a background task. Each new Bitmap replaces the current frame under a
 * lock and goes to the preview view, and the previous frame is recycled; TakeSnapshot JPEG-encodes
 * a copy of the current frame. Errors and stalls restart the stream up to twice in a row without a
 * frame before FeedDisconnected is raised, and StopUsbCamera tears all of it down.
 */
using System;
using System.IO;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Nio;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client.Android;
using UsbClass = Android.Hardware.Usb.UsbClass;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets
{
    using Log = global::Android.Util.Log;
    using View = global::Android.Views.View;
    public class UsbCameraView : FrameLayout, IVideoView, IDisposable
    {
        /// <summary>
        /// Action string shared by the permission PendingIntent and the receiver's IntentFilter, so
        /// the two must stay identical.
        /// </summary>
        private const string ActionUsbPermission = "com.amcsgroup.garvotra.USB_PERMISSION";
        private const string LogTag = "UsbCameraView";

        /// <summary>
        /// Activity used for system services, UI-thread marshalling, receiver registration and
        /// diagnostic broadcasts.
        /// </summary>
        private readonly MobileActionBarActivity _context;
        /// <summary>
        /// Non-null from StartUvcCamera until StopUsbCamera; Play treats non-null as "starting or
        /// streaming", and the background open compares against it to detect a stop.
        /// </summary>
        private UvcCamera _uvcCamera;
        /// <summary>
        /// Latest frame owned by this view; it is swapped under _frameLock and recycled when
        /// replaced or on stop.
        /// </summary>
        private volatile Bitmap _currentUsbFrame;
        /// <summary>
        /// Set by the receiver on a denied result, cleared on a granted one; Play returns early
        /// while it is set.
        /// </summary>
        private bool _usbPermissionDenied;
        /// <summary>
        /// True between a permission request and its broadcast result, so repeated Play calls do
        /// not issue duplicate requests.
        /// </summary>
        private bool _usbPermissionPending;
        private UsbPreviewView _usbPreviewView;
        private readonly object _frameLock = new object();
        private UsbPermissionReceiver _permissionReceiver;
        /// <summary>
        /// Written by the frame callback and read by the watchdog to measure how long the stream
        /// has gone without frames.
        /// </summary>
        private DateTime _lastUsbFrameTime;
        private System.Timers.Timer _usbWatchdogTimer;
        /// <summary>
        /// Id of the single status TextView currently shown, or 0 when there is none.
        /// </summary>
        private int _messageViewId;
        /// <summary>
        /// Counts restarts since the last received frame; OnUsbNewFrame resets it, so only
        /// consecutive failures reach the limit.
        /// </summary>
        private int _midStreamRestartCount;
        /// <summary>
        /// With 2, a third consecutive error or stall without a frame in between falls back instead
        /// of restarting.
        /// </summary>
        private const int MaxMidStreamRestarts = 2;
        private PowerManager.WakeLock _wakeLock;

        #region IVideoView
        /// <summary>
        /// This view has no numbered feeds, so it reports a fixed -1 and a single camera.
        /// </summary>
        public int FeedId { get { return -1; } }

        public int NumberOfCameras { get { return 1; } }

        /// <summary>
        /// Set true only once the background open has started streaming for the current camera;
        /// every stop and failure path clears it.
        /// </summary>
        public bool IsStreamReady { get; private set; }

        /// <summary>
        /// Indicates that this view is hosting a USB/UVC camera stream.
        /// </summary>
        public bool IsUsbMode { get { return true; } }
        #endregion

        public UsbCameraView(MobileActionBarActivity context) : base(context)
        {
            _context = context;
        }

        public event EventHandler<FeedDisconnectedEventArgs> FeedDisconnected;
        public event EventHandler<EventArgs> FeedPlaying;

        /// <summary>
        /// Fired when USB permission is denied. Parent should fall back to native camera.
        /// </summary>
        internal event EventHandler PermissionDenied;

        /// <summary>
        /// Fired when no UVC device is found. Parent should fall back to native camera.
        /// </summary>
        internal event EventHandler DeviceNotFound;

        /// <summary>
        /// Must run before Play so the permission result broadcast has a receiver; Dispose
        /// unregisters it.
        /// </summary>
        public void Init()
        {
            RegisterPermissionReceiver();
        }

        /// <summary>
        /// Feed selection has no effect here; GetDefaultFeed returns the same -1 as FeedId.
        /// </summary>
        public void SetFeed(int feed) { }

        public void SwapFeed(int feed) { }

        public int GetDefaultFeed() { return -1; }

        public void Play()
        {
            _context.Broadcast(new NotificationMessage("UsbCameraView.Play() called"));

            ClearMessageView();

            // A denied or still outstanding permission request blocks starting; the receiver
            // clears pending and starts the camera itself when permission is granted.
            if (_usbPermissionPending || _usbPermissionDenied)
            {
                _context.Broadcast(new NotificationMessage($"UsbCameraView.Play(): Skipping (pending={_usbPermissionPending}, denied={_usbPermissionDenied})"));
                return;
            }
            // Guards against a second UvcCamera while one is opening on the background task or
            // already streaming.
            if (_uvcCamera != null)
            {
                _context.Broadcast(new NotificationMessage("UsbCameraView.Play(): Camera already starting or streaming, skipping"));
                return;
            }

            var device = FindUvcDevice();
            if (device == null)
            {
                _context.Broadcast(new NotificationMessage("UsbCameraView.Play(): No UVC device found, falling back to native camera"));
                IsStreamReady = false;
                ShowMessage("No USB camera found. Make sure a UVC Camera is connected");
                DeviceNotFound?.Invoke(this, EventArgs.Empty);
                return;
            }

            // ProductName may be null for some devices, so the system device path is used as a
            // fallback label.
            var deviceName = device.ProductName ?? device.DeviceName;
            _context.Broadcast(new NotificationMessage($"UsbCameraView.Play(): Found device {deviceName} VID:{device.VendorId:X4} PID:{device.ProductId:X4}"));

            var usbManager = (UsbManager)_context.GetSystemService(Context.UsbService);
            // With permission already held the camera starts right away; otherwise the start is
            // deferred to UsbPermissionReceiver.OnReceive.
            if (usbManager.HasPermission(device))
            {
                _context.Broadcast(new NotificationMessage("UsbCameraView.Play(): Permission granted, starting camera"));
                StartUvcCamera(device, usbManager);
            }
            else
            {
                _usbPermissionPending = true;
                _context.Broadcast(new NotificationMessage("UsbCameraView.Play(): Requesting USB permission"));
                RequestUsbPermission(device, usbManager);
            }
        }

        public void Stop()
        {
            // Exceptions are broadcast rather than rethrown, so RestartAfterSnapshot still reaches
            // Play after a failed stop.
            try
            {
                IsStreamReady = false;
                StopUsbCamera();
            }
            catch (Exception e)
            {
                _context.Broadcast(new NotificationMessage("StopUsbCameraPreview", e));
            }
        }

        /// <summary>
        /// Also the restart path for mid-stream errors and watchdog stalls: a full teardown
        /// followed by a fresh device lookup and permission check.
        /// </summary>
        public void RestartAfterSnapshot()
        {
            Stop();
            Play();
        }

        public Task<byte[]> TakeSnapshot()
        {
            Bitmap bitmapToSave;
            // The frame is read and copied under _frameLock so OnUsbNewFrame or StopUsbCamera
            // cannot swap it out during the copy; a missing or recycled frame yields an empty
            // array.
            lock (_frameLock)
            {
                var current = _currentUsbFrame;
                if (current == null || current.IsRecycled)
                    return Task.FromResult(Array.Empty<byte>());
                // The copy is owned by this method and lets the live frame keep being replaced
                // while the JPEG is encoded outside the lock.
                bitmapToSave = current.Copy(current.GetConfig(), false);
            }
            if (bitmapToSave == null)
                return Task.FromResult(Array.Empty<byte>());
            // Encoding runs synchronously and the result is wrapped in a completed task; the copy
            // is always recycled afterwards, even if Compress throws.
            try
            {
                using var stream = new MemoryStream();
                // JPEG at quality 80 out of 100.
                bitmapToSave.Compress(Bitmap.CompressFormat.Jpeg, 80, stream);
                return Task.FromResult(stream.ToArray());
            }
            finally
            {
                bitmapToSave.Recycle();
                bitmapToSave.Dispose();
            }
        }

        #region Detection

        /// <summary>
        /// A device counts as a camera if any of its interfaces reports the USB video class; other
        /// interfaces such as audio are ignored.
        /// </summary>
        internal static bool IsUvcCamera(UsbDevice device)
        {
            for (var i = 0; i < device.InterfaceCount; i++)
            {
                var iface = device.GetInterface(i);
                if (iface != null && iface.InterfaceClass == UsbClass.Video)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the USB service or its device list is unavailable, otherwise the first
        /// video-class device in dictionary order.
        /// </summary>
        private UsbDevice FindUvcDevice()
        {
            var usbManager = (UsbManager)_context.GetSystemService(Context.UsbService);
            if (usbManager?.DeviceList == null) return null;

            return usbManager.DeviceList.Values.FirstOrDefault(device => IsUvcCamera(device));
        }

        #endregion

        #region Usb permission

        /// <summary>
        /// SetPackage limits delivery of the result to this app's own receiver.
        /// </summary>
        private void RequestUsbPermission(UsbDevice device, UsbManager usbManager)
        {
            var permissionIntent = new Intent(ActionUsbPermission);
            permissionIntent.SetPackage(_context.PackageName);
            // The PendingIntent is mutable because the system adds the granted flag and device
            // extras to it before broadcasting.
            var piFlags = PendingIntentFlags.Mutable;
            var pendingIntent = PendingIntent.GetBroadcast(_context, 0, permissionIntent, piFlags);
            usbManager.RequestPermission(device, pendingIntent);
        }

        #endregion

        #region UVC camera

        /// <summary>
        /// Called from Play or from the permission receiver, both on the UI thread; handlers are
        /// wired before the background open so no frame or error is missed.
        /// </summary>
        internal void StartUvcCamera(UsbDevice device, UsbManager usbManager)
        {
            try
            {
                _uvcCamera = new UvcCamera(device, usbManager);
                _uvcCamera.OnNewFrame += OnUsbNewFrame;
                // Errors are marshalled to the UI thread; they trigger a restart only once the
                // stream was ready, and before that they are only broadcast here.
                _uvcCamera.OnError += (msg) =>
                {
                    _context.RunOnUiThread(() =>
                    {
                        _context.Broadcast(new NotificationMessage("USB Camera error: " + msg));
                        if (IsStreamReady)
                        {
                            _midStreamRestartCount++;
                            if (_midStreamRestartCount <= MaxMidStreamRestarts)
                            {
                                _context.Broadcast(new NotificationMessage($"USB camera mid-stream failure detected. Restart attempt {_midStreamRestartCount}/{MaxMidStreamRestarts}."));
                                RestartAfterSnapshot();
                            }
                            else
                            {
                                _context.Broadcast(new NotificationMessage("USB camera mid-stream restart limit reached. Falling back."));
                                IsStreamReady = false;
                                Stop();
                                FeedDisconnected?.Invoke(this, new FeedDisconnectedEventArgs(_midStreamRestartCount));
                            }
                        }
                    });
                };
                _uvcCamera.OnStatus += (msg) =>
                {
                    _context.RunOnUiThread(() =>
                    {
                        _context.Broadcast(new NotificationMessage("USB Camera: " + msg));
                    });
                };
                // The preview fills this frame layout; StopUsbCamera removes and drops it.
                _usbPreviewView = new UsbPreviewView(_context);
                this.AddView(_usbPreviewView, new FrameLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.MatchParent));

                AcquireWakeLock();
                // Resetting the timestamp keeps the watchdog from counting time before this start
                // as a stall.
                _lastUsbFrameTime = DateTime.UtcNow;

                StartUsbWatchdog();

                // Open camera on background thread to avoid blocking UI
                var camera = _uvcCamera;
                // Capturing the instance in a local lets the task compare it against _uvcCamera
                // later, even after a stop clears or replaces the field.
                Task.Run(() => OpenAndStreamCamera(camera));
            }
            catch (Exception e)
            {
                HandleCameraError(e, _uvcCamera);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; every UI change and event is posted back through
        /// RunOnUiThread.
        /// </summary>
        private void OpenAndStreamCamera(UvcCamera camera)
        {
            try
            {
                var opened = camera.Open();
                if (!opened)
                {
                    // A false result from Open is handled separately from a thrown exception, but
                    // both end in FeedDisconnected.
                    _context.RunOnUiThread(() => HandleCameraOpenFailure(camera));
                    return;
                }

                // Bail out if a stop was requested between Open and here
                if (_uvcCamera != camera)
                {
                    camera.Dispose();
                    return;
                }

                // A stop can still occur after this point, so readiness is only set on the UI
                // thread if this camera is still current.
                camera.StartStreaming();

                _context.RunOnUiThread(() =>
                {
                    if (_uvcCamera == camera)
                    {
                        IsStreamReady = true;
                        FeedPlaying?.Invoke(this, EventArgs.Empty);
                    }
                });
            }
            catch (Exception ex)
            {
                _context.RunOnUiThread(() => HandleCameraError(ex, camera));
            }
        }

        /// <summary>
        /// If a stop already replaced or cleared the camera, only the orphaned instance is disposed
        /// and the current state is left untouched.
        /// </summary>
        private void HandleCameraOpenFailure(UvcCamera camera)
        {
            if (_uvcCamera == camera)
                StopUsbCamera();
            else
                camera.Dispose();
            IsStreamReady = false;
            ShowMessage("Failed to open USB camera.");
            // The disconnect argument is fixed at 1 for open failures, unlike the restart paths
            // that pass the restart count.
            FeedDisconnected?.Invoke(this, new FeedDisconnectedEventArgs(1));
        }

        /// <summary>
        /// Also used for exceptions thrown synchronously inside StartUvcCamera, where camera is
        /// whatever _uvcCamera held at that moment.
        /// </summary>
        private void HandleCameraError(Exception ex, UvcCamera camera)
        {
            IsStreamReady = false;
            _context.Broadcast(new NotificationMessage("StartUsbCameraPreview", ex));

            // The failed camera is cleaned up only if it is still current or nothing is current; a
            // newer camera started meanwhile is not stopped.
            if (camera != null && (_uvcCamera == camera || _uvcCamera == null))
            {
                if (_uvcCamera == camera)
                    StopUsbCamera();
                else
                    try { camera.Dispose(); } catch (Exception e) { Log.Warn(LogTag, $"UvcCamera dispose failed: {e.Message}"); }
            }

            ShowMessage($"USB camera error: {ex.Message}");
            FeedDisconnected?.Invoke(this, new FeedDisconnectedEventArgs(1));
        }

        #endregion

        #region Frame handling

        /// <summary>
        /// Each frame refreshes the watchdog timestamp and resets the restart counter, so a
        /// recovered stream gets a fresh allowance of two restarts.
        /// </summary>
        private void OnUsbNewFrame(Bitmap bmp)
        {
            _lastUsbFrameTime = DateTime.UtcNow;
            _midStreamRestartCount = 0;
            Bitmap previous;
            lock (_frameLock)
            {
                // Only the reference swap happens under _frameLock; TakeSnapshot reads under the
                // same lock.
                previous = _currentUsbFrame;
                _currentUsbFrame = bmp;
            }
            _usbPreviewView?.SetFrame(bmp);
            // Recycle previous bitmap after new bitmap is published to the widget —
            // prevents the recycled-drawing exception during OnDraw.
            if (previous != null && previous != bmp)
            {
                // With a preview present, recycling goes through its _bitmapLock so it waits for
                // any draw of that bitmap in progress.
                if (_usbPreviewView != null)
                    _usbPreviewView.RecycleBitmap(previous);
                else if (!previous.IsRecycled)
                {
                    previous.Recycle();
                    previous.Dispose();
                }
            }
        }

        /// <summary>
        /// Order matters: watchdog and wake lock go first, then the camera is unsubscribed and
        /// disposed so no new frame arrives while the last one is released.
        /// </summary>
        private void StopUsbCamera()
        {
            _context.Broadcast(new NotificationMessage("UsbCameraView.StopUsbCamera: stopping camera, watchdog, and wake lock"));
            StopUsbWatchdog();
            ReleaseWakeLock();
            if (_uvcCamera != null)
            {
                _uvcCamera.OnNewFrame -= OnUsbNewFrame;
                _uvcCamera.Dispose();
                // Clearing the field is what the background open checks to abandon a camera that
                // was stopped during Open.
                _uvcCamera = null;
            }
            Bitmap bitmapToRecycle;
            lock (_frameLock)
            {
                bitmapToRecycle = _currentUsbFrame;
                _currentUsbFrame = null;
            }
            // Release view's reference so it won't hold a recycled bitmap during redraw
            if (_usbPreviewView != null)
            {
                // The preview drops its reference before the bitmap is recycled, so a later OnDraw
                // sees null instead of a recycled bitmap.
                _usbPreviewView.SetFrame(null);
                if (bitmapToRecycle != null) { _usbPreviewView.RecycleBitmap(bitmapToRecycle); bitmapToRecycle = null; }
                this.RemoveView(_usbPreviewView);
                _usbPreviewView = null;
            }
            // Only reached when no preview existed to recycle the last frame through it.
            if (bitmapToRecycle != null && !bitmapToRecycle.IsRecycled) { bitmapToRecycle.Recycle(); bitmapToRecycle.Dispose(); }
            ClearMessageView();
        }

        /// <summary>
        /// Any previous timer is stopped first, so at most one watchdog is active.
        /// </summary>
        private void StartUsbWatchdog()
        {
            StopUsbWatchdog();
            // System.Timers raises Elapsed on a thread-pool thread, not the UI thread.
            _usbWatchdogTimer = new System.Timers.Timer(300_000); // 5 minutes
            _usbWatchdogTimer.Elapsed += OnUsbWatchdogElapsed;
            _usbWatchdogTimer.AutoReset = true;
            _usbWatchdogTimer.Start();
        }

        private void StopUsbWatchdog()
        {
            if (_usbWatchdogTimer != null)
            {
                _usbWatchdogTimer.Stop();
                _usbWatchdogTimer.Elapsed -= OnUsbWatchdogElapsed;
                _usbWatchdogTimer.Dispose();
                _usbWatchdogTimer = null;
            }
        }

        /// <summary>
        /// Ticks every 300 s but only acts on a gap longer than 300 s; a frame at t=10 s gives 290
        /// s at the first tick (no action) and 590 s at the second, which triggers a restart.
        /// </summary>
        private void OnUsbWatchdogElapsed(object sender, ElapsedEventArgs e)
        {
            // Skips while the camera is still opening or already stopped.
            if (_uvcCamera == null || !IsStreamReady) return;

            var elapsedSeconds = (DateTime.UtcNow - _lastUsbFrameTime).TotalSeconds;
            if (elapsedSeconds > 300)
            {
                _midStreamRestartCount++;
                if (_midStreamRestartCount <= MaxMidStreamRestarts)
                {
                    _context.Broadcast(new NotificationMessage($"USB camera stream stalled ({elapsedSeconds:F0}s without frames). Restart attempt {_midStreamRestartCount}/{MaxMidStreamRestarts}."));
                    // The restart is posted to the UI thread because Stop and Play change views.
                    _context.RunOnUiThread(() => RestartAfterSnapshot());
                }
                else
                {
                    _context.Broadcast(new NotificationMessage("USB camera watchdog restart limit reached. Falling back."));
                    _context.RunOnUiThread(() =>
                    {
                        IsStreamReady = false;
                        Stop();
                        FeedDisconnected?.Invoke(this, new FeedDisconnectedEventArgs(_midStreamRestartCount));
                    });
                }
            }
        }

        #endregion

        #region WakeLock

        /// <summary>
        /// A partial wake lock keeps the CPU running while streaming; it is created once and reused
        /// across restarts.
        /// </summary>
        private void AcquireWakeLock()
        {
            if (_wakeLock == null)
            {
                var powerManager = (PowerManager)_context.GetSystemService(Context.PowerService);
                _wakeLock = powerManager.NewWakeLock(WakeLockFlags.Partial, "UsbCameraView:Stream");
            }
            // The IsHeld checks keep acquire and release paired, since Android wake locks are
            // reference-counted by default.
            if (!_wakeLock.IsHeld)
            {
                _wakeLock.Acquire();
            }
        }

        private void ReleaseWakeLock()
        {
            if (_wakeLock != null && _wakeLock.IsHeld)
            {
                _wakeLock.Release();
            }
        }

        #endregion

        #region Messages

        /// <summary>
        /// Replaces any previous message, so at most one status TextView is shown at a time.
        /// </summary>
        private void ShowMessage(string text)
        {
            ClearMessageView();
            _messageViewId = View.GenerateViewId();
            this.AddView(new TextView(_context) { Text = text, Id = _messageViewId });
        }

        private void ClearMessageView()
        {
            // GenerateViewId never returns 0, so 0 safely means that no message is shown.
            if (_messageViewId > 0)
            {
                var existing = FindViewById<TextView>(_messageViewId);
                if (existing != null)
                    this.RemoveView(existing);
                _messageViewId = 0;
            }
        }

        #endregion

        #region Permission receiver

        /// <summary>
        /// Each call creates and registers a new receiver instance held in _permissionReceiver.
        /// </summary>
        private void RegisterPermissionReceiver()
        {
            _permissionReceiver = new UsbPermissionReceiver(this);
            var filter = new IntentFilter(ActionUsbPermission);

            // Android 13+: register as not exported, the broadcast is internal-only
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                _context.RegisterReceiver(_permissionReceiver, filter, ReceiverFlags.NotExported);
            }
            else
            {
                _context.RegisterReceiver(_permissionReceiver, filter);
            }
        }

        private void UnregisterPermissionReceiver()
        {
            if (_permissionReceiver != null)
            {
                // Unregistering a receiver Android no longer knows about throws, so the failure is
                // logged and the reference is still cleared.
                try { _context.UnregisterReceiver(_permissionReceiver); }
                catch (Exception e) { Log.Warn(LogTag, $"UnregisterReceiver(permission) failed: {e.Message}"); }
                _permissionReceiver = null;
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Hides the base Dispose so callers of this type run the teardown below.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The managed teardown stops the camera and unregisters the receiver before the base view
        /// is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                UnregisterPermissionReceiver();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// BroadcastReceiver that handles USB permission result
        /// </summary>
        private class UsbPermissionReceiver : BroadcastReceiver
        {
            private readonly UsbCameraView _cameraView;

            public UsbPermissionReceiver(UsbCameraView cameraView)
            {
                _cameraView = cameraView;
            }

            /// <summary>
            /// Runs on the main thread, so it can call StartUvcCamera and raise events directly.
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                if (intent.Action != ActionUsbPermission) return;

                var granted = intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false);
                var device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                // Pending is cleared before either branch so a later Play is not blocked by a
                // finished request.
                _cameraView._usbPermissionPending = false;

                var deviceName = device?.ProductName ?? device?.DeviceName ?? "unknown";

                if (granted && device != null)
                {
                    _cameraView._context.Broadcast(new NotificationMessage("UsbPermissionReceiver: permission granted for " + deviceName));
                    _cameraView._usbPermissionDenied = false;
                    var usbManager = (UsbManager)_cameraView._context.GetSystemService(Context.UsbService);
                    // The camera is started directly instead of through Play, using the device
                    // from the intent.
                    _cameraView.StartUvcCamera(device, usbManager);
                }
                else
                {
                    _cameraView._context.Broadcast(new NotificationMessage($"UsbPermissionReceiver: permission denied for {deviceName} (granted={granted}, device={(device != null ? "present" : "null")})"));
                    _cameraView._usbPermissionDenied = true;
                    // A missing device extra is treated as denial even when the granted flag is
                    // true.
                    _cameraView.PermissionDenied?.Invoke(_cameraView, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Native View subclass that draws USB camera preview frames onto a Canvas.
    /// </summary>
    public class UsbPreviewView : View
    {
        private const string LogTag = "UsbPreviewView";
        /// <summary>
        /// Written by SetFrame from the camera callback and read by OnDraw on the UI thread.
        /// </summary>
        private volatile Bitmap _frameBitmap;
        private readonly Paint _paint = new Paint(PaintFlags.FilterBitmap);
        private readonly RectF _destRect = new RectF();
        /// <summary>
        /// Shared by RecycleBitmap and the draw call so a bitmap is never recycled while DrawBitmap
        /// is using it.
        /// </summary>
        private readonly object _bitmapLock = new object();

        public UsbPreviewView(Context context) : base(context) { }

        /// <summary>
        /// PostInvalidate can be called off the UI thread and schedules OnDraw, which reads
        /// whatever frame is current at that time.
        /// </summary>
        public void SetFrame(Bitmap bmp)
        {
            _frameBitmap = bmp;
            PostInvalidate();
        }

        /// <summary>
        /// Recycles a previous bitmap after the widget has stopped drawing it.
        /// Called by the camera view after swapping frames.
        /// </summary>
        internal void RecycleBitmap(Bitmap bmp)
        {
            if (bmp == null) return;
            lock (_bitmapLock)
            {
                if (!bmp.IsRecycled)
                    bmp.Recycle();
                bmp.Dispose();
            }
        }

        /// <summary>
        /// The bitmap reference is read once into a local so a concurrent SetFrame cannot change it
        /// halfway through the draw.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            var bmp = _frameBitmap;
            if (bmp == null) return;

            try
            {
                // Quick pre-check; the lock below guards the actual draw
                if (bmp.IsRecycled) return;

                var viewW = Width;
                var viewH = Height;
                var bmpW = bmp.Width;
                var bmpH = bmp.Height;
                // Zero sizes are skipped both to avoid dividing by zero and because there is
                // nothing to draw before layout.
                if (viewW <= 0 || viewH <= 0 || bmpW <= 0 || bmpH <= 0) return;

                // Fit bitmap into view preserving aspect ratio
                var scale = System.Math.Min((float)viewW / bmpW, (float)viewH / bmpH);
                var drawW = bmpW * scale;
                var drawH = bmpH * scale;
                var left = (viewW - drawW) / 2f;
                var top = (viewH - drawH) / 2f;
                _destRect.Set(left, top, left + drawW, top + drawH);

                // Lock ensures the background thread doesn't recycle between IsRecycled check and DrawBitmap
                lock (_bitmapLock)
                {
                    if (!bmp.IsRecycled)
                    {
                        canvas.DrawBitmap(bmp, null, _destRect, _paint);
                    }
                }
            }
            catch (Exception e) when (e is ObjectDisposedException || e is ArgumentException)
            {
                Log.Warn(LogTag, $"DrawBitmap failed: {e.Message}");
                // Stale bitmap — skip frame; next frame will draw correctly
            }
        }
    }
}
