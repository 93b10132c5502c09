using System;
using System.Security.Cryptography;
using System.Text;

namespace SYNOLIO.Mobile.Security.Encryption
{
    // AES-256 (CBC, PKCS7) with the key derived from the key text by PBKDF2 (SHA-256) over a random
    // salt. The output is base64 of the salt, a random IV and the cipher text.
    public class AESWithPBKDF2EncryptionProvider : AESEncryptionProvider
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public override string Encrypt(string key, string input)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            return Convert.ToBase64String(EncryptBytes(DeriveKey(key, salt), Encoding.UTF8.GetBytes(input), salt));
        }

        public override string Decrypt(string key, string input)
        {
            var data = Convert.FromBase64String(input);
            var salt = new byte[SaltSize];
            Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
            return Encoding.UTF8.GetString(DecryptBytes(DeriveKey(key, salt), data, SaltSize));
        }

        protected override byte[] DeriveKey(string key, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(key, salt, Iterations, HashAlgorithmName.SHA256, 32);
        }
    }
}
