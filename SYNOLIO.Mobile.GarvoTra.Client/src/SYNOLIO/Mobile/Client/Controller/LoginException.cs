/*
 * Exception type that carries only a message string for login failures.
 */
using System;

namespace SYNOLIO.Mobile.Client.Controller
{
    public class LoginException: Exception
    {
        public LoginException(string message) : base(message)
        {
        }
    }
}
