using System;

namespace SYNOLIO.Portable.Message.Envelope
{
    // Acknowledges receipt of a message. It carries the transaction id of the message it
    // acknowledges and echoes that message's signature, if it had one.
    public class AckMessage : Message, Comms.ICommsMessage
    {
        public AckMessage()
        {
        }

        public AckMessage(Guid transactionId, string ackMessageSignature)
        {
            TransactionId = transactionId;
            AckMessageSignature = ackMessageSignature;
        }

        public string AckMessageSignature { get; set; }
    }
}
