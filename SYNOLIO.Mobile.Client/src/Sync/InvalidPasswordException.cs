/*
 * Exception type that carries only a caller-supplied message, with no inner exception.
 */
using System;

namespace SYNOLIO.Mobile.Client.Sync
{
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message) : base(message)
        {
        }
    }
}
