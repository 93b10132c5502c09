/*
 * Defines an exception type that carries only a message, passed to the base exception.
 */
namespace SYNOLIO.Mobile.Client
{
    public class LoginNetworkErrorException : System.Exception
    {
        public LoginNetworkErrorException(string message) : base(message)
        {
        }
    }
}
