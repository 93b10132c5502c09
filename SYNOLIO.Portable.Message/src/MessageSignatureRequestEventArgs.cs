using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// Describes a request for a message signature;
    /// </summary>
    public class MessageSignatureRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageSignatureRequestEventArgs"/>
        /// </summary>
        /// <param name="message">The message to be signed</param>
        public MessageSignatureRequestEventArgs(IMessage message)
        {
            // Only the message is validated; Signature is expected to be set when IsHandled is
            // true.
            if (message == null)
                throw new ArgumentNullException("message must have a value");

            Message = message;
        }

        /// <summary>
        /// Determines whether the request has been handled (and thus no further attempts are required)
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// Gets the <see cref="IMessage"/> to be signed
        /// </summary>
        public IMessage Message { get; private set; }

        /// <summary>
        /// Gets or sets the message signature (if <see cref="IsHandled"/> specifies that this request has been accepted)
        /// </summary>
        public string Signature { get; set; }
    }
}
