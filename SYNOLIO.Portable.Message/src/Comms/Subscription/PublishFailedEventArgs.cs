/*
 * Reports one failed publish to one channel, carrying the message, that channel's name and the
 * exception.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public class PublishFailedEventArgs : MessageEventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor; the private setters keep them read-only for
        /// handlers.
        /// </summary>
        public string ChannelName { get; private set; }
        public Exception Exception { get; private set; }

        public PublishFailedEventArgs(IMessage message, string channelName, Exception exception)
            : base(message)
        {
            // Publish builds these args for each failure, so a blank channel name or null
            // exception makes that failure report itself throw.
            if (string.IsNullOrWhiteSpace(channelName))
                throw new ArgumentNullException("channelName must have a value");

            if (exception == null)
                throw new ArgumentNullException("exception must have a value");

            this.ChannelName = channelName;
            this.Exception = exception;
        }
    }
}
