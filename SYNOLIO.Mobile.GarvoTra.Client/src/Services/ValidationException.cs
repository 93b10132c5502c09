/*
 * Exception that carries only a message and adds no fields or behavior.
 */
using SYNOLIO.Mobile.GarvoTra.Client.Resources;

namespace SYNOLIO.Mobile.GarvoTra.Client.Services
{
    public class ValidationException : Exception
    {
        public ValidationException(string message)
         : base(message)
        {
        }
    }
}
