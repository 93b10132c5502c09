/*
 * Message subtype adding no members, tagged with the ICommsMessage interface.
 */
namespace SYNOLIO.Portable.Message.Comms
{
    public class DisconnectMessage : Message, ICommsMessage 
    { }
}
