using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// An implementation of <see cref="IMessageReceipt"/> which describes a message transfered over a <see cref="IMessageChannel"/>
    /// </summary>
    public class MessageReceipt : IMessageReceipt
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageReceipt"/>
        /// </summary>
        public MessageReceipt(IMessageChannel channel, Type envelopeType, IMessage message)
        {
            // The same checks as MessageTransferEventArgs, so every receipt names an envelope type
            // that implements IEnvelope.
            if (channel == null)
                throw new ArgumentNullException("channel must have a value");

            if (envelopeType == null)
                throw new ArgumentNullException("envelopeType must have a value");

            if (!typeof(IEnvelope).IsAssignableFrom(envelopeType))
                throw new ArgumentException(string.Format("envelopeType must derive from {0}", typeof(IEnvelope).FullName));

            if (message == null)
                throw new ArgumentNullException("message must have a value");

            this.Channel = channel;
            this.EnvelopeType = envelopeType;
            this.Message = message;
        }

        /// <summary>
        /// Gets the Channel through which message was transferred
        /// </summary>
        public IMessageChannel Channel { get; private set; }

        /// <summary>
        /// Gets the envelope used to wrap the message in order to travel
        /// </summary>
        public Type EnvelopeType { get; private set; }

        /// <summary>
        /// Gets the <see cref="IMessage"/> which has travelled
        /// </summary>
        public IMessage Message { get; private set; }
    }
}
