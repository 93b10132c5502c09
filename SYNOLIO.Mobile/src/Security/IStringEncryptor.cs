namespace SYNOLIO.Security
{
    // Encrypts a string to a transportable string and back.
    public interface IStringEncryptor
    {
        string Encrypt(string plainText);

        string Decrypt(string cipherText);
    }
}
