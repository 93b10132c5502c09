/*
 * A subscription request for one topic. The parameterless constructor leaves Topic null; the other
 * rejects a blank topic.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription.Messages
{
    public class SubscribeMessage : Message, ICommsMessage
    {
        public string Topic { get; set; }

        public SubscribeMessage() 
        {
        }

        public SubscribeMessage(string topic)
        {
            if (string.IsNullOrWhiteSpace(topic))
                throw new ArgumentException("topic must have a value");

            this.Topic = topic;
        }
    }
}
