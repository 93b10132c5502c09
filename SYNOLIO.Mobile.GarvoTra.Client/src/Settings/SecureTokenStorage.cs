/*
 * Keeps per-user login data in a platform secure store, under two keys built from the user name.
 * GetEncryptionKey reads the key-storage entry. If that entry is absent or empty, it derives a
 * random 64-character hex key and writes it back, so later calls return the same value.
 * RestoreLoginData reads the older entry and decrypts it with an encryptor built from the
 * constructor's key argument. ClearOldKey deletes that older entry.
 */
using SYNOLIO.Broadcast;
using SYNOLIO.Mobile.GarvoTra.Client.Storage;
using SYNOLIO.Mobile.Broadcast.Notification;
using SYNOLIO.Mobile.Client;
using SYNOLIO.Mobile.Client.Persistance;
using SYNOLIO.Mobile.Client.Persistance.Encryption;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SYNOLIO.Mobile.Entity;
using SYNOLIO.Mobile.Security.Encryption;


namespace SYNOLIO.Mobile.GarvoTra.Client.Settings
{
    public class SecureTokenStorage : ISecureTokenStorage
    {
        private const string storageKeyPrefix = "login_token_";

        private readonly string oldLoginTokenStorageKey;

        private readonly string loginTokenStorageKey;

        private readonly string salt;

        private readonly ISensitiveDataStringEncryptor stringEncryptor;
        private readonly IStringEncryptionProvider encryptionProvider;
        private readonly ISecureStorage secureStorage;

        public string UserName { get; }

        /// <summary>
        /// Both storage keys and the salt depend only on the user name, so two instances for the
        /// same user read and write the same entries.
        /// </summary>
        public SecureTokenStorage(ISecureStorage secureStorage, string username, string key)
        {
            UserName = username;
            this.secureStorage = secureStorage;
            this.salt = username + ":supersecretgdprkey";
            this.oldLoginTokenStorageKey = storageKeyPrefix + username;
            this.loginTokenStorageKey = "login_token__new_" + username;

            this.encryptionProvider = new AESWithPBKDF2EncryptionProvider();
            this.stringEncryptor = new SensitiveDataStringEncryptor(key, this.encryptionProvider);
        }

        /// <summary>
        /// Returns the stored key or makes and stores a new one; a read error is logged and passed
        /// to the caller, so any existing key is kept.
        /// </summary>
        public async Task<string> GetEncryptionKey()
        {
            var encryptionKey = string.Empty;

            try
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("#SDS: Try to get the EncryptionKey: " + this.loginTokenStorageKey));
                encryptionKey = await this.secureStorage.GetAsync(this.loginTokenStorageKey);
            }
            catch (Exception ex)
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("#SDS: Error while getting key: " + this.loginTokenStorageKey, ex));
                throw;
            }


            if (string.IsNullOrEmpty(encryptionKey))
            {
                ApplicationManager.Instance.Broadcast(new NotificationMessage("#SDS: New key generated for : " + this.loginTokenStorageKey));

                // The password is a fresh GUID, so each generated key differs; PBKDF2 with the
                // user-based salt and 300 iterations turns it into bytes.
                var rfc2898DeriveBytes = new Rfc2898DeriveBytes(Guid.NewGuid().ToString("N"), Encoding.UTF8.GetBytes(this.salt), 300);
                // BitConverter turns the 32 bytes into 'AB-CD-...' (95 characters); removing the
                // dashes leaves 64 uppercase hex characters.
                encryptionKey = BitConverter.ToString(rfc2898DeriveBytes.GetBytes(32)).Replace("-", string.Empty);
                await this.secureStorage.SetAsync(this.loginTokenStorageKey, encryptionKey);
            }

            return encryptionKey;
        }
        public async Task<string> RestoreLoginData()
        {
            try
            {
                var loginTokenEncrypted = await this.secureStorage.GetAsync(this.oldLoginTokenStorageKey);
                // A missing entry gives an empty string; any read or decryption error is swallowed
                // below, so callers also get an empty string on failure.
                return loginTokenEncrypted != null ? this.stringEncryptor.Decrypt(loginTokenEncrypted) : string.Empty;
            }
            catch (Exception)
            {

            }

            return string.Empty;
        }


        public void ClearOldKey()
        {
            this.secureStorage.Remove(this.oldLoginTokenStorageKey);
        }
    }
}
