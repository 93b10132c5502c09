/*
 * Client message that carries one inbound record. The generic subclass exposes the same stored
 * value under the record's concrete type.
 */
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class ImportRecordMessage<TRecord> : ImportRecordMessage where TRecord : IInboundRecord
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

    public abstract class ImportRecordMessage : ClientMessage
    {
        public IInboundRecord Record { get; set; }
    }
}
