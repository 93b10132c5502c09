/*
 * Carries one progress report of a download as percent done.
 */
namespace SYNOLIO.Mobile.Client.Update
{
    public class DownloadProgress
    {
        public DownloadProgress(double percentComplete)
        {
            PercentComplete = percentComplete;
        }

        public double PercentComplete { get; }
    }
}
