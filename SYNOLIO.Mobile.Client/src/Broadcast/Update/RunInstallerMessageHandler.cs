/*
 * Places a RunInstallerRequest with the request manager for each message.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Request;
using SYNOLIO.Mobile.Client.Request.Update;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class RunInstallerMessageHandler : BroadcastMessageHandler<RunInstallerMessage>
    {
        private IRequestManager requestManager;

        public RunInstallerMessageHandler(IRequestManager requestManager)
        {
            this.requestManager = requestManager;
        }

        public override void HandleBroadcastMessage(RunInstallerMessage message)
        {
            // Handled is not set here. The lambda sets it only when the request invokes it, so the
            // message stays unhandled until then.
            requestManager.PlaceRequest<IRunInstallerRequestAgent>(new RunInstallerRequest(BroadcastController, message.Owner, message.FilePath, () => message.Handled = true));
        }
    }
}
