using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes an event relating to an <see cref="IMessage"/>
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageEventArgs"/>
        /// </summary>
        /// <param name="message"></param>
        public MessageEventArgs(IMessage message)
        {
            // The message is required, so derived event args always carry one.
            if (message == null)
                throw new ArgumentNullException("message must have a value");

            Message = message;
        }

        /// <summary>
        /// The <see cref="IMessage"/> relating to this event
        /// </summary>
        public IMessage Message { get; private set; }
    }
}
