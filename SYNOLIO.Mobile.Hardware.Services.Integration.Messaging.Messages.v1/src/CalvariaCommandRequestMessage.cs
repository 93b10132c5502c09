/*
 * Client request that names a command with a cycle id and a string of values, tied to its reply by
 * RequestId.
 */
using System;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class CalvariaCommandRequestMessage : ClientMessage, IRequestMessage
    {
        public string Name { get; set; }
        public int CycleId { get; set; }
        public string Values { get; set; }
        public Guid RequestId { get; set; }
    }
}
