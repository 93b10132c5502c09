using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Broadcast.Notification;

namespace SYNOLIO.Mobile.Client.Update
{
    /// <summary>
    /// Class AutoUpdateDownloaderService.
    /// </summary>
    public class AutoUpdateDownloaderService
    {
        /// <summary>
        /// The HTTP client
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// The buffer size
        /// </summary>
        int bufferSize = 4095;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoUpdateDownloaderService"/> class.
        /// </summary>
        public AutoUpdateDownloaderService()
        {
            this.client = new HttpClient();
        }

        public string GetApkPath() => Path.Combine(ApplicationManager.Instance.AppStorageAccess.AutoUpgradePath, "garvotra.apk");

        /// <summary>
        /// Downloads the latest version of APK.
        /// </summary>
        /// <param name="serviceUrl">The service URL.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public async Task<string> DownloadLatestVersion(string serviceUrl, Action<int> progress)
        {
            try
            {
                var autoUpgradePath = ApplicationManager.Instance.AppStorageAccess.AutoUpgradePath;

                if (!Directory.Exists(autoUpgradePath))
                {
                    Directory.CreateDirectory(autoUpgradePath);
                }

                var downloadClient = new TaskCompletionSource<bool>();
                var webClient = new WebClient();
                webClient.DownloadProgressChanged += (s, e) =>
                {
                    progress?.Invoke(e.ProgressPercentage);
                };
                webClient.DownloadFileCompleted += (s, e) =>
                {
                    if (e.Error != null)
                    {
                        downloadClient.SetException(e.Error);
                        return;
                    }

                    downloadClient.SetResult(true);
                };

                webClient.DownloadFileAsync(new Uri($"{serviceUrl}com.amcsgroup.garvotra-Signed.apk"), GetTempApkPath());

                await downloadClient.Task;

                // Once the file has been downloaded, copy it to the destination.
                // In the event that during the copy process the application crashes the apk will not be corrupt and the user will be able to continue / restart the app upgrade.
                await MoveFileAsync(GetTempApkPath(), GetApkPath());

                return GetApkPath();
            }
            catch (Exception ex)
            {
               ApplicationManager.Instance.Broadcast(new NotificationMessage(ex, nameof(this.DownloadLatestVersion)));
               throw;
            }
        }

        private string GetTempApkPath() => Path.Combine(ApplicationManager.Instance.AppStorageAccess.AutoUpgradePath, "temp_garvotra.apk");

        /// <summary>
        /// Moves the file asynchronous.
        /// </summary>
        /// <param name="sourceFilePath">The source file path.</param>
        /// <param name="destinationFilePath">The destination file path.</param>
        public async Task MoveFileAsync(string sourceFilePath, string destinationFilePath)
        {
            int bufferValue = 131072;
            if (File.Exists(sourceFilePath))
            {
                using (FileStream source = File.OpenRead(sourceFilePath))
                {
                    using (FileStream destination = new FileStream(destinationFilePath, FileMode.Create,
                            FileAccess.ReadWrite, FileShare.None, this.bufferSize))
                    {
                        byte[] buffer = new byte[bufferValue];
                        int bytesRead = 0;
                        while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length)) != 0)
                        {
                            await destination.WriteAsync(buffer, 0, bytesRead);
                        }
                    }
                }
            }

            if (File.Exists(destinationFilePath))
            {
                File.Delete(GetTempApkPath());
            }
        }
    }
}
