/*
 * An immutable record of one channel's subscription to a topic. The constructor checks every
 * field, including that the envelope type implements IEnvelope. Publish later closes a generic
 * Send over that type, which would otherwise fail only at publish time.
 */
using System;
using SYNOLIO.Portable.Message.Envelope;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public class Subscription : ISubscription
    {
        public string Topic { get; private set; }
        public IMessageChannel Channel { get; private set; }
        public Type EnvelopeType { get; private set; }

        public Subscription(string topic, IMessageChannel channel, Type envelopeType)
        {
            if (string.IsNullOrWhiteSpace(topic))
                throw new ArgumentException("topic must have a value");

            if (channel == null)
                throw new ArgumentNullException("channel must not be null");

            if (envelopeType == null)
                throw new ArgumentNullException("envelopeType must have a value");

            // Example: typeof(string) is rejected here, while IEnvelope itself or any type
            // implementing it passes.
            if (typeof(IEnvelope).IsAssignableFrom(envelopeType) == false)
                throw new ArgumentException(string.Format("envelopeType must derive from {0}", typeof(IEnvelope).FullName));

            this.Topic = topic;
            this.Channel = channel;
            this.EnvelopeType = envelopeType;
        }
    }
}
