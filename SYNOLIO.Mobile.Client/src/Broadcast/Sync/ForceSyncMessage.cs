/*
 * A message with no data; its type alone is the signal.
 */
using SYNOLIO.Broadcast;

namespace SYNOLIO.Mobile.Client.Broadcast.Sync
{
    public class ForceSyncMessage : BroadcastMessage
    {
    }
}
