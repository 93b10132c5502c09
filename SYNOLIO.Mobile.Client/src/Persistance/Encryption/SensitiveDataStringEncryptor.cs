/*
 * Wraps a string encryption provider with a key fixed at construction. Null input is returned
 * unchanged; any other input is handed to the provider together with the key. Failures are
 * broadcast as notification messages and then rethrown unchanged.
 */
using System;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Security.Encryption;

namespace SYNOLIO.Mobile.Client.Persistance.Encryption
{
    public class SensitiveDataStringEncryptor : ISensitiveDataStringEncryptor
    {
        private IStringEncryptionProvider encryptionProvider;
        private readonly string encryptionKey;

        /// <summary>
        /// True only when the key contains at least one character that is not whitespace.
        /// </summary>
        public bool HasEncryptionKey => !string.IsNullOrWhiteSpace(encryptionKey);
        public string EncryptionKey => encryptionKey;

        public SensitiveDataStringEncryptor(string encryptionKey, IStringEncryptionProvider encryptionProvider)
        {
            this.encryptionKey = encryptionKey;

            // The notice reports only whether a key is present, never the key itself.
            ApplicationManager.Instance.Broadcast(new NotificationMessage("#SDS: Ekp: " + (HasEncryptionKey ? "set" : "not set")));

            
            this.encryptionProvider = encryptionProvider;
        }

        public string Decrypt(string input)
        {
            if (input == null)
            {
                // Null passes through as null, so null values stay null through both encryption
                // and decryption.
                return input;
            }
            try
            {
                return encryptionProvider.Decrypt(encryptionKey, input);
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage($"#SDS: Exception has occured while decrypting, ex:{ex}"));
                // A bare throw keeps the original exception and its stack trace after the notice
                // has been sent.
                throw;
            }
          
        }

        public string Encrypt(string input)
        {         
            if (input == null)
            {
                return input;
            }
            try
            {
                return encryptionProvider.Encrypt(encryptionKey, input);
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage($"#SDS: Exception has occured while encrypting, ex:{ex}"));
                // Same as in Decrypt: the provider's exception reaches the caller unchanged, after
                // the notice.
                throw;
            }
           
            
        }

    }
}
