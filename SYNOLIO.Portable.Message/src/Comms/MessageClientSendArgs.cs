/*
 * Bundles a message to send with optional callbacks for when its delivery is acknowledged,
 * completed or failed. All values are set once in the constructor and the setters are private.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms
{
    public class MessageClientSendArgs : IMessageClientSendArgs
    {
        public IMessage Message { get; private set; }

        public EventHandler<MessageTransferEventArgs> OnDeliveryAcknowledged { get; private set; }
        public EventHandler<MessageTransferEventArgs> OnDeliveryComplete { get; private set; }
        public EventHandler<MessageTransferFailureEventArgs> OnDeliveryFailed { get; private set; }

        /// <summary>
        /// Each callback defaults to null, so callers pass only the ones they need. The message is
        /// stored as given, without a null check.
        /// </summary>
        public MessageClientSendArgs(IMessage message, 
            EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged = null, 
            EventHandler<MessageTransferEventArgs> onDeliveryComplete = null, 
            EventHandler<MessageTransferFailureEventArgs> onDeliveryFailed = null)
        {
            Message = message;
            OnDeliveryAcknowledged = onDeliveryAcknowledged;
            OnDeliveryComplete = onDeliveryComplete;
            OnDeliveryFailed = onDeliveryFailed;
        }
    }
}
