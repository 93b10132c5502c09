/*
 * Checks that values encrypted by the SYNOLIO security classes round-trip only under their own
 * key, and that a route's navigation password does not reach the app's database in readable form.
 */
using System.IO;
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
            // A second, separate StringEncryptor must decrypt the password, so the result cannot
            // rest on state held by the instance that encrypted it.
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
            // A wrong key may either throw CryptographicException or return other text; both pass,
            // because the exception is mapped to null.
            try { wrong = provider.Decrypt("key-2", cipher); } catch (CryptographicException) { wrong = null; }
            Assert.NotEqual("route 42", wrong);
        }

        [Fact]
        public void RouteNavigationPasswordIsNotStoredInPlain()
        {
            using (var server = new ServerStandIn(ServerStandIn.ExampleData))
            {
                var routes = Path.Combine(server.DataFolder, "entities", "SYNOLIO.Mobile.GarvoTra.Entity.CollectionRouteEntity.xml");
                // The three navigation elements go after each route's Description, so the sync
                // delivers them along with the routes.
                File.WriteAllText(routes, File.ReadAllText(routes).Replace("</Description>", "</Description><GuidedNavigationPortalAddress>https://portal.example/</GuidedNavigationPortalAddress><GuidedNavigationUsername>navuser</GuidedNavigationUsername><GuidedNavigationPassword>NavPass81x</GuidedNavigationPassword>"));
                var device = Directory.CreateTempSubdirectory("gt-app-").FullName;

                var output = AndroidHost.RunIn(device, AndroidHost.ToHomeScreen(server.Url).Append("quit").ToArray());

                Assert.Contains("Domestic collection North", output);
                // The database file is read as plain text: the username must be found as it is,
                // while the password string must not occur anywhere in the file.
                var database = File.ReadAllText(Path.Combine(device, "external/files/mobile/persist/SYNOLIO.db"));
                Assert.Contains("navuser", database);
                Assert.DoesNotContain("NavPass81x", database);
            }
        }
    }
}
