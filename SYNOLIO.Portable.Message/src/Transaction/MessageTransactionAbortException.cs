/*
 * Specialises MessageTransactionException without adding state, so any catch of
 * MessageTransactionException also receives this type.
 */
using System;
 
namespace SYNOLIO.Portable.Message.Transaction
{
    public class MessageTransactionAbortException : MessageTransactionException
    {
        public MessageTransactionAbortException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException.
        /// </summary>
        public MessageTransactionAbortException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
