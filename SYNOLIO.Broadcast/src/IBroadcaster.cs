namespace SYNOLIO.Broadcast {
    /// <summary>
    /// Anything that can put messages on the bus through its controller.
    /// </summary>
    public interface IBroadcaster {
        IBroadcastController BroadcastController { get; }

        /// <summary>
        /// Broadcasts a message on the event bus
        /// </summary>
        /// <param name="message">The message to send</param>
        void Broadcast(IBroadcastMessage message);
    }
}
