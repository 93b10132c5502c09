/*
 * Declares the hub that owns named channels, relays their receipt, open, close and fault events,
 * and sends a message over a channel named by the caller. Each send form comes both generic in the
 * envelope type and with the envelope type as a Type argument, with or without delivery callbacks.
 */
using System;
using SYNOLIO.Portable.Message.Util;

namespace SYNOLIO.Portable.Message
{
    public interface IMessageCentre
    {
        event EventHandler<MessageReceiptEventArgs> Receipt;
        event EventHandler<MessageChannelEventArgs> ChannelOpened;
        event EventHandler<MessageChannelEventArgs> ChannelClosed;
        event EventHandler<MessageReceiptEventArgs> ReceiptComplete;
        event EventHandler<MessageReceiptRejectedEventArgs> ReceiptRejected;
        event EventHandler<MessageChannelFaultEventArgs> ChannelFaulted;
        void OpenChannel(IMessageChannel channel);
        void CloseChannel(string channelName);
        void CloseAllChannels(bool throwExceptions = true);
        void Send<TEnvelope>(
            string channelName,
            IMessage message
        ) where TEnvelope : Envelope.IEnvelope;
        /// <summary>
        /// MessageSubscriptionServer finds this overload by reflection on its five parameter types,
        /// so changing that parameter list on an implementing class breaks Publish's lookup.
        /// </summary>
        void Send<TEnvelope>(
            string channelName,
            IMessage message,
            EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged,
            EventHandler<MessageTransferEventArgs> onDeliveryComplete,
            EventHandler<MessageTransferFailureEventArgs> onDeliveryFailed)
            where TEnvelope : Envelope.IEnvelope;

        /// <summary>
        /// Takes the envelope type as a value, for callers that only know it at run time.
        /// </summary>
        void Send(Type envelopeType, string channelName, IMessage message);
        void Send(Type envelopeType, string channelName, IMessage message,
            EventHandler<MessageTransferEventArgs> onDeliveryAcknowledged,
            EventHandler<MessageTransferEventArgs> onDeliveryComplete,
            EventHandler<MessageTransferFailureEventArgs> onDeliveryFailed);
    }
}
