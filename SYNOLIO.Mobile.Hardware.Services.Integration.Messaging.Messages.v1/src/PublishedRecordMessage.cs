/*
 * Message that carries one outbound record. It derives from the base Message, not ClientMessage,
 * so it has no ClientId. The generic subclass types the same stored record.
 */
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class PublishedRecordMessage<TRecord> : PublishedRecordMessage where TRecord : IOutboundRecord
    {
        public new TRecord Record
        {
            get
            {
                // Throws InvalidCastException when the stored record is not a TRecord.
                return (TRecord) base.Record;
            }
            set
            {
                base.Record = value;
            }
        }
    }

    public abstract class PublishedRecordMessage : Portable.Message.Message
    {
        public IOutboundRecord Record { get; set; }
    }
}
