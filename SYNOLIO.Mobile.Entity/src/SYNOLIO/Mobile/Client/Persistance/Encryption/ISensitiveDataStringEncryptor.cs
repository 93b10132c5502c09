namespace SYNOLIO.Mobile.Client.Persistance.Encryption
{
    /// <summary>
    /// Provides a mechanism for the encryption and decryption of string data
    /// </summary>
    public interface ISensitiveDataStringEncryptor
    {
        /// <summary>
        /// Encrypts the given input
        /// </summary>
        /// <param name="input">Input string  to encrypt</param>
        string Encrypt(string input);

        /// <summary>
        /// Decrypts the given input
        /// </summary>
        /// <param name="input">Input string to decrypt</param>
        /// <returns></returns>
        string Decrypt(string input);

        /// <summary>
        /// Indicates whether this encryptor has an encryption key set for performing encryption operations
        /// </summary>
        bool HasEncryptionKey { get; }

        /// <summary>
        /// Gets the encryption key being used for encryption operations
        /// </summary>
        string EncryptionKey { get; }
    }
}
