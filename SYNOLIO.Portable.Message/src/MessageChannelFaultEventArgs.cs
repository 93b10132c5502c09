using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes an event raised when a fault occurs in the underlying message channel
    /// </summary>
    public class MessageChannelFaultEventArgs : MessageChannelEventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageChannelFaultEventArgs"/> with the supplied attributes.
        /// </summary>
        /// <param name="channel">The Channel raising the event</param>
        /// <param name="fault">The Exception (fault) which caused the event</param>
        public MessageChannelFaultEventArgs(IMessageChannel channel, Exception fault)
            : base(channel)
        {
            // fault is not null-checked, so Fault can be null.
            Fault = fault;
        }

        /// <summary>
        /// Gets the Exception (fault) which caused the event
        /// </summary>
        public Exception Fault { get; private set; }
    }
}
