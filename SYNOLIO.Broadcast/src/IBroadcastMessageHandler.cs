using System;

namespace SYNOLIO.Broadcast {
    /// <summary>
    /// Non-generic form so one dictionary can hold handlers for every message type.
    /// </summary>
    public interface IBroadcastMessageHandler {
        /// <summary>
        /// Handle the broadcast message
        /// </summary>
        /// <param name="message">message to handle</param>
        void HandleBroadcastMessage(IBroadcastMessage message);

        /// <summary>
        /// Gets the type of message that is being handled by this message. This is non-typed (even though it could be)
        /// because we need to be able to register multiple generic message types in a single registration call without
        /// having to type them specifically
        /// </summary>
        /// <returns>The message type</returns>
        Type GetHandledMessageType();

        /// <summary>
        /// gets the broadcast controller that created this bad boy
        /// </summary>
        IBroadcastController BroadcastController { get; set; }
    }

    /// <summary>
    /// Generic message handling type
    /// </summary>
    /// <typeparam name="T">the type this message will handle</typeparam>
    public interface IBroadcastMessageHandler<T> : IBroadcastMessageHandler where T : IBroadcastMessage {
        /// <summary>
        /// Handle a message broadcast
        /// </summary>
        /// <param name="message">the message to handle the broadcast for</param>
        void HandleBroadcastMessage(T message);
    }
}
