/*
 * Base for message senders that keeps the controller given at construction and forwards each
 * broadcast to it.
 */
namespace SYNOLIO.Broadcast {
    public abstract class Broadcaster : IBroadcaster {
        public IBroadcastController BroadcastController { get; private set; }

        public Broadcaster(IBroadcastController broadcastController) {
            this.BroadcastController = broadcastController;
        }

        public void Broadcast(IBroadcastMessage message) {
            // A null controller passed to the constructor makes this throw NullReferenceException.
            this.BroadcastController.BroadcastMessage(message);
        }
    }
}
