/*
 * Answers by asking the update manager for the installer file path and passing it to the message's
 * callback.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Update;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class GetDownloadedClientInstallerMessageHandler : BroadcastMessageHandler<GetDownloadedClientInstallerMessage>
    {
        private readonly IClientUpdateManager updateDownloader;

        public GetDownloadedClientInstallerMessageHandler(IClientUpdateManager updateDownloader)
        {
            this.updateDownloader = updateDownloader;
        }

        public override void HandleBroadcastMessage(GetDownloadedClientInstallerMessage message)
        {
            // With a null callback, the null-conditional call also skips evaluating the argument,
            // so the manager is not queried. Handled is set in either case.
            message.FilePathCallback?.Invoke(updateDownloader.GetDownloadedInstallerFilePathAsync());
            message.Handled = true;
        }
    }
}
