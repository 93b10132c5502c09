using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Transaction
{
    /// <summary>
    /// Implements the default message transaction
    /// </summary>
    public class DefaultMessageTransactionFactory : IMessageTransactionFactory
    {
        /// <summary>
        /// One timeout, checked once, is shared by every transaction this factory creates.
        /// </summary>
        private TimeSpan _transactionTimeout;

        /// <summary>
        /// Creates a new instance of <see cref="DefaultMessageTransactionFactory"/> 
        /// </summary>
        public DefaultMessageTransactionFactory(TimeSpan transactionTimeout)
        {
            // Zero and negative timeouts are rejected, so every transaction gets a positive one.
            if (transactionTimeout <= TimeSpan.Zero)
                throw new ArgumentException("transactionTimeout must have a positive value");

            this._transactionTimeout = transactionTimeout;
        }

        /// <summary>
        /// Creates a new <see cref="IMessageTransaction"/> for a <see cref="IMessage"/> and <see cref="IMessageChannel"/>
        /// </summary>
        /// <param name="message">The message to be sent through the transaction</param>
        /// <param name="channel">The channel on which the transaction will occur and which can be inspected for metadata by the implementor</param>
        /// <param name="onDeliveryAcknowledged">A handler to be invoked when delivery of the message is acknowledged</param>
        /// <param name="onComplete">A handler to be invoked when the transaction is complete</param>
        /// <param name="onAbort">A handler to be invoked when the transaction is aborted</param>
        /// <returns>The newly created <see cref="IMessageTransaction"/> instance</returns>
        public IMessageTransaction Create<TEnvelope>(
            IMessage message, 
            IMessageChannel channel,
            EventHandler<MessageTransactionEventArgs> onDeliveryAcknowledged,
            EventHandler<MessageTransactionEventArgs> onComplete, 
            EventHandler<MessageTransactionEventArgs> onAbort
            ) where TEnvelope : IEnvelope
        {
            return new DefaultSendMessageTransaction<TEnvelope>(message, channel, _transactionTimeout, onDeliveryAcknowledged, onComplete, onAbort);
        }

        /// <summary>
        /// Join builds the receiving side of a transaction and Create builds the sending side; both
        /// get the same timeout.
        /// </summary>
        public IMessageTransaction Join<TEnvelope>(
            IMessage message, 
            IMessageChannel channel,
            EventHandler<MessageTransactionEventArgs> onReceipt, 
            EventHandler<MessageTransactionEventArgs> onComplete, 
            EventHandler<MessageTransactionEventArgs> onAbort
            ) where TEnvelope : IEnvelope
        {
            return new DefaultReceiveMessageTransaction<TEnvelope>(message, channel, _transactionTimeout, onReceipt, onComplete, onAbort);
        }
    }
}
