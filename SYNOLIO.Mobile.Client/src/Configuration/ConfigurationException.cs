/*
 * Exception type that carries only a message and adds no members.
 */
using System;

namespace SYNOLIO.Mobile.Client.Configuration
{
    public class ConfigurationException : Exception
    {
        public ConfigurationException(string message) : base(message)
        {
        }
    }
}
