using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes an <see cref="MessageBroker.CloneRequested"/> event 
    /// </summary>
    public class MessageCloneRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageCloneRequestedEventArgs"/>
        /// </summary>
        /// <param name="message">The message to receive a clone request.</param>
        public MessageCloneRequestedEventArgs(IMessage message)
        {
            // Only the message is validated; Clone stays null until a handler sets it.
            if (message == null)
                throw new ArgumentNullException("message must have a value");

            Message = message;
        }

        /// <summary>
        /// Determines whether the request has been handled (and thus no further attempts are required)
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// Gets the <see cref="IMessage"/> which needs cloning
        /// </summary>
        public IMessage Message { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="IMessage"/> which was cloned from the original message.
        /// </summary>
        public IMessage Clone { get; set; }
        
    }
}
