using SYNOLIO.Portable.Message;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    // Basic-auth wrapper around an inner message of type T; the client closes it over the runtime
    // type of the message it sends.
    public class BasicAuthMessage<T> : BasicAuthMessage where T : IMessage
    {
        public BasicAuthMessage(T message)
            : base(message)
        {
        }
    }
}
