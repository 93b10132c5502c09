/*
 * Marks a request message that carries a mutable correlation RequestId.
 */
using System;
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public interface IRequestMessage : IMessage
    {
        Guid RequestId { get;set;}
    }
}
