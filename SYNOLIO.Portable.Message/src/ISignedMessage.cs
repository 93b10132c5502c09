/*
 * A message that can produce a signature string for itself.
 */
namespace SYNOLIO.Portable.Message
{
    public interface ISignedMessage : IMessage
    {
        string GetSignature();
    }
}
