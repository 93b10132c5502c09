/*
 * Client request that acknowledges outbound records already received. FromRecords builds it from a
 * non-empty record array and collects every export reference.
 */
using System;
using System.Linq;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class AcknowledgeReceiptRequestMessage : ClientMessage, IRequestMessage
    {
        /// <summary>
        /// Throws ArgumentException on an empty array, and a null array throws when Length is read.
        /// IType comes only from element 0, so an array of mixed types reports the first record's
        /// type.
        /// </summary>
        public static AcknowledgeReceiptRequestMessage FromRecords(IOutboundRecord[] recordReceived)
        {
            if (recordReceived.Length < 1)
            {
                throw new ArgumentException("recordReceived must contain at least 1 record");
            }

            return new AcknowledgeReceiptRequestMessage
            {
                IType = recordReceived[0].IType,
                ExportReferences = recordReceived.Select(r => r.ExportReference).ToArray()
            };

        }

        public string IType { get; set; }
        public string[] ExportReferences { get; set; }
        public Guid RequestId { get; set; }
    }
}
