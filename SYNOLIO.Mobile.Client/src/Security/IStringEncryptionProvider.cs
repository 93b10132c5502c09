/*
 * Encrypts and decrypts text with a key given as text.
 */
namespace SYNOLIO.Mobile.Security.Encryption
{
    public interface IStringEncryptionProvider
    {
        string Encrypt(string key, string input);

        string Decrypt(string key, string input);
    }
}
