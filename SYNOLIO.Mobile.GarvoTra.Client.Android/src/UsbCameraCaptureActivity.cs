/*
 * A capture screen for a USB (UVC) camera, with its layout built in code. It takes the first
 * attached UVC device whose permission is already granted, and opens and streams it on a
 * background task. Each incoming frame replaces the current one under _frameLock and goes to the
 * preview. The capture button writes a copy of that frame as JPEG to the path given in the launch
 * intent and returns Ok. Pausing or destroying stops the camera, and a generation counter lets a
 * start that races with a stop dispose of its own camera. A detach broadcast or a
 * streaming-stopped error ends the screen through a one-time disconnect dialog.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware.Usb;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using System;
using System.IO;
using System.Linq;

namespace SYNOLIO.Mobile.GarvoTra.Client.Android
{
    using Log = global::Android.Util.Log;

    [Activity(Exported = false)]
    public class UsbCameraCaptureActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra key for the file the JPEG is written to; it is read once in OnCreate.
        /// </summary>
        public const string ExtraOutputPath = "usb_camera_output_path";

        private const string LogTag = "UsbCamera";
        /// <summary>
        /// Guards swapping and copying _currentFrame between the camera's frame callback and the
        /// capture button.
        /// </summary>
        private readonly object _frameLock = new object();
        private SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UvcCamera _uvcCamera;
        private SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UsbPreviewView _previewView;
        /// <summary>
        /// The latest frame, also shown in the preview. It stays null until the first frame
        /// arrives, which the capture button treats as not ready.
        /// </summary>
        private volatile Bitmap _currentFrame;
        private string _outputPath;
        private UsbDetachReceiver _detachReceiver;
        /// <summary>
        /// Set by the first disconnect; it blocks repeat dialogs and stops OnResume from restarting
        /// the camera.
        /// </summary>
        private bool _disconnectHandled;
        /// <summary>
        /// True from a start attempt until StopCamera clears it, so another start in between
        /// returns at once.
        /// </summary>
        private volatile bool _cameraStarting;
        private readonly object _cameraLock = new object();
        /// <summary>
        /// Raised by every StopCamera under _cameraLock. A start task compares it with its captured
        /// value to learn whether a stop happened meanwhile.
        /// </summary>
        private int _cameraGeneration;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Used as-is by the capture; null if the launcher passed no extra.
            _outputPath = Intent.GetStringExtra(ExtraOutputPath);

            // Root layout
            var root = new LinearLayout(this)
            {
                Orientation = Orientation.Vertical
            };
            root.SetBackgroundColor(Color.Black);
            root.SetFitsSystemWindows(true);
            root.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // Camera preview area
            _previewView = new SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UsbPreviewView(this);
            // Height 0 with weight 1 gives the preview all the height the button bar leaves.
            root.AddView(_previewView, new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, 0, 1f));

            // Button bar
            var buttonBar = new LinearLayout(this)
            {
                Orientation = Orientation.Horizontal
            };
            buttonBar.SetGravity(GravityFlags.Center);
            // Converts dp to pixels: at a density of 2.0, 16 dp gives 32 px of padding and the 64
            // dp button gives 128 px.
            int barPadding = (int)(16 * Resources.DisplayMetrics.Density);
            buttonBar.SetPadding(barPadding, barPadding, barPadding, barPadding);

            // Capture button
            int circleSizePx = (int)(64 * Resources.DisplayMetrics.Density);
            var captureButton = new ImageButton(this);
            captureButton.SetBackgroundResource(Resource.Drawable.capture_button_circle);
            captureButton.SetImageDrawable(null);
            captureButton.Click += OnCaptureClick;
            buttonBar.AddView(captureButton, new LinearLayout.LayoutParams(circleSizePx, circleSizePx));

            // Cancel button
            var cancelButton = new Button(this, null, 0, Resource.Style.SimpleOrderMobile_Button);
            cancelButton.Text = "Cancel";
            cancelButton.Click += (s, e) =>
            {
                SetResult(Result.Canceled);
                Finish();
            };
            buttonBar.AddView(cancelButton, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

            root.AddView(buttonBar, new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

            SetContentView(root);
            Title = "USB Camera";
            // Registered before the camera starts, so a detach during startup is also seen.
            RegisterDetachReceiver();
            StartUsbCamera();
        }

        private void StartUsbCamera()
        {
            if (_cameraStarting) return;
            _cameraStarting = true;

            var usbManager = (UsbManager)GetSystemService(Context.UsbService);
            // Takes the first attached device that IsUvcCamera accepts; a null manager or device
            // list leads to the no-camera path.
            var uvcDevice = usbManager?.DeviceList?.Values
                .FirstOrDefault(device => SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UsbCameraView.IsUvcCamera(device));

            if (uvcDevice == null)
            {
                Log.Warn(LogTag, "No USB camera found");
                Toast.MakeText(this, "No USB camera detected. Please connect the camera and try again.",
                    ToastLength.Long).Show();
                SetResult(Result.Canceled);
                Finish();
                return;
            }

            // Permission must already be held, because none is requested here; without it the
            // screen closes as cancelled.
            if (!usbManager.HasPermission(uvcDevice))
            {
                Log.Warn(LogTag, "USB camera permission not granted");
                Toast.MakeText(this, "USB camera permission not granted. Please grant permission.",
                    ToastLength.Long).Show();
                SetResult(Result.Canceled);
                Finish();
                return;
            }

            // Captured on the UI thread before the task starts, so any StopCamera after this point
            // makes this start stale.
            int generation = _cameraGeneration;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // Construction, open and streaming all run off the UI thread.
                    var camera = new SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UvcCamera(uvcDevice, usbManager);
                    camera.OnNewFrame += OnNewFrame;
                    camera.OnError += msg =>
                    {
                        Log.Error(LogTag, "USB Camera error: " + msg);
                        // Only a "streaming stopped" message while a camera is set counts as a
                        // disconnect; other errors are only logged.
                        if (_uvcCamera != null && msg != null && msg.Contains("streaming stopped"))
                        {
                            RunOnUiThread(() => HandleCameraDisconnected());
                        }
                    };
                    camera.OnStatus += msg => { Log.Info(LogTag, "USB Camera: " + msg); };
                    // The camera is published only if no stop happened since the start; otherwise
                    // it is disposed here, where StopCamera never sees it. Example: the task
                    // captured 0, OnPause raised the counter to 1, so this task disposes its own
                    // camera.
                    lock (_cameraLock)
                    {
                        if (generation != _cameraGeneration)
                        {
                            camera.OnNewFrame -= OnNewFrame;
                            camera.Dispose();
                            return;
                        }
                        _uvcCamera = camera;
                    }
                    if (!camera.Open())
                    {
                        RunOnUiThread(() =>
                        {
                            // A failure from a start that has since been stopped is ignored, so a
                            // stale task can't close a paused or restarted screen.
                            if (generation != _cameraGeneration) return;
                            Log.Warn(LogTag, "Failed to open USB camera");
                            Toast.MakeText(this, "Failed to open USB camera. Please reconnect the camera and try again.",
                                ToastLength.Long).Show();
                            SetResult(Result.Canceled);
                            Finish();
                        });
                        return;
                    }
                    // Checked again because StopCamera may have run while Open was in progress.
                    // Streaming starts inside the lock, so a stop can't slip in between the check
                    // and the start.
                    lock (_cameraLock)
                    {
                        // StopCamera may have disposed the camera before Open set up its connection.
                        if (generation != _cameraGeneration) { camera.Dispose(); return; }
                        camera.StartStreaming();
                    }
                }
                catch (Exception ex)
                {
                    RunOnUiThread(() =>
                    {
                        if (generation != _cameraGeneration) return;
                        Log.Error(LogTag, $"USB camera error: {ex}");
                        Toast.MakeText(this, "USB camera error. Please reconnect the camera and try again.",
                            ToastLength.Long).Show();
                        SetResult(Result.Canceled);
                        Finish();
                    });
                }
            });
        }

        /// <summary>
        /// Called by the camera for each frame. The swap happens under the lock, so a capture never
        /// copies a frame that is being recycled.
        /// </summary>
        private void OnNewFrame(Bitmap bmp)
        {
            Bitmap oldFrame;
            lock (_frameLock)
            {
                oldFrame = _currentFrame;
                _currentFrame = bmp;
            }

            _previewView?.SetFrame(bmp);

            // The previous frame goes back to the preview to be recycled; with no preview, it is
            // recycled here unless already recycled. Nothing is recycled when the same bitmap
            // arrives again.
            if (oldFrame != null && oldFrame != bmp)
            {
                if (_previewView != null)
                {
                    _previewView.RecycleBitmap(oldFrame);
                }
                else if (!oldFrame.IsRecycled)
                {
                    oldFrame.Recycle();
                    oldFrame.Dispose();
                }
            }
        }

        private void OnCaptureClick(object sender, EventArgs e)
        {
            Bitmap frameToSave;
            lock (_frameLock)
            {
                if (_currentFrame == null)
                {
                    Log.Warn(LogTag, "No frame available to capture");
                    Toast.MakeText(this, "Camera is not ready yet. Please wait for the preview to appear.",
                        ToastLength.Short).Show();
                    return;
                }
                // Copied under the lock so the frame callback can't recycle the source mid-copy;
                // the copy belongs to this method.
                frameToSave = _currentFrame.Copy(_currentFrame.GetConfig(), false);
            }

            try
            {
                if (frameToSave == null)
                {
                    Log.Warn(LogTag, "Failed to copy frame for capture");
                    Toast.MakeText(this, "Failed to capture image. Please try again.",
                        ToastLength.Long).Show();
                    return;
                }
                try
                {
                    // FileMode.Create overwrites any existing file at the path; the JPEG is
                    // written at quality 90.
                    using (var fs = new FileStream(_outputPath, FileMode.Create))
                    {
                        frameToSave.Compress(Bitmap.CompressFormat.Jpeg, 90, fs);
                    }
                    // Ok is set only after the file is written; on an exception, the screen stays
                    // open for another try.
                    SetResult(Result.Ok);
                    Finish();
                }
                finally
                {
                    // The copy is recycled whether or not writing succeeded.
                    frameToSave.Recycle();
                    frameToSave.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.Error(LogTag, $"Failed to save USB camera capture: {ex}");
                Toast.MakeText(this, "Failed to save image. Please try again.", ToastLength.Long).Show();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // On the first resume after OnCreate, the camera may still be null while the start
            // task runs, but _cameraStarting makes this extra start return at once.
            if (_uvcCamera == null && !_disconnectHandled)
            {
                // Camera was stopped (e.g., by OnPause) — restart
                StartUsbCamera();
            }
        }

        protected override void OnPause()
        {
            // Stopping clears _cameraStarting and raises the generation, so OnResume can start
            // again and any pending start discards its camera.
            StopCamera();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            StopCamera();
            UnregisterDetachReceiver();
            base.OnDestroy();
        }

        /// <summary>
        /// Takes the camera out under the lock, then unsubscribes the frame handler and disposes it
        /// outside the lock, so no more frames reach this activity.
        /// </summary>
        private void StopCamera()
        {
            _cameraStarting = false;
            SYNOLIO.Mobile.GarvoTra.Client.Android.Widgets.UvcCamera camera;
            lock (_cameraLock)
            {
                _cameraGeneration++;
                camera = _uvcCamera;
                _uvcCamera = null;
            }
            if (camera != null)
            {
                camera.OnNewFrame -= OnNewFrame;
                camera.Dispose();
            }
        }

        /// <summary>
        /// Reached from the detach receiver and from the camera's error callback through the UI
        /// thread; it acts only the first time.
        /// </summary>
        public void HandleCameraDisconnected()
        {
            if (_disconnectHandled) return;
            _disconnectHandled = true;
            StopCamera();
            try
            {
                // Not cancelable, so the only way out is OK, which closes the screen as cancelled.
                new global::Android.App.AlertDialog.Builder(this)
                    .SetTitle("USB Camera Disconnected")
                    .SetMessage("The USB camera has been disconnected.")
                    .SetCancelable(false)
                    .SetPositiveButton("OK", (s, e) =>
                    {
                        SetResult(Result.Canceled);
                        Finish();
                    })
                    .Show();
            }
            catch (Exception ex)
            {
                // If the dialog can't be shown, the screen closes as cancelled right away.
                Log.Error(LogTag, $"Failed to show disconnect dialog: {ex}");
                SetResult(Result.Canceled);
                Finish();
            }
        }

        private void RegisterDetachReceiver()
        {
            _detachReceiver = new UsbDetachReceiver(this);
            var filter = new IntentFilter(global::Android.Content.Intent.ActionUsbDeviceDetached);
            // On API 33 (Tiramisu) and later the receiver is registered as not exported; older
            // versions use the overload without flags.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Tiramisu)
            {
                RegisterReceiver(_detachReceiver, filter, global::Android.Content.ReceiverFlags.NotExported);
            }
            else
            {
                RegisterReceiver(_detachReceiver, filter);
            }
        }

        private void UnregisterDetachReceiver()
        {
            // An unregister failure is logged rather than thrown, and clearing the field makes a
            // second call do nothing.
            if (_detachReceiver != null)
            {
                try
                {
                    UnregisterReceiver(_detachReceiver);
                }
                catch (Exception e)
                {
                    Log.Warn(LogTag, "UnregisterReceiver(detach) failed: " + e.Message);
                }
                _detachReceiver = null;
            }
        }
    }

    /// <summary>
    /// BroadcastReceiver that listens for USB device detach events and notifies
    /// the active UsbCameraCaptureActivity when our camera is disconnected.
    /// </summary>
    public class UsbDetachReceiver : global::Android.Content.BroadcastReceiver
    {
        private readonly UsbCameraCaptureActivity _owner;

        public UsbDetachReceiver(UsbCameraCaptureActivity owner)
        {
            _owner = owner;
        }

        public override void OnReceive(global::Android.Content.Context context, global::Android.Content.Intent intent)
        {
            // Any other action, or an intent carrying no device, is ignored.
            if (intent.Action != global::Android.Content.Intent.ActionUsbDeviceDetached) return;
            var device = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
            if (device == null) return;
            // Reacts to any detached device that passes the UVC check, not only the one being
            // streamed.
            if (Widgets.UsbCameraView.IsUvcCamera(device))
            {
                Log.Info("UsbCamera", "USB camera detached: " + (device.ProductName ?? device.DeviceName));
                _owner.HandleCameraDisconnected();
            }
        }
    }
}
