using System;
using System.Security.Cryptography;
using System.Text;

namespace SYNOLIO.Security
{
    // AES-256 (CBC, PKCS7) with a key held in this class, so every instance on the client and on
    // the server reads what another wrote. The output is Base64 of a fresh random IV followed by
    // the cipher text.
    public class StringEncryptor : IStringEncryptor
    {
        private static readonly byte[] Key =
        {
            0x92, 0x17, 0x52, 0xAF, 0x87, 0xA1, 0xB8, 0x57, 0x81, 0xCE, 0xC9, 0x0B, 0xAA, 0x03, 0xF3, 0xD5,
            0x6B, 0x62, 0x17, 0xA0, 0x76, 0x01, 0xB9, 0xA8, 0x4B, 0x9C, 0x83, 0xA2, 0xCE, 0x9F, 0xCB, 0xC3
        };

        public string Encrypt(string plainText)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public string Decrypt(string cipherText)
        {
            var data = Convert.FromBase64String(cipherText);

            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var ivLength = aes.BlockSize / 8;
                var plain = aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
