/*
 * Declares handlers called on a message's receipt and on its receipt completion, given the
 * envelope type, the channel name and the message centre. The generic form adds typed overloads,
 * and the factory creates a handler for a message type.
 */
using System;

namespace SYNOLIO.Portable.Message
{
    public interface IMessageHandler
    {
        void HandleReceipt(IMessage message, Type envelopeType, string channelName, IMessageCentre messageCentre);
        void HandleReceiptComplete(IMessage message, Type envelopeType, string channelName, IMessageCentre messageCentre);
    }

    public interface IMessageHandlerFactory
    {
        IMessageHandler<TMessage> Create<TMessage>() where TMessage : IMessage;
    }

    /// <summary>
    /// Because this inherits IMessageHandler, an implementation carries both the untyped and the
    /// typed forms of each method.
    /// </summary>
    public interface IMessageHandler<TMessage> : IMessageHandler where TMessage : IMessage
    {
        void HandleReceipt(TMessage message, Type envelopeType, string channelName, IMessageCentre messageCentre);
        void HandleReceiptComplete(TMessage message, Type envelopeType, string channelName, IMessageCentre messageCentre);
    }
}
