namespace SYNOLIO.Mobile.Client.Persistance.Encryption
{
    /// <summary>
    /// Represents an entity that can be encrypted
    /// </summary>
    public interface IEncryptable
    {
        /// <summary>
        /// Returns the ID of the entity
        /// </summary>
        int GetId();

        /// <summary>
        /// Encrypts sensitive data held by the entity
        /// </summary>
        /// <param name="encryptor">Entity data encryptor</param>
        void Encrypt(ISensitiveDataStringEncryptor encryptor);

        /// <summary>
        /// Decrypts previously encrypted sensitive data held by the entity
        /// </summary>
        /// <param name="encryptor">Entity data decryptor</param>
        void Decrypt(ISensitiveDataStringEncryptor encryptor);
    }
}
