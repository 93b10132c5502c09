/*
 * Client request that names lift records by export reference and is tied to its reply through
 * RequestId.
 */
using System;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class AcknowledgeLiftsRequestMessage : ClientMessage, IRequestMessage
    {
        public string[] ExportReferences { get; set; }
        public Guid RequestId { get; set; }
    }
}
