/*
 * Setup must run before GetNewVersion or Download, because both read the stored configuration.
 * GetNewVersion asks the version service for the latest version text for this platform. It parses
 * that text through the installer request parameters and returns the version only when it is newer
 * than the stored one. Download streams the installer into a .part file, renames it once the
 * stream ends and remembers the final path. GetDownloadedInstallerFilePathAsync returns that path
 * only while the file still exists. Derived classes supply the Wi-Fi test.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.Version;
using InstallerGetRequestParameters = SYNOLIO.Mobile.Server.WebApi.ServiceContract.ClientInstaller.GetRequestParameters;
using InstallerServiceClient = SYNOLIO.Mobile.Client.WebApi.ClientInstaller.ServiceClient;
using VersionServiceClient = SYNOLIO.Mobile.Client.WebApi.ClientInstaller.Version.ServiceClient;

namespace SYNOLIO.Mobile.Client.Update
{
    // Checks the client installer Web API for a newer version and downloads its installer into the
    // auto upgrade folder. A partly downloaded installer is resumed from where it stopped. Off Wi-Fi,
    // checks and downloads run only when the configuration permits them.
    public abstract class WebApiClientUpdateManager : Broadcaster, IClientUpdateManager
    {
        /// <summary>
        /// Settings passed to Setup: the service address and whether checks and downloads may run
        /// off Wi-Fi.
        /// </summary>
        public interface IConfigurationCollection
        {
            string WebServiceUrl { get; }

            bool UpdatesCheckOverMobileNetworkPermitted { get; }

            bool DownloadOverMobileNetworkPremitted { get; }
        }

        private IConfigurationCollection configuration;
        private Version currentVersion;
        private string downloadedInstallerFilePath;

        protected WebApiClientUpdateManager(IBroadcastController broadcastController)
            : base(broadcastController)
        {
        }

        protected abstract Task<bool> IsWifiConnection();

        public void Setup(IConfigurationCollection configuration, Version currentVersion)
        {
            this.configuration = configuration;
            this.currentVersion = currentVersion;
        }

        /// <summary>
        /// Null until a download in this instance completes, and null again once the file has been
        /// removed.
        /// </summary>
        public string? GetDownloadedInstallerFilePathAsync()
        {
            return downloadedInstallerFilePath != null && File.Exists(downloadedInstallerFilePath) ? downloadedInstallerFilePath : null;
        }

        public async Task<Version?> GetNewVersion()
        {
            // The Wi-Fi test runs only when checks over mobile networks are not permitted. A null
            // result here looks the same to callers as having no newer version.
            if (!configuration.UpdatesCheckOverMobileNetworkPermitted && !await IsWifiConnection())
            {
                return null;
            }

            string latest;
            using (var client = new VersionServiceClient(configuration.WebServiceUrl))
            {
                latest = await client.PerformOperationAsync(service => service.Get(new GetLatestRequestParameters { Platform = Platform }), CancellationToken.None);
            }

            // VersionValue parses the version text. When it gives null, no update is reported.
            var parameters = new InstallerGetRequestParameters { Version = latest };
            var latestVersion = parameters.VersionValue;

            // Only a strictly greater version counts. An equal or older one returns null.
            return latestVersion != null && latestVersion > currentVersion ? latestVersion : null;
        }

        public async Task Download(Version version, IProgress<DownloadProgress> downloadProgress)
        {
            // Unlike the check, a refused download throws rather than returning quietly.
            if (!configuration.DownloadOverMobileNetworkPremitted && !await IsWifiConnection())
            {
                throw new InvalidOperationException("Client update download is only permitted over Wi-Fi");
            }

            var folder = ApplicationManager.Instance.AppStorageAccess.AutoUpgradePath;
            Directory.CreateDirectory(folder);
            // Version 2.3.1 gives client-2.3.1.apk, with client-2.3.1.apk.part as the download
            // target.
            var filePath = Path.Combine(folder, $"client-{version}.apk");
            var partFilePath = filePath + ".part";

            var parameters = new InstallerGetRequestParameters { Platform = Platform, VersionValue = version };
            // The length of an existing .part file is sent as the offset to resume from. When no
            // .part file exists, the offset is 0.
            parameters.SetOffset(File.Exists(partFilePath) ? new FileInfo(partFilePath).Length : 0);

            using (var client = new InstallerServiceClient(configuration.WebServiceUrl))
            {
                // An infinite timeout means a large installer is not cut off by the client
                // timeout.
                client.Timeout = Timeout.InfiniteTimeSpan;

                using (var response = await client.Get(parameters, CancellationToken.None))
                {
                    // The offset the server reports decides the file mode. Above 0, the .part file
                    // is appended to. Otherwise it is recreated, so a server that restarts from 0
                    // overwrites the partial data.
                    var offset = response.ContentOffset ?? 0;
                    var total = response.ContentTotalLength ?? 0;

                    using (var file = new FileStream(partFilePath, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write))
                    {
                        var buffer = new byte[81920];
                        // Progress counts from the server offset. For example, offset 4,000,000 of
                        // a 10,000,000-byte total plus one 81,920-byte read reports about 40.82
                        // percent.
                        var received = offset;
                        int read;
                        while ((read = await response.Content.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, read);
                            received += read;
                            // With no known total, no percentages are reported until the final
                            // 100.
                            if (total > 0)
                            {
                                downloadProgress?.Report(new DownloadProgress(received * 100.0 / total));
                            }
                        }
                    }
                }
            }

            // Reached only when the stream ends without an exception. It replaces any earlier
            // installer with the same name.
            File.Move(partFilePath, filePath, true);
            downloadedInstallerFilePath = filePath;
            downloadProgress?.Report(new DownloadProgress(100));
        }

        /// <summary>
        /// Platforms are tested in order, Android first. Any other platform is Unspecified.
        /// </summary>
        private static ClientPlatform Platform =>
            OperatingSystem.IsAndroid() ? ClientPlatform.Android :
            OperatingSystem.IsIOS() ? ClientPlatform.iOS :
            OperatingSystem.IsWindows() ? ClientPlatform.Windows :
            ClientPlatform.Unspecified;
    }
}
