/*
 * Server reply to a receipt acknowledgement, matched to its request by RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class AcknowledgeReceiptResponseMessage : ServerMessage, IResponseMessage
    {
        public Guid RequestId { get; set; }
    }
}
