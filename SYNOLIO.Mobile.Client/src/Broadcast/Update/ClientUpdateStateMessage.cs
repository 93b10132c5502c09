/*
 * Carries a ClientUpdateState value, fixed at construction, to whichever handler receives the
 * broadcast.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Update;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class ClientUpdateStateMessage : BroadcastMessage
    {
        public ClientUpdateState State { get; private set; }

        public ClientUpdateStateMessage(ClientUpdateState state)
        {
            this.State = state;
        }
    }
}
