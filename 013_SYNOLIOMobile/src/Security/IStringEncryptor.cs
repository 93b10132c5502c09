namespace SYNOLIO.Security
{
    /// <summary>
    /// Encrypts a string to a transportable string and back.
    /// </summary>
    public interface IStringEncryptor
    {
        string Encrypt(string plainText);

        string Decrypt(string cipherText);
    }
}
