/*
 * An unsubscribe request for one topic. The constructor rejects a blank topic, though the public
 * setter can change it afterwards.
 */
using System;

namespace SYNOLIO.Portable.Message.Comms.Subscription.Messages
{
    public class UnsubscribeMessage : Message, ICommsMessage
    {
        public string Topic { get; set; }

        public UnsubscribeMessage(string topic)
        {
            if (string.IsNullOrWhiteSpace(topic))
                throw new ArgumentException("topic must have a value");

            this.Topic = topic;
        }
    }
}
