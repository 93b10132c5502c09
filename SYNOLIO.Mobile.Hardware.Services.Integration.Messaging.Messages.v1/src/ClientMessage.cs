/*
 * Base for client-sent messages, adding ClientId to the shared Message fields.
 */
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class ClientMessage : Message
    {
        public string ClientId { get; set; }
    }
}
