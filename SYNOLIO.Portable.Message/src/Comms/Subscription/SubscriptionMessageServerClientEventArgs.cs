/*
 * Event data for Subscribed and Unsubscribed: the channel, the topic, and the message that caused
 * the change.
 */
namespace SYNOLIO.Portable.Message.Comms.Subscription
{
    public class SubscriptionMessageServerClientEventArgs : MessageServerClientEventArgs
    {
        public string SubscriptionTopic { get; private set; }
        /// <summary>
        /// Holds default(TUnsubscribeMessage), null for a class type, when the unsubscribe came
        /// from clearing a disconnected or faulted channel.
        /// </summary>
        public ICommsMessage SubscriptionMessage { get; private set; }

        public SubscriptionMessageServerClientEventArgs(IMessageChannel channel, string topic, ICommsMessage subscriptionMessage)
            : base(channel) 
        {
            this.SubscriptionTopic = topic;
            this.SubscriptionMessage = subscriptionMessage;
        }
    }
}
