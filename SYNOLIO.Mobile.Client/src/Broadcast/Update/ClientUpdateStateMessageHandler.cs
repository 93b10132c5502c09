/*
 * Forwards the state in each ClientUpdateStateMessage to the one listener given at construction,
 * then marks the message handled.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.Client.Update;

namespace SYNOLIO.Mobile.Client.Broadcast.Update
{
    public class ClientUpdateStateMessageHandler : BroadcastMessageHandler<ClientUpdateStateMessage>
    {
        /// <summary>
        /// Implemented by whatever should react to update states; it receives only the state, not
        /// the message.
        /// </summary>
        public interface IStateListener
        {
            void OnReceived(ClientUpdateState state);
        }

        private readonly IStateListener listener;

        public ClientUpdateStateMessageHandler(IStateListener listener)
        {
            this.listener = listener;
        }

        public override void HandleBroadcastMessage(ClientUpdateStateMessage message)
        {
            listener.OnReceived(message.State);

            message.Handled = true;
        }
    }
}
