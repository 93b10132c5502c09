/*
 * Produces a signature string from either an object or raw bytes.
 */
namespace SYNOLIO.Portable.Message.Signing
{
    public interface ISignatureGenerator
    {
        string Generate(object sourceObject);
        string Generate(byte[] payload);
    }
}
