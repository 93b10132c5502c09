/*
 * Wraps a comms message with basic authorization and implements ICommsMessage itself, so the
 * authenticated wrapper can go wherever a comms message is expected.
 */
using SYNOLIO.Portable.Message;
using SYNOLIO.Portable.Message.Comms;

namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class BasicAuthCommsMessage<TMessage> : BasicAuthMessage<TMessage>, ICommsMessage where TMessage : ICommsMessage
    {
        public BasicAuthCommsMessage(TMessage message)
            : base(message)
        {
            Message = message;
        }
    }

}
