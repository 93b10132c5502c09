/*
 * Wraps another encryptor so that, while it reports no key, strings pass through unchanged in both
 * directions, and otherwise every call is forwarded to it.
 */
namespace SYNOLIO.Mobile.Client.Persistance.Encryption;

public class PassThroughWhenNoKeyEncryptor : ISensitiveDataStringEncryptor
{
    private ISensitiveDataStringEncryptor parent;

    public PassThroughWhenNoKeyEncryptor(ISensitiveDataStringEncryptor sensitiveDataStringEncryptor)
    {
        parent = sensitiveDataStringEncryptor;
    }

    public bool HasEncryptionKey => parent.HasEncryptionKey;

    public string EncryptionKey => parent.EncryptionKey;

    public string Decrypt(string input)
    {
        // Checked on every call, so a change in the wrapped encryptor's key state applies to the
        // next call.
        if(!parent.HasEncryptionKey)
        {
            return input;
        }

        return parent.Decrypt(input);
    }

    public string Encrypt(string input)
    {
        if(!parent.HasEncryptionKey)
        {
            return input;
        }

        return parent.Encrypt(input);
    }
}
