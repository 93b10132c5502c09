using System.Security.Cryptography;
using SYNOLIO.Mobile.Security.Encryption;
using SYNOLIO.Security;
using Xunit;

namespace GarvoTra.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void TokenPasswordDecryptsToThePlainPassword()
        {
            var encryptor = new StringEncryptor();

            var token = new AuthenticationToken("driver", "s3cret", encryptor);

            Assert.NotEqual("s3cret", token.EncryptedPassword);
            // A second StringEncryptor decrypts, so the key cannot be held by the instance that
            // encrypted.
            Assert.Equal("s3cret", new StringEncryptor().Decrypt(token.EncryptedPassword));
        }

        public static TheoryData<IStringEncryptionProvider> Providers => new() { new AESEncryptionProvider(), new AESWithPBKDF2EncryptionProvider() };

        [Theory]
        [MemberData(nameof(Providers))]
        public void ProviderRoundTripsOnlyWithTheSameKey(IStringEncryptionProvider provider)
        {
            var cipher = provider.Encrypt("key-1", "route 42");

            Assert.Equal("route 42", provider.Decrypt("key-1", cipher));
            string wrong;
            // A wrong key may either throw or return other text. Both pass, as null never equals
            // the plain text.
            try { wrong = provider.Decrypt("key-2", cipher); } catch (CryptographicException) { wrong = null; }
            Assert.NotEqual("route 42", wrong);
        }
    }
}
