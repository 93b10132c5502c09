using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription.Messages
{
    // Thrown when the subscription maps of a server are found in a state they should never reach.
    public class SubscriptionException : Exception
    {
        public SubscriptionException(string message)
            : base(message)
        {
        }
    }
}
