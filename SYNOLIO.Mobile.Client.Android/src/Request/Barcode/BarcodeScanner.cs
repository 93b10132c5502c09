/*
 * Runs a ZXing camera scan in one of two ways: on a background thread that reports through
 * callbacks, or as an awaitable task that returns the text. Both paths initialize the scanner with
 * the application before scanning and uninitialize it afterwards. The callback path turns the scan
 * task's outcome into exactly one call to ScanSuccess, ScanCancelled or ScanError, and any of
 * these may be null.
 */
using Android.App;
using System;
using System.Threading;
using System.Threading.Tasks;
using ZXing;
using ZXing.Mobile;

namespace SYNOLIO.Mobile.Client.Android.Request.Barcode
{
    using Result = global::ZXing.Result;
    public class BarcodeScanner
    {
        private readonly Application application;

        public BarcodeScanner(Application application)
        {
            this.application = application;
        }

        public Action ScanCancelled { get; set; }

        public Action ScanError { get; set; }

        public Action<string> ScanSuccess { get; set; }

        public void Scan()
        {
            MobileBarcodeScanner.Initialize(application);
            // Because the thread is a background thread, the process can exit without waiting for
            // it. The callbacks later run on this thread, not on the UI thread.
            new Thread(new ThreadStart(() => { ScanThread(); })) { IsBackground = true }.Start();
        }

        public async Task<string> ScanAsync()
        {
            MobileBarcodeScanner.Initialize(application);

            var scanner = new MobileBarcodeScanner();
            var scanResult = await scanner.Scan();
            MobileBarcodeScanner.Uninitialize(application);
            // A null scan result yields null instead of throwing.
            return scanResult?.Text;
        }

        /// <summary>
        /// A completed scan with empty or missing text raises ScanCancelled.
        /// </summary>
        private void OnFinishedScan(Task<Result> result)
        {
            MobileBarcodeScanner.Uninitialize(application);

            // The order of these checks means a completed task reports success or cancellation, a
            // canceled task reports cancellation, and a faulted task reports an error.
            if (result.IsCompleted && !result.IsCanceled && !result.IsFaulted)
            {
                if (!string.IsNullOrEmpty(result.Result?.Text))
                {
                    // Surrounding whitespace is trimmed, so " 123 " is reported as "123".
                    ScanSuccess?.Invoke(result.Result.Text.Trim());
                }
                else
                {
                    ScanCancelled?.Invoke();
                }
            }
            else if (result.IsCanceled && !result.IsFaulted)
            {
                ScanCancelled?.Invoke();
            }
            else if (result.IsFaulted)
            {
                ScanError?.Invoke();
            }
        }

        private void ScanThread()
        {
            var scanner = new MobileBarcodeScanner();
            var result = scanner.Scan();
            // Wait throws an AggregateException for a faulted or canceled task; OnFinishedScan
            // reports that state.
            try
            {
                result.Wait();
            }
            catch (AggregateException)
            {
            }
            OnFinishedScan(result);
        }
    }
}
