using System;

namespace SYNOLIO.Portable.Message
{
    // Describes a message transfer that failed, with the exception that caused it.
    public class MessageTransferFailureEventArgs : MessageTransferEventArgs
    {
        public MessageTransferFailureEventArgs(IMessage message, IMessageChannel channel, Type envelopeType, Exception fault)
            : base(message, channel, envelopeType)
        {
            Fault = fault;
        }

        public Exception Fault { get; private set; }
    }
}
