/*
 * Encrypt and Decrypt convert between text and bytes as UTF-8 and between bytes and base64, and
 * pass the byte work to the shared static helpers. DeriveKey is the virtual step that turns key
 * text into key bytes. EncryptBytes takes a prefix and DecryptBytes takes an offset, so a derived
 * provider can store its own bytes ahead of the IV. The PBKDF2 provider uses this to store its
 * salt there.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace SYNOLIO.Mobile.Security.Encryption
{
    // AES-256 (CBC, PKCS7) with the key taken as the SHA-256 hash of the key text. The output is
    // base64 of a random IV followed by the cipher text.
    public class AESEncryptionProvider : IStringEncryptionProvider
    {
        public virtual string Encrypt(string key, string input)
        {
            // An empty prefix puts the IV first in the output.
            return Convert.ToBase64String(EncryptBytes(DeriveKey(key, null), Encoding.UTF8.GetBytes(input), Array.Empty<byte>()));
        }

        public virtual string Decrypt(string key, string input)
        {
            return Encoding.UTF8.GetString(DecryptBytes(DeriveKey(key, null), Convert.FromBase64String(input), 0));
        }

        protected virtual byte[] DeriveKey(string key, byte[] salt)
        {
            // The salt is ignored here, so the same key text always gives the same 32-byte key.
            return SHA256.HashData(Encoding.UTF8.GetBytes(key));
        }

        protected static byte[] EncryptBytes(byte[] key, byte[] plain, byte[] prefix)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                // A new IV is generated for every call, so encrypting the same text twice gives
                // different output.
                var cipher = aes.EncryptCbc(plain, aes.IV);
                // Layout: prefix, IV, cipher text. For example, a 16-byte prefix and 5 bytes of
                // text give 16 + 16 + 16 = 48 bytes, because padding rounds the text up to one
                // block.
                var result = new byte[prefix.Length + aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(prefix, 0, result, 0, prefix.Length);
                Buffer.BlockCopy(aes.IV, 0, result, prefix.Length, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, prefix.Length + aes.IV.Length, cipher.Length);
                return result;
            }
        }

        protected static byte[] DecryptBytes(byte[] key, byte[] data, int offset)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                // The IV is the block size in bytes, 128 / 8 = 16, and is read at offset. Every
                // byte after it is cipher text.
                var iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, offset, iv, 0, iv.Length);
                var start = offset + iv.Length;
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, start, data.Length - start), iv);
            }
        }
    }
}
