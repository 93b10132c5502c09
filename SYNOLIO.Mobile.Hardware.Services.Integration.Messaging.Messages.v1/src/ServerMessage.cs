/*
 * Empty abstract base for server-sent messages. Unlike ClientMessage, it carries no ClientId.
 */
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public abstract class ServerMessage : Message
    {
    }
}
