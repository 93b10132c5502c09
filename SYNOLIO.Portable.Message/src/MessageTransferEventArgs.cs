using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes a message transfer event
    /// </summary>
    public class MessageTransferEventArgs : MessageEventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageTransferEventArgs"/>
        /// </summary>
        /// <param name="message">The message transfered</param>
        /// <param name="channel">The channel on which the message transfered</param>
        /// <param name="envelopeType">The envelope type</param>
        public MessageTransferEventArgs(IMessage message, IMessageChannel channel, Type envelopeType) : base(message)
        {
            // The message is checked first by the base constructor, then the channel, then the
            // envelope type.
            if (channel == null)
                throw new ArgumentNullException("channel must have a value");

            if (envelopeType == null)
                throw new ArgumentNullException("envelopeType must have a value");

            // This rejects any type that does not implement IEnvelope, so EnvelopeType is always
            // an envelope type.
            if (!typeof(IEnvelope).IsAssignableFrom(envelopeType))
                throw new ArgumentException(string.Format("envelopeType must derive from {0}", typeof(IEnvelope).FullName));

            Channel = channel;
            EnvelopeType = envelopeType;
        }

        /// <summary>
        /// Gets the envelope type used in the transfer
        /// </summary>
        public Type EnvelopeType { get; private set; }

        /// <summary>
        /// The channel on which the message was transfered
        /// </summary>
        public IMessageChannel Channel { get; private set; }
    }
}
