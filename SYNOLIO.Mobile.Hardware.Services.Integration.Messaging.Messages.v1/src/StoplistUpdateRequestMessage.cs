/*
 * Client request that sends stoplist file data with a list id, a CRC and a device id. These are
 * public fields, while RequestId is a property.
 */
using System;
using SYNOLIO.Mobile.Hardware.Services.Interface;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class StoplistUpdateRequestMessage : ClientMessage, IRequestMessage
    {
        public string FileData;
        public Guid ListId;
        public int Crc;
        public string DeviceId;
        public Guid RequestId { get; set; }
    }
}
