// Stand-in of ZXing.Net.Mobile (ZXing.Mobile): no camera; a scan returns the text the host has put in NextScanText,
// pausing the calling activity while the scanner's activity is open.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Views;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenContinuousScans { get; set; } = 1000;

        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        /// <summary>
        /// The scanners here read neither this nor UseFrontCameraIfAvailable, where the library
        /// hands them to the decoder and the camera.
        /// </summary>
        public bool? TryHarder { get; set; }

        public bool UseFrontCameraIfAvailable { get; set; }
    }

    public class MobileBarcodeScanner
    {
        // The text the next scan reads, as typed at the host; taken (and cleared) by the scan.
        public static string NextScanText
        {
            get => Volatile.Read(ref nextScanText);
            set => Volatile.Write(ref nextScanText, value);
        }

        public static void Initialize(Android.App.Application application) { }

        public static void Uninitialize(Android.App.Application application) { }

        internal static Result TakeScan()
        {
            var text = Interlocked.Exchange(ref nextScanText, null);
            // Every result claims QR_CODE, with no raw bytes or result points, whatever text was
            // set; the library reports the format it decoded.
            return text == null ? null : new Result(text, null, null, BarcodeFormat.QR_CODE);
        }

        private static string nextScanText;

        public Task<Result> Scan() => Scan(new MobileBarcodeScanningOptions());

        // Nothing to scan means the person backed out: the result is null, as on a device. As the scanner's own
        // activity, which opens over the calling one: the caller pauses and stops while it is open, and restarts
        // and resumes after the result is handed on.
        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var scan = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiLoop.Post(() =>
            {
                var caller = Screen.CurrentActivity;
                if (caller != null && caller.IsResumed) { caller.PerformPause(); caller.PerformStop(); }
                scan.SetResult(TakeScan());
                UiLoop.Post(() =>
                {
                    if (caller == null || caller.IsFinishing || caller.IsResumed) return;
                    caller.PerformRestart();
                    caller.PerformStart();
                    caller.PerformResume();
                });
            });
            return scan.Task;
        }
    }

    public class ZXingScannerFragment : AndroidX.Fragment.App.Fragment
    {
        private Timer timer;
        private Action<Result> handler;
        private MobileBarcodeScanningOptions options;
        private DateTime lastResult = DateTime.MinValue;
        private volatile bool paused;

        public ZXingScannerFragment() { }

        protected ZXingScannerFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// This is fixed false here, so Torch(true) leaves IsTorchOn false, where the library
        /// reports whether the camera has a flash.
        /// </summary>
        public bool HasTorch => false;

        public bool IsTorchOn { get; private set; }

        public bool IsAnalyzing => timer != null && !paused;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => new Android.Widget.FrameLayout(inflater.Context);

        public void Torch(bool on) => IsTorchOn = on && HasTorch;

        /// <summary>
        /// This is empty here, with no camera to focus, where the library asks the camera to
        /// autofocus.
        /// </summary>
        public void AutoFocus() { }

        // Results come on a worker thread, as from the camera's analysis thread.
        public void StartScanning(Action<Result> scanResultHandler, MobileBarcodeScanningOptions options = null)
        {
            handler = scanResultHandler;
            this.options = options ?? new MobileBarcodeScanningOptions();
            paused = false;
            timer?.Dispose();
            timer = new Timer(_ => Analyze(), null, this.options.DelayBetweenAnalyzingFrames, this.options.DelayBetweenAnalyzingFrames);
        }

        public void StopScanning()
        {
            timer?.Dispose();
            timer = null;
        }

        public void PauseAnalysis() => paused = true;

        public void ResumeAnalysis() => paused = false;

        private void Analyze()
        {
            if (paused || (DateTime.UtcNow - lastResult).TotalMilliseconds < options.DelayBetweenContinuousScans)
            {
                return;
            }

            var result = MobileBarcodeScanner.TakeScan();
            if (result != null)
            {
                lastResult = DateTime.UtcNow;
                handler?.Invoke(result);
            }
        }
    }
}

namespace ZXing.Mobile
{
    public class BarcodeWriter : ZXing.BarcodeWriter<Android.Graphics.Bitmap>
    {
        public BarcodeWriter() { Renderer = new BitmapRenderer(); }
    }

    public class BitmapRenderer : ZXing.Rendering.IBarcodeRenderer<Android.Graphics.Bitmap>
    {
        public Android.Graphics.Bitmap Render(ZXing.Common.BitMatrix matrix, BarcodeFormat format, string content)
            => Render(matrix, format, content, null);

        public Android.Graphics.Bitmap Render(ZXing.Common.BitMatrix matrix, BarcodeFormat format, string content, ZXing.Common.EncodingOptions options)
        {
            var pixels = new int[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    pixels[y * matrix.Width + x] = matrix[x, y] ? unchecked((int)0xFF000000) : unchecked((int)0xFFFFFFFF);
            var bitmap = Android.Graphics.Bitmap.CreateBitmap(matrix.Width, matrix.Height, Android.Graphics.Bitmap.Config.Argb8888);
            bitmap.SetPixels(pixels, 0, matrix.Width, 0, 0, matrix.Width, matrix.Height);
            return bitmap;
        }
    }
}
