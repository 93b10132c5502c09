using System;

namespace SYNOLIO.Portable.Message
{
    // Base of all messages: carries the transaction id and the ack flag that the transactions set.
    public abstract class Message : IMessage
    {
        public Guid? TransactionId { get; set; }

        public bool IsAckRequired { get; set; }

        public virtual IMessage Clone()
        {
            return (IMessage)MemberwiseClone();
        }
    }
}
