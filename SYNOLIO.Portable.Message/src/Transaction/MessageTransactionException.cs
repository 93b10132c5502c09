/*
 * Derives directly from System.Exception and adds no members; both constructors only pass their
 * arguments on to the base.
 */
using System;
 
namespace SYNOLIO.Portable.Message.Transaction
{
    public class MessageTransactionException : Exception
    {
        public MessageTransactionException(string message)
            : base(message)
        {
        }

        public MessageTransactionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
