/*
 * Declares a message transaction over one channel. It carries an id, a timeout, the message,
 * callbacks for the aborting, aborted, completing and completed stages, and an exception kept on
 * abort. Send-side transactions add a delivery-acknowledged callback, and receive-side ones add a
 * receipt callback. The factory's Create takes an acknowledgement callback, while Join takes a
 * receipt callback instead.
 */
using System;

namespace SYNOLIO.Portable.Message.Transaction
{
    public interface IMessageTransaction
    {
        /// <summary>
        /// The stage callbacks are exposed as handler properties rather than events, so callers
        /// read the delegates instead of subscribing.
        /// </summary>
        EventHandler<MessageTransactionEventArgs> Aborting { get; }
        EventHandler<MessageTransactionEventArgs> Aborted { get; }
        EventHandler<MessageTransactionEventArgs> Completing { get; }
        EventHandler<MessageTransactionEventArgs> Completed { get; }
        /// <summary>
        /// Not nullable, unlike IMessage.TransactionId, so every transaction has an id.
        /// </summary>
        Guid TransactionId { get; }
        TimeSpan Timeout { get; }
        IMessageChannel Channel { get; }
        IMessage Message { get; }
        Exception AbortException { get; }
        void Process();
        void Abort();
    }

    public interface ISendMessageTransaction : IMessageTransaction
    {
        EventHandler<MessageTransactionEventArgs> DeliveryAcknowledged { get; }
    }

    public interface IReceiveMessageTransaction : IMessageTransaction
    {
        EventHandler<MessageTransactionEventArgs> Receipt { get; }
    }

    public interface IMessageTransactionFactory
    {
        IMessageTransaction Create<TEnvelope>(
            IMessage message,
            IMessageChannel channel,
            EventHandler<MessageTransactionEventArgs> onDeliveryAcknowledged,
            EventHandler<MessageTransactionEventArgs> onComplete,
            EventHandler<MessageTransactionEventArgs> onAbort
        ) where TEnvelope : Envelope.IEnvelope;

        IMessageTransaction Join<TEnvelope>(
            IMessage message,
            IMessageChannel channel,
            EventHandler<MessageTransactionEventArgs> onReceipt,
            EventHandler<MessageTransactionEventArgs> onComplete,
            EventHandler<MessageTransactionEventArgs> onAbort
        ) where TEnvelope : Envelope.IEnvelope;
    }
}
