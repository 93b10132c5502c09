namespace SYNOLIO.Portable.Message.Comms
{
    // Marks a message that belongs to the comms layer (subscribe, unsubscribe, disconnect); the
    // message centre raises events for it but never passes it to a message handler.
    public interface ICommsMessage : IMessage
    {
    }
}
