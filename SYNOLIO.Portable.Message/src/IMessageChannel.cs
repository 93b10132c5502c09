/*
 * A named, disposable connection that opens and closes, raises receipt, fault and state events,
 * and sends a message in a given envelope type.
 */
using System;

namespace SYNOLIO.Portable.Message
{
    public interface IMessageChannel : IDisposable
    {
        event EventHandler<MessageReceiptEventArgs> Received;
        event EventHandler<MessageChannelFaultEventArgs> Faulted;
        event EventHandler<MessageChannelEventArgs> Opened;
        event EventHandler<MessageChannelEventArgs> Closed;

        /// <summary>
        /// MessageSubscriptionServer keys its channel map and its sends by this name.
        /// </summary>
        string Name { get; }
        bool IsOpen { get; }

        void Open();
        void Close();
        void Send<TEnvelope>(IMessage message) where TEnvelope : Envelope.IEnvelope;
    }
}
