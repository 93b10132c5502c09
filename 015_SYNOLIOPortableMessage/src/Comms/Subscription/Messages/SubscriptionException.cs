using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription.Messages
{
    /// <summary>
    /// Thrown when the subscription maps of a server are found in a state they should never reach.
    /// </summary>
    public class SubscriptionException : Exception
    {
        public SubscriptionException(string message)
            : base(message)
        {
        }
    }
}
