using System;

namespace SYNOLIO.Portable.Message
{
    /// <summary>
    /// A receipt of a message sent from another isolate
    /// </summary>
    public class MessageReceiptEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of <see cref="MessageReceiptEventArgs"/>
        /// </summary>
        /// <param name="receipt">The message receipt received</param>
        public MessageReceiptEventArgs(IMessageReceipt receipt)
        {
            // A receipt is required; IsHandled starts false.
            if (receipt == null)
                throw new ArgumentNullException("receipt must have a value");

            Receipt = receipt;
        }

        /// <summary>
        /// Determines whether the receipt has been handled and thus acknowledged to the sender (or to nominated recipient/s if different)
        /// </summary>
        public bool IsHandled { get; set; }

        /// <summary>
        /// Gets the receipt for sent message
        /// </summary>
        public IMessageReceipt Receipt { get; private set; }
    }
}
