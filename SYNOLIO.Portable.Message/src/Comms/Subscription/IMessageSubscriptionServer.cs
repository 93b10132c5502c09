/*
 * Extends the message server with topic publishing and with events for subscribe and unsubscribe
 * changes. MessageSubscriptionServer implements it: Publish sends the message to each channel
 * subscribed to the topic.
 */
using System;
using SYNOLIO.Portable.Message.Comms.Subscription.Messages;
using SYNOLIO.Portable.Message.Transaction;
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public interface IMessageSubscriptionServer : IMessageServer
    {
        event EventHandler<SubscriptionMessageServerClientEventArgs> Subscribed;
        event EventHandler<SubscriptionMessageServerClientEventArgs> Unsubscribed;
        void Publish(string topic, IMessage message);
        void Publish(string topic, IMessage message, EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged, EventHandler<MessageTransferEventArgs> onDeliveryComplete, EventHandler<PublishFailedEventArgs> onDeliveryFailed);
    }
}
