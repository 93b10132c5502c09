/*
 * Client request for lift records, bounded by Limit and an optional minimum timestamp, and tied to
 * its reply by RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class GetLiftsRequestMessage : ClientMessage, IRequestMessage
    {
        public int Limit { get; set; }
        public DateTime? MinTimestamp { get; set; }
        public Guid RequestId { get; set; }
    }
}
