/*
 * Checks for a newer version, downloads it with progress reports, and gives the path of the
 * downloaded installer.
 */
namespace SYNOLIO.Mobile.Client.Update
{
    public interface IClientUpdateManager
    {
        /// <summary>
        /// Returns the path directly rather than as a Task, and it may be null.
        /// </summary>
        string? GetDownloadedInstallerFilePathAsync();
        Task<Version?> GetNewVersion();
        Task Download(Version version, IProgress<DownloadProgress> downloadProgress);
    }
}
