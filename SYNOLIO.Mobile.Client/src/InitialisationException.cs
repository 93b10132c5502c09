/*
 * Declares an exception for initialisation failures, with message and message-plus-cause
 * constructors only.
 */
namespace SYNOLIO.Mobile.Client
{
    public class InitialisationException : System.Exception
    {
        public InitialisationException(string message) : base(message)
        {
        }

        public InitialisationException(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
