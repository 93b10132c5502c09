/*
 * Carries no fields beyond ClientMessage, so the message type alone is the signal.
 */
namespace SYNOLIO.Mobile.Hardware.Services.Integration.Messaging.Messages.v1
{
    public class GenerateTestLiftMessage : ClientMessage
    {
    }
}
