/*
 * Read-only view of a message that wraps another message together with an authorization string.
 */
using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public interface IBasicAuthMessage : IMessage
    {
        string Authorization { get; }

        IMessage Message { get; }
    }
}
