/*
 * Receives ForceSyncMessage and takes no action on it, leaving the message unchanged.
 */
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast.Sync
{
    public class ForceSyncMessageHandler : BroadcastMessageHandler<ForceSyncMessage>
    {
        public override void HandleBroadcastMessage(ForceSyncMessage message)
        {
            
        }
    }
}
