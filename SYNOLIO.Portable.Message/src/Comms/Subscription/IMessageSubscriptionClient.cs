/*
 * Extends the message client with topic subscribe and unsubscribe requests, each sent in the given
 * envelope type. The overloads with a handler also take a transfer event callback for that
 * request.
 */
using System;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Transaction;
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public interface IMessageSubscriptionClient : IMessageClient
    {
        void Subscribe<TEnvelope>(string topic) where TEnvelope : Envelope.IEnvelope;
        void Subscribe<TEnvelope>(string topic, EventHandler<MessageTransferEventArgs> subscriptionConfirmed) where TEnvelope : Envelope.IEnvelope;
        void Unsubscribe<TEnvelope>(string topic) where TEnvelope : Envelope.IEnvelope;
        void Unsubscribe<TEnvelope>(string topic, EventHandler<MessageTransferEventArgs> unsubscriptionConfirmed) where TEnvelope : Envelope.IEnvelope;
    }
}
