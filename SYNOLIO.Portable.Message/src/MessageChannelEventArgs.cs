using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes a Message Channel Event
    /// </summary>
    public class MessageChannelEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageChannelEventArgs"/> with the supplied attributes.
        /// </summary>
        /// <param name="channel">The channel raising the event</param>
        public MessageChannelEventArgs(IMessageChannel channel)
        {
            // The channel is required so that handlers can always reach the sender.
            if (channel == null)
                throw new ArgumentNullException("channel must have a value");

            this.Channel = channel;
        }

        /// <summary>
        /// Gets the channel raising the event
        /// </summary>
        public IMessageChannel Channel { get; private set; }
    }
}
