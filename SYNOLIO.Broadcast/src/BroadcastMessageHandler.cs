/*
 * Typed handler base that reports T as its registration key and routes untyped deliveries from the
 * controller to the typed abstract method.
 */
using System;

namespace SYNOLIO.Broadcast {
    public abstract class BroadcastMessageHandler<T> : IBroadcastMessageHandler<T> where T : IBroadcastMessage {
        public abstract void HandleBroadcastMessage(T message);

        void IBroadcastMessageHandler.HandleBroadcastMessage(IBroadcastMessage message) {
            // The cast throws InvalidCastException if a message that is not a T arrives.
            HandleBroadcastMessage((T)message);
        }

        public Type GetHandledMessageType() {
            return typeof(T);
        }

        public IBroadcastController BroadcastController { get; set; }
    }
}
