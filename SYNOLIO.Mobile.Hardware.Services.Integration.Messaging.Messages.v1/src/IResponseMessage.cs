/*
 * Marks a response message whose RequestId matches the RequestId of its request.
 */
using System;
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public interface IResponseMessage : IMessage
    {
        Guid RequestId { get;set;}
    }
}
