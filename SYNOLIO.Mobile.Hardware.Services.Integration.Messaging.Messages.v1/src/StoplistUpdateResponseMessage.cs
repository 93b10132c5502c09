/*
 * Server reply that returns stoplist data, a list id, a status text and a date as public fields,
 * matched to its request by RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class StoplistUpdateResponseMessage : ServerMessage, IResponseMessage
    {
        public string FileData;
        public Guid ListId;
        public string Status;
        public DateTime Date;
        public Guid RequestId { get; set; }
    }
}
