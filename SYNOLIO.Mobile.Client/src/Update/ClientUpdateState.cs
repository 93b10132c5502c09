/*
 * Client update lifecycle states; the last three names are aliases of earlier states.
 */
namespace SYNOLIO.Mobile.Client.Update
{
    public enum ClientUpdateState
    {
        Unspecified,
        UpdateNotAvailable,
        UpdateAvailable,
        UpdateDownloadInProgress,
        UpdateDownloadPaused,
        UpdateDownloadError,
        UpdateDownloaded,
        DownloadedInstallInProgress,
        /// <summary>
        /// Downloading equals 3, DownloadPaused 4 and DownloadComplete 6;
        /// default(ClientUpdateState) is Unspecified (0).
        /// </summary>
        Downloading = UpdateDownloadInProgress,
        DownloadPaused = UpdateDownloadPaused,
        DownloadComplete = UpdateDownloaded
    }
}
