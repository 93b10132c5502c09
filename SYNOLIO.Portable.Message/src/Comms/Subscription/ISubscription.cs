/*
 * One channel's subscription to a topic, plus the envelope type that publishing to it uses.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public interface ISubscription
    {
        string Topic { get; }
        IMessageChannel Channel { get; }
        Type EnvelopeType { get; }
    }
}
