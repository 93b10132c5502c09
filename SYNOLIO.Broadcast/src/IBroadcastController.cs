namespace SYNOLIO.Broadcast {
    /// <summary>
    /// Registration and delivery contract for the message bus.
    /// </summary>
    public interface IBroadcastController {

        /// <summary>
        /// Registers a message handler
        /// </summary>
        /// <param name="handler">the handler</param>
        void RegisterHandler(IBroadcastMessageHandler handler);

        /// <summary>
        /// Unregisters a message handler
        /// </summary>
        /// <param name="handler">the handler</param>
        void UnregisterHandler(IBroadcastMessageHandler handler);

        /// <summary>
        /// Sends a broadcast message. All registered listeners will receive if they are interested in that message type
        /// </summary>
        /// <param name="message">the message to send</param>
        void BroadcastMessage(IBroadcastMessage message);
    }
}
