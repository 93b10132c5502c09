/*
 * Server reply to a lift acknowledgement, matched to its request by RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class AcknowledgeLiftsResponseMessage : ServerMessage, IResponseMessage
    {
        public Guid RequestId { get; set; }
    }
}
