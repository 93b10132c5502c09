using SYNOLIO.Mobile.Client;
using SYNOLIO.Security;
using Xunit;

namespace GarvoTra.Tests
{
    public class ServerTests : IClassFixture<ServerTests.Server>
    {
        public class Server : IDisposable
        {
            public ServerStandIn Instance { get; } = new ServerStandIn(ServerStandIn.ExampleData);

            public void Dispose() => Instance.Dispose();
        }

        private readonly ServerStandIn server;

        public ServerTests(Server fixture)
        {
            server = fixture.Instance;
        }

        [Fact]
        public void LoginIsAllowedOnlyWithTheUsersPassword()
        {
            using (var service = new MobileEntityService(server.Url))
            {
                // Both calls use the same user and device, so the only difference is the password;
                // Item1 carries acceptance and Item2 the refusal message.
                var refused = service.GetLoginResponse(new AuthenticationToken("driver1", "wrong", new StringEncryptor()), "device-1", "Tablet");
                var allowed = service.GetLoginResponse(new AuthenticationToken("driver1", "collect123", new StringEncryptor()), "device-1", "Tablet");

                Assert.False(refused.Item1);
                Assert.Equal("Invalid user name or password", refused.Item2);
                Assert.True(allowed.Item1);
            }
        }
    }
}
