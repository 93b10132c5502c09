/*
 * Defines an exception type that carries only a message, passed to the base Exception.
 */
using System;

namespace SYNOLIO.Mobile.Client
{
    public class MapsException : Exception
    {
        public MapsException(string message) :
            base(message)
        {

        }
    }
}
