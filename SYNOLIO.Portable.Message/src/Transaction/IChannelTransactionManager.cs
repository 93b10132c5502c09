/*
 * Declares per-channel transaction handling. NewTransaction starts a transaction for a message,
 * and JoinTransaction attaches to one for a message. Each comes with optional callbacks, and
 * AbortAllTransactions ends all of them.
 */
using System;
using SYNOLIO.Portable.Message.Envelope;
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message.Transaction
{
    /// <summary>
    /// Internal, so only code in this assembly can use it.
    /// </summary>
    internal interface IChannelTransactionManager
    {
        void NewTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransactionEventArgs> onTransferComplete) where TEnvelope : IEnvelope;
        void NewTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onTransferComplete) where TEnvelope : IEnvelope;
        void NewTransaction<TEnvelope>(IMessage message) where TEnvelope : IEnvelope;
        void JoinTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onReceipt, EventHandler<MessageTransactionEventArgs> onTransferComplete) where TEnvelope : IEnvelope;
        void JoinTransaction<TEnvelope>(IMessage message, EventHandler<MessageTransactionEventArgs> onTransferComplete) where TEnvelope : IEnvelope;
        void JoinTransaction<TEnvelope>(IMessage message) where TEnvelope : IEnvelope;
        void AbortAllTransactions(bool throwExceptions);
    }
}
