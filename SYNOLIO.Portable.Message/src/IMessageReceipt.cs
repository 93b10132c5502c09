/*
 * One received message, with the channel it arrived on and the envelope type it came in.
 */
using System;

namespace SYNOLIO.Portable.Message
{
    public interface IMessageReceipt
    {
        IMessageChannel Channel { get; }
        Type EnvelopeType { get; }
        IMessage Message { get; }
    }
}
